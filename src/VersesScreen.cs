/*
 * Runs the pre-fight screen that shows both teams of three. Each time it is shown, it resets
 * per-fight globals, refreshes the branding, hint, tutorial title and fighter portraits, and sends
 * the six fighters to tracking. It then pauses the game by setting Time.timeScale to 0.
 * OnNextPressed restores time, starts the in-game music and follows the "Next" link. Portraits are
 * reordered so that large fighters are not placed in the front slot.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using RAIL.Flows;
using System.Collections.Generic;

public class VersesScreen : ProjectScreenBase {
	private const int NUM_HINTS = 13;
    private const int NUM_HINTS_MARVEL = 2;
    private const int NUM_HINTS_DC = 0;
	private const string LOCAL_ID_PREFIX = "Hint.";
    private const string LOCAL_ID_PREFIX_MARVEL = "Hint.Marvel";
    private const string LOCAL_ID_PREFIX_DC = "Hint.Dc";

	public UILabel _hintLabel;
	public UILabel _tutorialTitle;
	int _lastHint=0;
    /// <summary>
    /// Hint count for the current game: 13, plus 2 when _pMarvel is set, plus 0 otherwise.
    /// </summary>
    int _pNumHints { get { return NUM_HINTS + (GameDefines.GlobalDefines._pMarvel ? NUM_HINTS_MARVEL : NUM_HINTS_DC); } }

	public UITexture _fighter1Texture;
	public UITexture _fighter2Texture;
	public UITexture _fighter3Texture;
	public UITexture _enemy1Texture;
	public UITexture _enemy2Texture;
	public UITexture _enemy3Texture;
	
	public void OnNextPressed()
	{
		
		// Time is restored here because OnShowScreen pauses the game, and this happens before the
		// music switch and the link are followed.
		Time.timeScale = 1.0f;

		MusicFlowHandlerProject._pInstance.PlaySoundConnection(MusicFlowHandlerProject.EMusicInstance.IN_GAME);
		Facades<FlowFacade>.Instance.FollowLink("Next");
	}
	
	
	protected override void OnInitialise()
	{
		 // Random.Range with int bounds excludes the maximum, so this picks 1 to 15 when _pMarvel
		 // is set and 1 to 13 otherwise.
		 _lastHint = Random.Range(1, NUM_HINTS + (GameDefines.GlobalDefines._pMarvel ? NUM_HINTS_MARVEL : NUM_HINTS_DC) + 1);
	}
	
	protected override void OnShowScreen()
	{
		// Per-fight counters and flags are cleared every time the screen is shown, ahead of the
		// fight it leads into.
		GameDefines.GlobalDefines._megaSuperJumpCount=0;
		GameDefines.GlobalDefines._taggedTeamMate=false;
		GameDefines.GlobalDefines._inGameStuds=0;
		GameDefines.GlobalDefines._drumStickKill=false;
		GameDefines.GlobalDefines._pickUpsCollected=0;

		ScreenBranding();
		SetHintText();
		ScreenShadowText();
		DisplayCharacters();

		if(_tutorialTitle != null && LocalisationFacade.Instance != null)
		{
			// The title is visible only while the tutorial is active, but its text is set either
			// way.
			_tutorialTitle.gameObject.SetActive(GameDefines.GlobalDefines._pTutorialActive);
			_tutorialTitle.text = LocalisationFacade.Instance.GetString("Tutorial.Title");
		}

		if(Facades<TrackingFacade>.Instance!=null){
            // Each fighter is sent twice, once as a parameter metric and once as an event, with
            // heroes first and villains after.
            Facades<TrackingFacade>.Instance.LogParameterMetric("Character Hero", new Dictionary<string, string> { { "Character", ManagerFight._pInstance._pTeamPlayer1.ToString() } });
            Facades<TrackingFacade>.Instance.LogParameterMetric("Character Hero", new Dictionary<string, string> { { "Character", ManagerFight._pInstance._pTeamPlayer2.ToString() } });
            Facades<TrackingFacade>.Instance.LogParameterMetric("Character Hero", new Dictionary<string, string> { { "Character", ManagerFight._pInstance._pTeamPlayer3.ToString() } });

            Facades<TrackingFacade>.Instance.LogParameterMetric("Character Villain", new Dictionary<string, string> { { "Character", ManagerFight._pInstance._pTeamEnemy1.ToString() } });
            Facades<TrackingFacade>.Instance.LogParameterMetric("Character Villain", new Dictionary<string, string> { { "Character", ManagerFight._pInstance._pTeamEnemy2.ToString() } });
            Facades<TrackingFacade>.Instance.LogParameterMetric("Character Villain", new Dictionary<string, string> { { "Character", ManagerFight._pInstance._pTeamEnemy3.ToString() } });

            Facades<TrackingFacade>.Instance.LogEvent("CharacterHero", ManagerFight._pInstance._pTeamPlayer1.ToString() );
            Facades<TrackingFacade>.Instance.LogEvent("CharacterHero", ManagerFight._pInstance._pTeamPlayer2.ToString());
            Facades<TrackingFacade>.Instance.LogEvent("CharacterHero", ManagerFight._pInstance._pTeamPlayer3.ToString());
            Facades<TrackingFacade>.Instance.LogEvent("CharacterVillian", ManagerFight._pInstance._pTeamEnemy1.ToString() );
            Facades<TrackingFacade>.Instance.LogEvent("CharacterVillian", ManagerFight._pInstance._pTeamEnemy2.ToString() );
            Facades<TrackingFacade>.Instance.LogEvent("CharacterVillian", ManagerFight._pInstance._pTeamEnemy3.ToString() );
        }
        // Pauses the game while this screen is up; OnNextPressed sets the scale back to 1.
        Time.timeScale = 0.0f;
    }	
	
	void SetHintText()
	{
		if(_hintLabel==null)
		{
			return;
		}
		if(LocalisationFacade.Instance==null){
			return;
		}
		// This runs only when both the label and localisation are present, and it leaves the hint
		// label empty.
		_hintLabel.text = string.Empty;
	}
	
	private void DisplayCharacters()
	{
		string tPlayer1Tex = ManagerFight._pInstance._pTeamPlayer1.ToString();
		string tPlayer2Tex = ManagerFight._pInstance._pTeamPlayer2.ToString();
		string tPlayer3Tex = ManagerFight._pInstance._pTeamPlayer3.ToString();
		
		string tEnemy1Tex = ManagerFight._pInstance._pTeamEnemy1.ToString();
		string tEnemy2Tex = ManagerFight._pInstance._pTeamEnemy2.ToString();
		string tEnemy3Tex = ManagerFight._pInstance._pTeamEnemy3.ToString();
		
		// Slot 1 must hold a fighter that IsFighterAllowedInFront accepts. If player 1 fails, it
		// swaps with player 2 when player 2 passes, and with player 3 otherwise. Example: HULK,
		// GRODD, X puts X in slot 1 and HULK in slot 3.
		if(!IsFighterAllowedInFront(ManagerFight._pInstance._pTeamPlayer1)){
			if(!IsFighterAllowedInFront(ManagerFight._pInstance._pTeamPlayer2)){
				tPlayer1Tex = ManagerFight._pInstance._pTeamPlayer3.ToString();
				tPlayer3Tex = ManagerFight._pInstance._pTeamPlayer1.ToString();
			}else{
				tPlayer1Tex = ManagerFight._pInstance._pTeamPlayer2.ToString();
				tPlayer2Tex = ManagerFight._pInstance._pTeamPlayer1.ToString();
			}
		}
		SetTexture(_fighter1Texture, tPlayer1Tex);
		SetTexture(_fighter2Texture, tPlayer2Tex);
		SetTexture(_fighter3Texture, tPlayer3Tex);
		// Enemies use the _isBigFig flag from the fighters table instead of the fixed list, with
		// the same swap order.
		if(GameDefines.GlobalDefines._fighters[(int)ManagerFight._pInstance._pTeamEnemy1]._isBigFig){
			if(GameDefines.GlobalDefines._fighters[(int)ManagerFight._pInstance._pTeamEnemy2]._isBigFig){
				tEnemy1Tex = ManagerFight._pInstance._pTeamEnemy3.ToString();
				tEnemy3Tex = ManagerFight._pInstance._pTeamEnemy1.ToString();
			}else{
				tEnemy1Tex = ManagerFight._pInstance._pTeamEnemy2.ToString();
				tEnemy2Tex = ManagerFight._pInstance._pTeamEnemy1.ToString();
			}
		}
		SetTexture(_enemy1Texture, tEnemy1Tex);
		SetTexture(_enemy2Texture, tEnemy2Tex);
		SetTexture(_enemy3Texture, tEnemy3Tex);
	}
	
	private bool IsFighterAllowedInFront(GameDefines.EFighters type)
	{
		switch(type)
		{
		// These five fighters are kept out of the front slot; every other type is allowed.
		case GameDefines.EFighters.HULK:
		case GameDefines.EFighters.BATMAN_SPACE:
		case GameDefines.EFighters.DEV_FIGHTER_LARGEFIG:
		case GameDefines.EFighters.SINESTRO:
		case GameDefines.EFighters.GRODD:
			return false;
		default:
			return true;
		}
	}
	
	private void SetTexture(UITexture obj, string fighterId)
	{
		PersonalLogs.MelnelioLog("SET TEXT "+fighterId);
		// A missing widget or id is skipped; otherwise the texture is fetched by the fighter enum
		// name.
		if(obj != null && fighterId != null)
		{
            obj.mainTexture = Facades<CharacterLoader>.Instance.GetCharacterTexture(fighterId);
		}
	}
}
