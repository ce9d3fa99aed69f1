/// <summary>
/// Returns the localised string stored under a given path.
/// </summary>
public interface ILocalisationProvider
{
	string GetString(string path);
}
