/// <summary>
/// Priority values sit 200 apart around zero: LOW -200, MEDIUM 0, HIGH 200.
/// </summary>
public enum ePriority
{
	LOW = -200,
	MEDIUM = 0,
	HIGH = 200
}
