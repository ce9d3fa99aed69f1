/*
 * Shows a scrolling list of unlockable pickups taken from the "Unlocks" achievement category, with
 * a progress bar toward the next stud threshold. On first show, setupScreen creates one panel per
 * pickup valid for this game and trims the index list to match. Every later show updates the
 * names, locked states and stud labels of those panels by position. The bar fill is computed from
 * the thresholds of the last completed and first uncompleted unlocks, each read from the stat
 * named by an achievement's first rule.
 */
using UnityEngine;
using System.Collections.Generic;
using RAIL.Flows;

public class UnlocksScreen : ProjectScreenBase {
	public GameObject _parentEntryRef;
	public GameObject _unlockEntryRef;
	public UIScrollView _scrollViewRef;
	public UIGrid _gridRef;
	public UILabel _studsLabel;
	public UISprite _progressFill;
	public UIAtlas _itemAtlas;
	
	private int _unlockCount = 0;
	private List<int> _unlockCatIndices;
	private bool _firstTime = false;
	private bool _setup = false;
	
	void Update()
	{
		// Set at the end of setupScreen, so the scroll view is reset and its panel refreshed once,
		// on the frame after the entries are built.
		if(_firstTime){
			_firstTime=false;
			_scrollViewRef.ResetPosition();
			_scrollViewRef.panel.Refresh();
		}
	}
	
	public void OnBackPressed()
	{
		Facades<FlowFacade>.Instance.FollowLink("Back");
	}

    public void OnAchievementsPressed()
    {
        Facades<FlowFacade>.Instance.FollowLink("Achievements");
    }

	protected override void OnShowScreen()
	{
		if(!_setup)
			setupScreen();

		// Only active panels are returned, and panels[i] is paired with entry i of
		// _unlockCatIndices, so the grid's child order must match the trimmed index list.
		UnlocksPanel[] panels = _gridRef.GetComponentsInChildren<UnlocksPanel>(false);
		
		for(int i=0;i<_unlockCount;++i){
			int indexInAchievementsDef = _unlockCatIndices[i];
			
			string tNodeId = AchievementSystem.Instance.achievements[indexInAchievementsDef].GetMetaString("NODEID");
			string tNameText;
			tNameText = Facades<LocalisationFacade>.Instance.GetString(tNodeId);
			// The node id is used as the name when localisation returns null or empty text.
			if(tNameText==null||tNameText==string.Empty){
				tNameText = tNodeId;
			}
			
			panels[i]._nameLabel.text = tNameText;
			
			if(panels[i]._lockedBG!=null){
                // A panel is unlocked only when its achievement is complete and the current
                // release is at least the pickup's required release; otherwise the locked
                // background is shown.
                if (AchievementSystem.Instance.HasAchievementCompleted(panels[i]._achiName) && GameDefines.GlobalDefines._pReleaseId >= ActorPickUp.RequiredRelease(panels[i]._pickUpType))
					panels[i]._lockedBG.SetActive(false);
				else
					panels[i]._lockedBG.SetActive(true);
			}
			
			if(AchievementSystem.Instance.achievements[indexInAchievementsDef].rulePairs.Length==0){
				Debug.LogWarning(AchievementSystem.Instance.achievements[indexInAchievementsDef].achievementName+" has no rules, please FIX");
				continue;
			}
			// The first rule's valBName names the stat that holds this unlock's stud threshold.
			string tStudsStatName = AchievementSystem.Instance.achievements[indexInAchievementsDef].rulePairs[0].valBName;
			int currentStudCount = AchievementSystem.Instance.stats.GetStatInteger(tStudsStatName);
			panels[i]._studsLabel.text = currentStudCount.ToString();
		}
		
		
		
		int totalStudsCollected = AchievementSystem.Instance.stats.GetStatInteger("totalStuds");
		int nextStudValue = nextUnlockStudValue();
		int lastStudValue = lastUnlockStudValue();
		// When no uncompleted unlock is left, the target becomes the last threshold reached, and
		// the collected count is capped to it.
		if(nextStudValue<0){
			nextStudValue = lastStudValue;
		}
		if(totalStudsCollected>nextStudValue){
			totalStudsCollected = nextStudValue;
		}
		
		_studsLabel.text = totalStudsCollected+" / "+nextStudValue;
		
		// Fill is progress between the last reached threshold and the next one. Example: last 100,
		// next 250 and total 175 give the label "175 / 250" and a fill of 75 × 1/150 = 0.5. When
		// the capped total equals the target, the fill is forced to 1.
		float tIntervalScale = 1.0f/(nextStudValue-lastStudValue);
		float tIntervalCurrent = totalStudsCollected-lastStudValue;
		if(totalStudsCollected==nextStudValue)
			tIntervalScale = tIntervalCurrent = 1.0f;
		
		_progressFill.fillAmount = (tIntervalCurrent*tIntervalScale);
		
		ScreenBranding();
		ScreenShadowText();
	}
	
