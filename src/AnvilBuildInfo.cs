using LitJson;
using UnityEngine;

/// <summary>
/// The build's info: the variables the build server (Bamboo) sets for the build, kept in Resources/BuildInfo as one
/// JSON object of names and values (strings). A variable the build did not set reads as its default.
/// </summary>
public static class AnvilBuildInfo
{
	private const string BUILD_INFO_PATH = "BuildInfo";

	private static JsonData _vars = null;

	public static string _pBambooVersion { get { return GetVar("BAMBOO_VERSION", ""); } }
	public static string _pBuildDate { get { return GetVar("BUILD_DATE", ""); } }
	public static string _pProject { get { return GetVar("PROJECT", ""); } }
	public static string _pProjectCode { get { return GetVar("PROJECT_CODE", ""); } }
	public static string _pBuildId { get { return GetVar("BUILD_ID", ""); } }
	public static string _pTitle { get { return GetVar("TITLE", ""); } }
	public static string _pPlatform { get { return GetVar("PLATFORM", ""); } }
	public static string _pOsVersion { get { return GetVar("OS_VERSION", ""); } }
	public static string _pVersion { get { return GetVar("VERSION", ""); } }
	public static string _pBundleVersion { get { return GetVar("BUNDLE_VERSION", ""); } }
	public static string _pDeviceCapabilities { get { return GetVar("DEVICE_CAPS", ""); } }
	public static string _pBundleId { get { return GetVar("BUNDLE_ID", ""); } }
	public static string _pCertificate { get { return GetVar("CERTIFICATE", ""); } }
	public static string _pAppName { get { return GetVar("APP_NAME", ""); } }
	public static bool _pSplitApk { get { return bool.Parse(GetVar("SPLIT_APK", "false")); } }
	public static int _pWidth { get { return int.Parse(GetVar("WIDTH", "0")); } }
	public static int _pHeight { get { return int.Parse(GetVar("HEIGHT", "0")); } }
	public static string _pColour { get { return GetVar("COLOR", ""); } }

	// The value of the named variable, or defaultValue where the build has none.
	public static string GetVar(string name, string defaultValue)
	{
		if (_vars == null)
		{
			_vars = ((TextAsset)Resources.Load(BUILD_INFO_PATH)).text.LoadJson();
		}
		JsonData value = _vars.TryGet(name);
		return value != null ? (string)value : defaultValue;
	}
}
