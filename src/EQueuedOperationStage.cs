// Where a queued operation (IQueuedOperation) is: waiting in the queue, started by StartOperation, or done.
public enum EQueuedOperationStage
{
	WAITING_TO_START,
	IN_PROGRESS,
	FINISHED,
}
