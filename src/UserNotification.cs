/// <summary>
/// Callback type for a user notification, taking no arguments.
/// </summary>
public delegate void UserNotificationCallback();
