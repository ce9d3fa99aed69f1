using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Analytics facade: no analytics service is joined, so what the game reports is printed as "[tracking] ..." lines.
/// </summary>
public class TrackingFacade
{
	public void LogEvent(string eventName)
	{
		Print("event " + eventName);
	}

	public void LogEvent(string eventName, string value)
	{
		Print("event " + eventName + ": " + value);
	}

	public void LogMetric(string name, string category)
	{
		Print("metric " + category + ": " + name);
	}

	public void LogMetric(string name, string category, bool flag)
	{
		Print("metric " + category + ": " + name + " (" + flag + ")");
	}

	public void LogParameterMetric(string name, Dictionary<string, string> parameters)
	{
		Print("metric " + name + ": " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
	}

	public void LogProgress(string progress)
	{
		Print("progress " + progress);
	}

	private static void Print(string line)
	{
		Debug.Log("[tracking] " + line);
	}
}
