using UnityEngine;
using System.Text;

/// <summary>
/// Receives the LEGO ID plug-in's answers: the plug-in calls them by name on this script's GameObject (as
/// UnitySendMessage does, with one string each) and each is handed to its overridable ...Implementation.
/// </summary>
public class LEGOIDCallbackHandler : MonoBehaviour
{
	// The receiving methods, in the order the plug-in takes them (LEGOIDFacade.SetUpCallbackParameters).
	protected string[] methodName =
	{
		"LEGOIDLogInUpdate", "LEGOIDLoginFailed", "LEGOIDLogInCanceled", "LEGOIDRegisterComplete", "LEGOIDRegisterFailed",
		"LEGOIDRegisterCanceled", "LEGOIDLogInStared", "LEGOIDLogInFinishLoad", "LEGOIDRegisterStarted",
		"LEGOIDRegisterFinishLoad", "LEGOIDSetupUpEndpointComplete", "LEGOIDSetUpEndpointFailed",
		"LEGOIDSetUpEndpointCanceled", "LEGOIDLoggedOut", "LEGOIDLogOutFailed", "LEGOIDLogOutCanceled", "LEGOIDCurrentUser",
		"LEGOIDCurrentUserFailed", "LEGOIDCurrentUserCanceled", "LEGOIDGetRequestUpdate", "LEGOIDGetRequestFailed",
		"LEGOIDGetProgressUpdate", "LEGOIDGetRequestCanceled", "LEGOIDPostRequestUpdate", "LEGOIDPostRequestFailed",
		"LEGOIDPostProgressUpdate", "LEGOIDPostRequestCanceled", "LEGOIDPostFileRequestUpdate",
		"LEGOIDPostFileRequestFailed", "LEGOIDPostFileProgressUpdate", "LEGOIDPostFileRequestCanceled",
		"LEGOIDGenericPostRequestUpdate", "LEGOIDGenericPostProgressUpdate", "LEGOIDGenericPostRequestFailed",
		"LEGOIDGenericPostRequestCanceled", "LEGOIDGenericViewLoadStarted", "LEGOIDGenericViewLoadComplete",
		"LEGOIDGenericViewError", "LEGOIDGenericViewClosed", "LEGOIDGetTextsUpdate", "LEGOIDGetTextsFailed",
		"LEGOIDSessionIDUpdate", "LEGOIDNoSessionID", "LEGOIDCancelAllRequests"
	};

	void Start()
	{
		Init();
	}

	public virtual void Init()
	{
		LEGOIDFacade.Instance.SetUpCallbackParameters(gameObject.name, methodName);
	}

	#region Answers from the plug-in (byte data comes as UTF-8 text)

