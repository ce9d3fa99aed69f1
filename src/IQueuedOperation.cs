/// <summary>
/// An operation that can be started and carries a stage that can be read and set.
/// </summary>
public interface IQueuedOperation
{
	void StartOperation();

	EQueuedOperationStage operationStage { get; set; }
}
