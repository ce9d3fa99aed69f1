/// <summary>
/// Callback type receiving loaded text plus any extra arguments passed along.
/// </summary>
public delegate void OnTextLoadComplete(string text, params object[] args);
