using UnityEngine;

/// <summary>
/// The game's text, read from Resources/Strings: a tree of named nodes, each string reached by the path of node names
/// joined with dots ("Results.TitleWin").
/// </summary>
public class LocalisationFacade
{
	private const string STRINGS_PATH = "Strings";

	private LocalisationNode _root;

	// The same instance as Facades<LocalisationFacade>.Instance.
	public static LocalisationFacade Instance
	{
		get { return Facades<LocalisationFacade>.Instance; }
	}

	public LocalisationFacade()
	{
		_root = new LocalisationNode(((TextAsset)Resources.Load(STRINGS_PATH)).text.LoadJson());
	}

	// The string at the path, or null if there is none.
	public string GetString(string path)
	{
		return _root.GetString(path);
	}

	// The node at the path (its strings and nodes below), or null if there is none.
	public LocalisationNode GetNode(string path)
	{
		return _root.GetNode(path);
	}
}
