/*
 * Tracks recent player and AI events so AI code can ask whether it should hold back from answering
 * player actions. One scene-persistent instance is created on first use of _pInstance. Timed
 * events store Time.time, and their properties report whether a cooldown window is still open; the
 * crumple and damage windows scale with ManagerDifficulty's multiplier. Frame events store the
 * next frame number and read true only for the rest of the frame in which they were raised.
 */
using Ionic.Zlib;
using UnityEngine;
using Object = UnityEngine.Object;
using System;
using GameDefines;

/// <summary>
/// Singleton manager that instatiates on demand, handles auto-destruction, and contains everything there is to know about
/// why the Ai should or shouldn't be aggressively rebutting player actions, like; I just crumpled, or I'm in a swap, etc.
/// </summary>

public class ManagerAiEvents : MonoBehaviour
{
	/// <summary>
	/// Cooldown lengths in seconds; the crumple and damage windows are multiplied by
	/// ManagerDifficulty._pMultiplier (0.01 to 1), the swap window is not.
	/// </summary>
	private const float TIME_COOLDOWN_AFTER_CRUMPLE = 3.0f;
    private const float TIME_COOLDOWN_PLAYER_SWAP = 2.0f;
	private const float TIME_FROM_DAMAGE_TO_ATTACK_MIN = 0.65f;
	
	private const string GAME_OBJECT_NAME_MANAGER_AI_EVENTS = "xxxManagerAiEvents";
	private static ManagerAiEvents _instance = null;
	/// <summary>
	/// Frame stamps: an On* call stores the next frame number, and the matching property is true
	/// while the stamp is still ahead of Time.frameCount.
	/// </summary>
	private int _doubleJumpPlayer = 0;
	private int _threeOrMoreComboPlayer = 0;
	private int _collectedPickUpPlayer = 0;

	/// <summary>
	/// Each holds the Time.time of its last event; since they start at 0, each cooldown reads true
	/// until its length has passed after startup.
	/// </summary>
	private float _timeOfLastPlayerSwap			= 0.0f;
	private float _timeOfLastCrumplePlayer		= 0.0f;
	private	float _timeOfLastDamageToAi			= 0.0f;

	public static ManagerAiEvents _pInstance
	{
		get{
			// Reuses an object with the fixed name if one exists, otherwise creates it, keeps it
			// across scene loads and adds the component only when it is absent.
			if(_instance == null){
				var currentInstance = GameObject.Find(GAME_OBJECT_NAME_MANAGER_AI_EVENTS);
				if(currentInstance==null){
					currentInstance = new GameObject(GAME_OBJECT_NAME_MANAGER_AI_EVENTS);
				}
				if(currentInstance!=null){
					DontDestroyOnLoad(currentInstance);
					_instance = currentInstance.GetComponent<ManagerAiEvents>();
					if(_instance==null){
						_instance = currentInstance.AddComponent<ManagerAiEvents>();
					}
					if(_instance==null){
						Destroy(currentInstance);
					}
				}
			}
			
			if(_instance==null){
				UnityEngine.Debug.LogError("ManagerAiEvents._pInstance - ManagerFight creation failed, AI will not be I.");
			}
			
			return _instance;
		}
	}
	
	public bool _pIsInCrumpleCoolDown
	{
		get
		{
			// Example: a multiplier of 0.5 gives a 1.5 s window after OnCrumplePlayer; at the 0.01
			// minimum it is 0.03 s.
			return (Time.time-_timeOfLastCrumplePlayer) <= (TIME_COOLDOWN_AFTER_CRUMPLE * ManagerDifficulty._pInstance._pMultiplier);
		}
	}

    public bool _pIsInPlayerSwapCoolDown
    {
        get
        {
            return (Time.time - _timeOfLastPlayerSwap) <= (TIME_COOLDOWN_PLAYER_SWAP);
        }
    }
	
	public bool _pIsInAiDamageCoolDown 
	{
		get
		{
			return (Time.time-_timeOfLastDamageToAi) <= (TIME_FROM_DAMAGE_TO_ATTACK_MIN * ManagerDifficulty._pInstance._pMultiplier);
		}
	}
	
	public bool _pDoubleJumpPlayer 
	{
		get
		{
			// An event raised in frame 10 stores 11, so this reads true for the rest of frame 10
			// and false from frame 11.
			return _doubleJumpPlayer > Time.frameCount;
		}
	}
	
	public bool _pThreeOrMoreComboPlayer 
	{
		get
		{
			return _threeOrMoreComboPlayer > Time.frameCount;
		}
	}
	
	public bool _pCollectedPickUpPlayer 
	{
		get
		{
			return _collectedPickUpPlayer > Time.frameCount;
		}
	}
	
	void Update()
	{
		// Pulls stale stamps up to the current frame; a stamp at or below frameCount already reads
		// false, so no property changes its result.
		if(Time.frameCount>_doubleJumpPlayer){
			_doubleJumpPlayer = Time.frameCount;
		}
		if(Time.frameCount>_threeOrMoreComboPlayer){
			_threeOrMoreComboPlayer = Time.frameCount;
		}
		if(Time.frameCount>_collectedPickUpPlayer){
			_collectedPickUpPlayer = Time.frameCount;
		}
	}
	
	public void OnCrumplePlayer() { _timeOfLastCrumplePlayer = Time.time; }
	
	public void OnPlayerSwap(){ _timeOfLastPlayerSwap = Time.time;}

	public void OnTakeDamageAi() { _timeOfLastDamageToAi = Time.time; }
	
	public void OnDoubleJumpPlayer(){ _doubleJumpPlayer = Time.frameCount+1; }
	
	public void OnThreeOrMoreComboPlayer(){ _threeOrMoreComboPlayer = Time.frameCount+1; }
	
	public void OnCollectedpickUpPlayer(){ _collectedPickUpPlayer = Time.frameCount+1; }
}
