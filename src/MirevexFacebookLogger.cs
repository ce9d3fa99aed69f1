/*
 * Writes each message, prefixed with the tag, to both the Unity console and the page's browser
 * console at the matching severity.
 */
using UnityEngine;

public static class MirevexFacebookLogger
{
    /// <summary>
    /// Debug log tag
    /// </summary>
    private static string _debugLogTag = "AFB-Unity";

    public static void Log(string message)
    {
        Debug.Log("["+_debugLogTag+"] "+message);
        // Calls the named JavaScript function on the page hosting the player.
        Application.ExternalCall("console.log", "["+_debugLogTag+"] "+message);
    }

    public static void LogWarning(string message)
    {
        Debug.LogWarning("["+_debugLogTag+"] "+message);
        Application.ExternalCall("console.warn", "["+_debugLogTag+"] "+message);
    }

    public static void LogError(string message)
    {
        Debug.LogError("["+_debugLogTag+"] "+message);
        Application.ExternalCall("console.error", "["+_debugLogTag+"] "+message);
    }
}
