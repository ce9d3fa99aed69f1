/*
 * Plays music connections by enum, building the connection name from a table and adding a
 * franchise suffix where needed; _pInstance is set in Start.
 */
using UnityEngine;

public class MusicFlowHandlerProject : MusicFlowHandler {
    /// <summary>
    /// Order matches EMusicInstance, whose values index this array.
    /// </summary>
    private readonly string[] CONNECTION_NAMES = new string[] {	
		"FrontEnd", "InGame",
		"Battle_Win", "Battle_Lose"
	};
    private const string NAME_SUFFIX_DC = "_DC";
    private const string NAME_SUFFIX_MARVEL = "_Marvel";

	private static MusicFlowHandlerProject _instance = null;
	
	public enum EMusicInstance
	{
		FRONT_END = 0,
		IN_GAME,
		WIN,
		LOSE,
		NUM_MUSIC_INSTANCES,
	}
	
	public static MusicFlowHandlerProject _pInstance
	{
		get{
			return _instance;
		}
	}
	
	protected override void Start()
	{
		_instance = this;
		
		base.Start();
	}
	
	public void PlaySoundConnection(EMusicInstance instance)
	{
		if(instance >= EMusicInstance.NUM_MUSIC_INSTANCES)
			return;
		
		// Win and lose use the bare name. The others get a suffix, so IN_GAME plays InGame_Marvel
		// when _pMarvel is set and InGame_DC otherwise.
		if( instance == EMusicInstance.LOSE || instance == EMusicInstance.WIN )
			PlaySoundConnection(CONNECTION_NAMES[(int)instance]);
		else
			PlaySoundConnection(CONNECTION_NAMES[(int)instance] + (GameDefines.GlobalDefines._pMarvel ? NAME_SUFFIX_MARVEL : NAME_SUFFIX_DC));
	}
}
