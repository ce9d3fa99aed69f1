/// <summary>
/// Input events are either a press or a release, and simple controls cover four directions, jump
/// and attack.
/// </summary>
public enum InputEvent
{
	Down,
	Up
}

public enum SimpleInputControl
{
	Left,
	Right,
	Up,
	Down,
	Jump,
	Attack
}
