/// <summary>
/// Callback type told whether a save finished successfully.
/// </summary>
public delegate void OnSaveComplete(bool success);