	public void LEGOIDLogInUpdate(string message) { LEGOIDLogInUpdateImplementation(message); }
	public void LEGOIDLoginFailed(string message) { LEGOIDLoginFailedImplementation(message); }
	public void LEGOIDLogInCanceled(string message) { LEGOIDLogInCanceledImplementation(message); }
	public void LEGOIDRegisterComplete(string message) { LEGOIDRegisterCompleteImplementation(); }
	public void LEGOIDRegisterFailed(string message) { LEGOIDRegisterFailedImplementation(message); }
	public void LEGOIDRegisterCanceled(string message) { LEGOIDRegisterCanceledImplementation(message); }
	public void LEGOIDLogInStared(string message) { LEGOIDLogInStaredImplementation(); }
	public void LEGOIDLogInFinishLoad(string message) { LEGOIDLogInFinishLoadImplementation(); }
	public void LEGOIDRegisterStarted(string message) { LEGOIDRegisterStartedImplementation(); }
	public void LEGOIDRegisterFinishLoad(string message) { LEGOIDRegisterFinishLoadImplementation(); }
	public void LEGOIDSetupUpEndpointComplete(string message) { LEGOIDSetupUpEndpointCompleteImplementation(); }
	public void LEGOIDSetUpEndpointFailed(string message) { LEGOIDSetUpEndpointFailedImplementation(message); }
	public void LEGOIDSetUpEndpointCanceled(string message) { LEGOIDSetUpEndpointCanceledImplementation(message); }
	public void LEGOIDLoggedOut(string message) { LEGOIDLoggedOutImplementation(message); }
	public void LEGOIDLogOutFailed(string message) { LEGOIDLogOutFailedImplementation(message); }
	public void LEGOIDLogOutCanceled(string message) { LEGOIDLogOutCanceledImplementation(message); }
	public void LEGOIDCurrentUser(string message) { LEGOIDCurrentUserImplementation(message); }
	public void LEGOIDCurrentUserFailed(string message) { LEGOIDCurrentUserFailedImplementation(message); }
	public void LEGOIDCurrentUserCanceled(string message) { LEGOIDCurrentUserCanceledImplementation(message); }
	public void LEGOIDGetRequestUpdate(string message) { LEGOIDGetRequestUpdateImplementation(Bytes(message)); }
	public void LEGOIDGetRequestFailed(string message) { LEGOIDGetRequestFailedImplementation(message); }
	public void LEGOIDGetProgressUpdate(string message) { LEGOIDGetProgressUpdateImplementation(message); }
	public void LEGOIDGetRequestCanceled(string message) { LEGOIDGetRequestCanceledImplementation(message); }
	public void LEGOIDPostRequestUpdate(string message) { LEGOIDPostRequestUpdateImplementation(Bytes(message)); }
	public void LEGOIDPostRequestFailed(string message) { LEGOIDPostRequestFailedImplementation(message); }
	public void LEGOIDPostProgressUpdate(string message) { LEGOIDPostProgressUpdateImplementation(message); }
	public void LEGOIDPostRequestCanceled(string message) { LEGOIDPostRequestCanceledImplementation(message); }
	public void LEGOIDPostFileRequestUpdate(string message) { LEGOIDPostFileRequestUpdateImplementation(Bytes(message)); }
	public void LEGOIDPostFileRequestFailed(string message) { LEGOIDPostFileRequestFailedImplementation(message); }
	public void LEGOIDPostFileProgressUpdate(string message) { LEGOIDPostFileProgressUpdateImplementation(message); }
	public void LEGOIDPostFileRequestCanceled(string message) { LEGOIDPostFileRequestCanceledImplementation(message); }
	public void LEGOIDGenericPostRequestUpdate(string message) { LEGOIDGenericPostRequestUpdateImplementation(Bytes(message)); }
	public void LEGOIDGenericPostProgressUpdate(string message) { LEGOIDGenericPostProgressUpdateImplementation(message); }
	public void LEGOIDGenericPostRequestFailed(string message) { LEGOIDGenericPostRequestFailedImplementation(message); }
	public void LEGOIDGenericPostRequestCanceled(string message) { LEGOIDGenericPostRequestCanceledImplementation(message); }
	public void LEGOIDGenericViewLoadStarted(string message) { LEGOIDGenericViewLoadStartedImplementation(); }
	public void LEGOIDGenericViewLoadComplete(string message) { LEGOIDGenericViewLoadCompleteImplementation(); }
	public void LEGOIDGenericViewError(string message) { LEGOIDGenericViewErrorImplementation(message); }
	public void LEGOIDGenericViewClosed(string message) { LEGOIDGenericViewClosedImplementation(); }
	public void LEGOIDGetTextsUpdate(string message) { LEGOIDGetTextsUpdateImplementation(message); }
	public void LEGOIDGetTextsFailed(string message) { LEGOIDGetTextsFailedImplementation(message); }
	public void LEGOIDSessionIDUpdate(string message) { LEGOIDSessionIDUpdateImplementation(message); }
	public void LEGOIDNoSessionID(string message) { LEGOIDNoSessionIDImplementation(); }
	public void LEGOIDCancelAllRequests(string message) { LEGOIDCancelAllRequestsImplementation(message); }

