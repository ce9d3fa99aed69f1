/*
 * Exposes build information as static read-only properties, each forwarding to AnvilBuildInfo on
 * every read, so nothing is cached here and values reflect whatever AnvilBuildInfo holds when
 * accessed. All but BAMBOO_PLAN read a field directly.
 */
using UnityEngine;

/// <summary>
/// Wrapper class that will grab the bamboo variables from the project
/// </summary>
public class Bamboo
{
	//Variables derived from plan
	public static string BAMBOO_VERSION { 	get { return AnvilBuildInfo._pBambooVersion; } 		}
	public static string BUILD_DATE { 		get { return AnvilBuildInfo._pBuildDate; } 			}
	/// <summary>
	/// Looked up by key through GetVar, which is also given the message to return when no plan
	/// value is found.
	/// </summary>
	public static string BAMBOO_PLAN { 		get { return AnvilBuildInfo.GetVar("BAMBOO_PLAN", "Plan info not found."); } 	}
	public static string PROJECT         { 	get { return AnvilBuildInfo._pProject; } 			}
	public static string PROJECT_CODE 	{	get { return AnvilBuildInfo._pProjectCode; } 		}
	public static string BUILD_ID 		{	get { return AnvilBuildInfo._pBuildId;} 			}
	/// <summary>
	/// JOB and TITLE both read _pTitle, so they always return the same string.
	/// </summary>
	public static string JOB 			{	get { return AnvilBuildInfo._pTitle;} 				}	
	public static string TITLE 			{	get { return AnvilBuildInfo._pTitle;} 				}	
	public static string PLATFORM 		{	get { return AnvilBuildInfo._pPlatform;} 			}	
	public static string OS_VERSION 	{	get { return AnvilBuildInfo._pOsVersion;} 			}	
	public static string VERSION 		{	get { return AnvilBuildInfo._pVersion;} 			}	
	public static string BUNDLE_VERSION {	get { return AnvilBuildInfo._pBundleVersion;} 		}	
	public static string DEVICE_CAPS 	{	get { return AnvilBuildInfo._pDeviceCapabilities;} 	}	
	public static string BUNDLE_ID 		{	get { return AnvilBuildInfo._pBundleId;} 			}	
	public static string CERTIFICATE 	{	get { return AnvilBuildInfo._pCertificate;} 		}	
	public static string APP_NAME 		{	get { return AnvilBuildInfo._pAppName;} 			}	
	/// <summary>
	/// SPLIT_APK, WIDTH and HEIGHT are the only non-string values, passed through with their bool
	/// and int types.
	/// </summary>
	public static bool 	 SPLIT_APK 		{	get { return AnvilBuildInfo._pSplitApk;} 			}	
	public static int 	 WIDTH 			{	get { return AnvilBuildInfo._pWidth;} 				}	
	public static int 	 HEIGHT 		{	get { return AnvilBuildInfo._pHeight;} 				}	
	public static string COLOR 			{	get { return AnvilBuildInfo._pColour;} 				}	
}
