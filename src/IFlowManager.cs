/// <summary>
/// Looks up the LitJson data for a flow from its id string.
/// </summary>
public interface IFlowManager
{
	LitJson.JsonData FindFlowData(string flowId);
}
