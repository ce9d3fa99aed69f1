using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// The game's flow, read from Resources/Flow: the locations the player can be at, the view (screen prefab) each shows,
/// the scene it loads and what it asks of the game, and the named links from each location to the next. Views are made
/// once and kept.
/// </summary>
public class FlowFacade
{
	private const string FLOW_PATH = "Flow";

	private JsonData _locations;
	private string _startLocation;
	private Dictionary<string, GameObject> _views = new Dictionary<string, GameObject>();
	private GameObject _shownView = null;

	public string CurrentLocation { get; private set; }

	public FlowFacade()
	{
		JsonData flow = ((TextAsset)Resources.Load(FLOW_PATH)).text.LoadJson();
		_locations = flow["Locations"];
		_startLocation = (string)flow["Start"];
	}

	// Enters the flow's first location (the start of the game).
	public void Begin()
	{
		GoTo(_startLocation);
	}

	public void FollowLink(string linkName)
	{
		JsonData link = _locations[CurrentLocation]["Links"].TryGet(linkName);
		if (link == null)
		{
			Debug.LogError("FlowFacade: " + CurrentLocation + " has no link " + linkName);
			return;
		}
		GoTo((string)link);
	}

	private void GoTo(string location)
	{
		JsonData data = _locations[location];
		if (_shownView != null)
		{
			_shownView.SetActive(false);
		}
		CurrentLocation = location;

		// What the location's data asks of the game: the pause holds the fight (the HUD's countdown lets it go on when it
		// shows again); the front end ends a tutorial left running (quit from the pause).
		if (data.TryGet("HoldsGame") != null)
		{
			Time.timeScale = 0.0f;
			GameDefines.GlobalDefines._pPauseScreenActive = true;
		}
		if (data.TryGet("EndsTutorial") != null && GameDefines.GlobalDefines._pTutorialActive)
		{
			ManagerTutorial._pInstance.StopTutorial();
		}

		JsonData scene = data.TryGet("Scene");
		if (scene != null)
		{
			Application.LoadLevel((string)scene);
		}

		JsonData view = data.TryGet("View");
		_shownView = view != null ? ShowView((string)view) : null;
	}

	private GameObject ShowView(string path)
	{
		GameObject view;
		if (!_views.TryGetValue(path, out view) || view == null)
		{
			Object template = Resources.Load(path);
			if (template == null)
			{
				Debug.LogError("FlowFacade: no view " + path);
				return null;
			}
			view = (GameObject)Object.Instantiate(template);
			Object.DontDestroyOnLoad(view);
			_views[path] = view;
		}

		view.SetActive(true);
		foreach (ScreenBase screen in view.GetComponentsInChildren<ScreenBase>(false))
		{
			screen.ShowScreen();
		}
		return view;
	}
}
