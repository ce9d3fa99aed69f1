/// <summary>
/// Centring is done either from the bounding box or from the model pivot.
/// </summary>
public enum eCenteringMethod
{
	BOUNDING_BOX,
	MODEL_PIVOT
}
