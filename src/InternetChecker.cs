/// <summary>
/// Callback type that receives whether the device is currently online.
/// </summary>
public delegate void OnInternetRequest(bool isOnline);
