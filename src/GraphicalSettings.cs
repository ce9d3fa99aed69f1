/// <summary>
/// Shadow quality values are 0, 5 and 10, and water quality values rise from Low 0 to High 2.
/// </summary>
public enum EShadowQuality
{
	None = 0,
	Blob = 5,
	Realtime = 10,
}

public enum WaterQuality
{
	High = 2,
	Medium = 1,
	Low = 0
}