	static byte[] Bytes(string text)
	{
		return Encoding.UTF8.GetBytes(text);
	}

	#endregion

	#region Implementations

	public virtual void LEGOIDLogInUpdateImplementation(string json) { }
	public virtual void LEGOIDLoginFailedImplementation(string error) { }
	public virtual void LEGOIDLogInCanceledImplementation(string message) { }
	public virtual void LEGOIDRegisterCompleteImplementation() { }
	public virtual void LEGOIDRegisterFailedImplementation(string error) { }
	public virtual void LEGOIDRegisterCanceledImplementation(string message) { }
	public virtual void LEGOIDLogInStaredImplementation() { }
	public virtual void LEGOIDLogInFinishLoadImplementation() { }
	public virtual void LEGOIDRegisterStartedImplementation() { }
	public virtual void LEGOIDRegisterFinishLoadImplementation() { }
	public virtual void LEGOIDSetupUpEndpointCompleteImplementation() { }
	public virtual void LEGOIDSetUpEndpointFailedImplementation(string error) { }
	public virtual void LEGOIDSetUpEndpointCanceledImplementation(string status) { }
	public virtual void LEGOIDLoggedOutImplementation(string json) { }
	public virtual void LEGOIDLogOutFailedImplementation(string error) { }
	public virtual void LEGOIDLogOutCanceledImplementation(string status) { }
	public virtual void LEGOIDCurrentUserImplementation(string currentUser) { }
	public virtual void LEGOIDCurrentUserFailedImplementation(string error) { }
	public virtual void LEGOIDCurrentUserCanceledImplementation(string status) { }
	public virtual void LEGOIDGetRequestUpdateImplementation(byte[] data) { }
	public virtual void LEGOIDGetRequestFailedImplementation(string error) { }
	public virtual void LEGOIDGetProgressUpdateImplementation(string progress) { }
	public virtual void LEGOIDGetRequestCanceledImplementation(string status) { }
	public virtual void LEGOIDPostRequestUpdateImplementation(byte[] dataBytes) { }
	public virtual void LEGOIDPostRequestFailedImplementation(string error) { }
	public virtual void LEGOIDPostProgressUpdateImplementation(string progress) { }
	public virtual void LEGOIDPostRequestCanceledImplementation(string status) { }
	public virtual void LEGOIDPostFileRequestUpdateImplementation(byte[] dataBytes) { }
	public virtual void LEGOIDPostFileRequestFailedImplementation(string error) { }
	public virtual void LEGOIDPostFileProgressUpdateImplementation(string progress) { }
	public virtual void LEGOIDPostFileRequestCanceledImplementation(string status) { }
	public virtual void LEGOIDGenericPostRequestUpdateImplementation(byte[] dataBytes) { }
	public virtual void LEGOIDGenericPostProgressUpdateImplementation(string progress) { }
	public virtual void LEGOIDGenericPostRequestFailedImplementation(string error) { }
	public virtual void LEGOIDGenericPostRequestCanceledImplementation(string status) { }
	public virtual void LEGOIDGenericViewLoadStartedImplementation() { }
	public virtual void LEGOIDGenericViewLoadCompleteImplementation() { }
	public virtual void LEGOIDGenericViewErrorImplementation(string message) { }
	public virtual void LEGOIDGenericViewClosedImplementation() { }
	public virtual void LEGOIDGetTextsUpdateImplementation(string keyValueJson) { }
	public virtual void LEGOIDGetTextsFailedImplementation(string errorMessage) { }
	public virtual void LEGOIDSessionIDUpdateImplementation(string ssid) { }
	public virtual void LEGOIDNoSessionIDImplementation() { }
	public virtual void LEGOIDCancelAllRequestsImplementation(string status) { }

	#endregion
}
