using System.Diagnostics;

/// <summary>
/// Developers' personal debug logs: each prints only in a build made with that developer's symbol (KAY_LOG,
/// MELNELIO_LOG); elsewhere the calls are compiled out.
/// </summary>
public static class PersonalLogs
{
	[Conditional("KAY_LOG")]
	public static void KayLog(string message)
	{
		UnityEngine.Debug.Log(message);
	}

	[Conditional("MELNELIO_LOG")]
	public static void MelnelioLog(string message)
	{
		UnityEngine.Debug.Log(message);
	}
}
