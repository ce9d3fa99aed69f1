using LitJson;

/// <summary>
/// A node of the localised text tree: its children are strings and nodes, reached by paths relative to it.
/// </summary>
public class LocalisationNode
{
	public int _numChildren;

	private JsonData _data;

	public LocalisationNode(JsonData data)
	{
		_data = data;
		_numChildren = data.Count;
	}

	// The string at the path below this node, or null if there is none.
	public string GetString(string path)
	{
		JsonData found = Find(path);
		return found != null && found.IsString ? (string)found : null;
	}

	internal LocalisationNode GetNode(string path)
	{
		JsonData found = Find(path);
		return found != null && found.IsObject ? new LocalisationNode(found) : null;
	}

	private JsonData Find(string path)
	{
		JsonData node = _data;
		foreach (string name in path.Split('.'))
		{
			node = node.TryGet(name);
			if (node == null)
			{
				return null;
			}
		}
		return node;
	}
}