	int nextUnlockStudValue()
	{
		// Returns the threshold of the first uncompleted unlock in list order, or -1 when all of
		// them are completed.
		for(int i=0;i<_unlockCount;++i){
			int indexInAchievementsDef = _unlockCatIndices[i];
			
			if(AchievementSystem.Instance.achievements[indexInAchievementsDef].completed==false){
				string tStudsStatName = AchievementSystem.Instance.achievements[indexInAchievementsDef].rulePairs[0].valBName;				
				int catAchievementValue = AchievementSystem.Instance.stats.GetStatInteger(tStudsStatName);
				return catAchievementValue;
			}
		}
		return -1;
	}
	
	int lastUnlockStudValue()
	{
		int count = 0;
		int highestTempIndex = 0;
		// Keeps the achievements index of the last completed entry in list order and returns its
		// threshold, or 0 when none is completed.
		for(int i=0;i<_unlockCount;++i){
			int tempIndex = _unlockCatIndices[i];
			if(AchievementSystem.Instance.achievements[tempIndex].completed==true){
				count++;
				highestTempIndex = tempIndex;
			}
		}
		
		if(count==0)
			return 0;
		
		string tStudsStatName = AchievementSystem.Instance.achievements[highestTempIndex].rulePairs[0].valBName;
		int catAchievementValue = AchievementSystem.Instance.stats.GetStatInteger(tStudsStatName);
		
		return catAchievementValue;
	}
	
	void setupScreen()
	{
		_scrollViewRef.ResetPosition();
		
		_unlockCatIndices = AchievementSystem.Instance.GetAchievementIndexesInCategoryList("Unlocks");
		_unlockCount = _unlockCatIndices.Count;

		string achievementName = GameDefines.GlobalDefines._cInvalidString;
		string nodeId = GameDefines.GlobalDefines._cInvalidString;
		string nameText = GameDefines.GlobalDefines._cInvalidString;
		string iconName = GameDefines.GlobalDefines._cInvalidString;
		GameDefines.EPickupType pickUpType = GameDefines.EPickupType.NUM_PICKUPS;

		List<int> removeIndices = new List<int>();
		
		for(int i=0;i<_unlockCount;++i){
			int indexInAchievementsDef = _unlockCatIndices[i];
			achievementName = AchievementSystem.Instance.achievements[indexInAchievementsDef].achievementName;
			nodeId = AchievementSystem.Instance.achievements[indexInAchievementsDef].GetMetaString("NODEID");
			nameText = Facades<LocalisationFacade>.Instance.GetString(nodeId);
			pickUpType = PoolPickUp.GetTypeFromString(AchievementSystem.Instance.achievements[indexInAchievementsDef].GetMetaString("PICKUP"));
			// Pickups not valid for this game get no panel; their list positions are recorded so
			// the index list can be trimmed after the loop.
			if(!ActorPickUp.ValidGame(pickUpType))
			{
				removeIndices.Add(i);
				continue; // pickup is not available on this game
			}
			
			GameObject newButton = Instantiate(_unlockEntryRef) as GameObject;
			newButton.SetActive(true);
			
			// Local scale is reset to one after reparenting, because assigning parent keeps the
			// world scale.
			newButton.transform.parent = _parentEntryRef.transform;
			newButton.transform.localScale = Vector3.one;
			
			UnlocksPanel panelObj = newButton.GetComponent<UnlocksPanel>();
			if(panelObj!=null){
				panelObj._achiName = achievementName;
				panelObj._pickUpType = pickUpType;
				if(AchievementSystem.Instance.HasAchievementCompleted(achievementName) && GameDefines.GlobalDefines._pReleaseId >= ActorPickUp.RequiredRelease(pickUpType))
					panelObj._lockedBG.SetActive(false);
				else
					panelObj._lockedBG.SetActive(true);
				
				panelObj._nameLabel.text = nameText;
				
				panelObj._stateIcon.atlas = _itemAtlas;
				// The icon sprite is looked up in _itemAtlas by the pickup enum name.
				panelObj._stateIcon.spriteName = pickUpType.ToString();
				
				if(AchievementSystem.Instance.achievements[indexInAchievementsDef].rulePairs.Length==0){
					Debug.LogWarning(achievementName+" has no rules, please FIX");
					continue;
				}
				string tStudsStatName = AchievementSystem.Instance.achievements[indexInAchievementsDef].rulePairs[0].valBName;
				int currentStudCount = AchievementSystem.Instance.stats.GetStatInteger(tStudsStatName);
				
				panelObj._studsLabel.text = currentStudCount.ToString();
			}
		}
		if(removeIndices.Count>0)
		{
			_unlockCount -= removeIndices.Count;
			// Positions are removed from the back so that earlier removals don't shift the ones
			// still pending; removing positions 1 and 3 of five takes 3 first.
			for(int i=removeIndices.Count-1;i>=0;i--)
				_unlockCatIndices.RemoveAt(removeIndices[i]);
		}
		
		_gridRef.Reposition();
		_scrollViewRef.ResetPosition();
		
		// Makes Update reset the scroll view again on the next frame; _setup stops this build from
		// running on later shows.
		_firstTime=true;
		
		_setup=true;
	}
}
