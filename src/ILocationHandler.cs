public interface ILocationHandler
{
	/// <summary>
	/// Current is passed by ref so a handler can replace the location being moved to.
	/// </summary>
	void ChangeLocation(string previous, ref string current, string linkName, LitJson.JsonData linkData, LitJson.JsonData currentLocationData);

	int locationChangePriority { get; }
}
