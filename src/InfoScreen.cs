/*
 * Shows an information page whose title and body keys come from the last dot-separated part of the
 * flow's current location. The body is either one localised string or several numbered parts from
 * a localisation node, joined with blank lines.
 */
using UnityEngine;

public class InfoScreen : ProjectScreenBase
{
	private const string SCREEN_NAME = "Info";
	private const string TEXT_FIELD_ID = "TextField";

	public UILabel _titleLabel;
	public UILabel _textLabel;

	public void OnBackPressed()
	{
		Facades<FlowFacade>.Instance.FollowLink("Back");
	}

	protected override void OnShowScreen()
	{
		// For example, a location of "A.B" gives "B", so the title key is "Info.B".
		string[] trimmedLocationString = Facades<FlowFacade>.Instance.CurrentLocation.Split('.');
		_currentLocation = trimmedLocationString[trimmedLocationString.Length - 1];

		SetLocalText(_titleLabel, "Info." + _currentLocation);

		SetInfoText();
		
		ScreenBranding();
		
        ScreenShadowText();
	}

	/// <summary>
	/// The key prefix comes from "&lt;location&gt;.TextField". With more than one child, the parts
	/// prefix_01, prefix_02 and so on are read until one is empty. Each part is appended on the
	/// next loop pass, separated by " \n\n".
	/// </summary>
	private void SetInfoText()
	{
		if (_textLabel)
		{
			_localPrefix = LocalisationFacade.Instance.GetString(_currentLocation + "." + TEXT_FIELD_ID);
			
			LocalisationNode localisationNode = LocalisationFacade.Instance.GetNode(_currentLocation);
			
			
			if (localisationNode == null)
			{
				Debug.LogWarning(_currentLocation + ": Unable to find localisation target ");
			}
			else if (localisationNode._numChildren > 1)
			{
				string localisedPartText = string.Empty;
				_localisedText = string.Empty;
				int index = 0;
				do
				{
					index++;
					if (localisedPartText.Length > 0)
					{
						if (_localisedText.Length > 0)
						{
							_localisedText += " " + '\n' + '\n';
						}
						_localisedText += localisedPartText;
					}
					localisedPartText = localisationNode.GetString(_localPrefix + "_" + index.ToString("D2"));
					
					
				} while (!string.IsNullOrEmpty(localisedPartText));
			}
			else
			{
				_localisedText = LocalisationFacade.Instance.GetString(_currentLocation + "." + _localPrefix);
			}
			
			if (string.IsNullOrEmpty(_localisedText))
			{
				Debug.LogWarning(_currentLocation + ": Unable to find localisation target ");
			}
			else
			{
				_textLabel.text = _localisedText;
			}
		}
	}

	private string _localPrefix = null;
	private string _localisedText = null;
	private string _currentLocation = null;
}
