using System.Collections.Generic;

/// <summary>
/// A user's record for the databases: the name and named values (e.g. a leaderboard's name and score).
/// </summary>
public class UserData
{
	public string _name = "";
	public Dictionary<string, string> _data = new Dictionary<string, string>();

	public void addData(string key, string value)
	{
		_data[key] = value;
	}
}
