/// <summary>
/// Three initialisation stages in order: waiting to start, initialising, then finished.
/// </summary>
public enum InitialisationState
{
	WAITING_TO_START,
	INITIALISING,
	FINISHED,
}
