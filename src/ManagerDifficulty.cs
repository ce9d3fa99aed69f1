/*
 * Holds an adaptive difficulty value in the range 0.01 to 1 that other code, such as
 * ManagerAiEvents, reads through _pMultiplier. The base value starts at 1, is loaded once from the
 * "Difficulty" stat when the achievement system is ready, and is moved down after a player win and
 * up after a loss in OnFightComplete, which also saves it. Each frame Update derives the active
 * value from the base: an inspector override replaces it, and otherwise an active player or enemy
 * super shifts it before clamping.
 */
using Ionic.Zlib;
using UnityEngine;
using Object = UnityEngine.Object;
using System;
using GameDefines;

/// <summary>
/// Singleton manager that instatiates on demand, handles auto-destruction
/// and adjusts the difficulty setting after each fight.
/// </summary>

public class ManagerDifficulty : MonoBehaviour
{	
	private bool _hasInitialised = false;
	/// <summary>
	/// These are the bounds for both the base and the active difficulty; the base stays at MAX
	/// until a stored value is loaded.
	/// </summary>
	private const float MAX = 1.0f, MIN = 0.01f;
	private const float DIFFICULTY_BUMP_ON_SPECIAL_ACTIVE = 0.25f;
	private const float DIFFICULTY_DELTA_ON_WIN = 0.085f;
	private float _difficultyCurrentActive = MAX;
	private float _difficultyCurrentBase = MAX;

	private const string GAME_OBJECT_NAME_MANAGER_DIFFICULTY = "xxxManagerDifficulty";
	private static ManagerDifficulty _instance = null;
	
	private const string STAT_DIFFICULTY = "Difficulty";
	
	/// <summary>
	/// Any value of zero or more replaces the active difficulty every frame, without clamping; a
	/// negative value turns the override off.
	/// </summary>
	public float _difficultyOverride = -1.0f;
	
	public static ManagerDifficulty _pInstance
	{
		get{
			if(_instance == null){
				var currentInstance = GameObject.Find(GAME_OBJECT_NAME_MANAGER_DIFFICULTY);
				if(currentInstance==null){
					currentInstance = new GameObject(GAME_OBJECT_NAME_MANAGER_DIFFICULTY);
				}
				if(currentInstance!=null){
					DontDestroyOnLoad(currentInstance);
					_instance = currentInstance.GetComponent<ManagerDifficulty>();
					if(_instance==null){
						_instance = currentInstance.AddComponent<ManagerDifficulty>();
					}
					if(_instance==null){
						Destroy(currentInstance);
					}
				}
			}
			
			if(_instance==null){
				UnityEngine.Debug.LogError("ManagerDifficulty._pInstance - ManagerFight creation failed, difficulty will always be easy.");
			}
			
			return _instance;
		}
	}

	public float _pMultiplier
	{
		get
		{
			return _difficultyCurrentActive;
		}
	}
	
	public float _pMultiplierInv
	{
		get
		{
			// Inverse of the active value, so 1.0 maps to 0 and the 0.01 minimum maps to 0.99.
			return 1.0f-_difficultyCurrentActive;
		}
	}
	
	void Update()
	{
		// Initialise is retried every frame until the achievement system and its stats exist.
		if(!_hasInitialised)
			Initialise();
		
		UpdateActiveDifficulty();
	}
	
	public void OnFightComplete(bool playerWon)
	{
		float difficultyCurrentBaseLast = _difficultyCurrentBase;
		// A win lowers the base and a loss raises it. Example: 0.5 after a win becomes 0.415, and
		// 0.05 after a win becomes -0.035, which is clamped to 0.01.
		_difficultyCurrentBase += (playerWon) ? -DIFFICULTY_DELTA_ON_WIN : DIFFICULTY_DELTA_ON_WIN;
		_difficultyCurrentBase = Mathf.Clamp(_difficultyCurrentBase, MIN, MAX);
		
		UnityEngine.Debug.Log("DIFFICULTY CHANGE - Player Won?: "+playerWon+", Old Difficulty: "+(difficultyCurrentBaseLast)+", New Difficulty: "+_difficultyCurrentBase);
		
		// The new base is saved under the Difficulty stat only when the achievement stats exist;
		// otherwise the change stays in memory.
		if(AchievementSystem.Instance!=null && AchievementSystem.Instance.stats!=null){
			AchievementSystem.Instance.stats.SetStatFloat(STAT_DIFFICULTY, _difficultyCurrentBase);
			AchievementSystem.Instance.saveAchievementsToPrefs();
		}
	}
	
	private void Initialise()
	{	
		if(AchievementSystem.Instance==null || AchievementSystem.Instance.stats==null){
			return;
		}
		
		// The stored value is used as read, without the clamp that OnFightComplete applies.
		_difficultyCurrentBase = AchievementSystem.Instance.stats.GetStatFloat(STAT_DIFFICULTY);
		
		_hasInitialised = true;
	}
	
	private void UpdateActiveDifficulty()
	{
		if(_difficultyOverride >= 0.0f){
			_difficultyCurrentActive = _difficultyOverride;
			return;
		}
		
		_difficultyCurrentActive = _difficultyCurrentBase;
		
		// During a special move no bump is applied. Otherwise a player super adds 0.25 and an
		// enemy super subtracts 0.25, and the player check wins if both are active. Example: base
		// 0.9 with a player super gives 1.15, which is clamped to 1.0.
		if(!GlobalDefines._pSpecialMoveActive)
		{
			if(ManagerFight._pInstance.IsSuperActive(EAllegiance.PLAYER)){
				_difficultyCurrentActive += DIFFICULTY_BUMP_ON_SPECIAL_ACTIVE;
			}else if(ManagerFight._pInstance.IsSuperActive(EAllegiance.ENEMY)){
				_difficultyCurrentActive -= DIFFICULTY_BUMP_ON_SPECIAL_ACTIVE;
			}
		}
		
		_difficultyCurrentActive = Mathf.Clamp(_difficultyCurrentActive, MIN, MAX);
	}
}
