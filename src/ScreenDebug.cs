using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An on-screen debug log: scripts log lines to it and ShowLog (called from an OnGUI) draws them over the screen.
/// </summary>
public class ScreenDebug : MonoBehaviour
{
	List<string> _lines = new List<string>();

	public List<string> _pLines { get { return _lines; } }

	public void Log(string message)
	{
		_lines.Add(message);
	}

	public void ShowLog()
	{
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Join("\n", _lines.ToArray()));
	}
}
