/// <summary>
/// Quality levels from High to Low, with Count equal to 3, the number of levels before it, and None
/// placed after it.
/// </summary>
public enum Fidelity
{
	High,
	Normal,
	Low,
	Count,
	None
};
