using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// Unity animation events call these private methods by name, with the string parameter set in the
/// clip.
/// </summary>
public class AnimationEventManagerFighter : MonoBehaviour
{
	// ---- CONSTANTS --------------
	const float EVENT_BUFF_TIME = 2.0f;
	// -----------------------------
	
	// ---- OBJECTS ----------------
	Animator _ownerAnimator;
	ActorFighter _ownerActorFighter;
	// -----------------------------
	
	// ---- CONTROLS ---------------
	// for checking whether we can switch into a different animator to the actor
	bool _inAir;
	float _inAirTimer;
	float _inAirLandingTimeNormalised;
	// -----------------------------
	
	// ---- PROPS ------------------
	// whether we've flagged in the air for animation switching purposes
	public bool _pIsInAir
	{
		get{return _inAir;}
	}
	public float _pInAirLandTimeNorm
	{
		get{return _inAirLandingTimeNormalised;}
	}
	public ActorFighter _pOwnerActorFighter
	{
		set {_ownerActorFighter = value;}
	}

	// ---------------------------

	// Use this for initialization
	void Awake ()
	{
		if (_ownerAnimator == null)
			_ownerAnimator = GetComponent<Animator> ();
	}
	public void ResetInAir()
	{
		_inAir = false;
		_inAirTimer = 0.0f;
		_inAirLandingTimeNormalised = 0.0f;
	}
	// Update is called once per frame
	void Update ()
	{
		if (_inAir)
		{
			// see if its time to set to false, ie provide a buffer for changing animations
			_inAirTimer -= Time.deltaTime;
			// Each SetInAir restarts the timer, so the flag clears 2 seconds after the last event;
			// at 60 fps that is about 120 frames.
			_inAir = _inAirTimer > 0.0f;
		}
	}
	void SetInAir (float normalisedLand)
	{
		_inAir = true;
		_inAirTimer = EVENT_BUFF_TIME;
		_inAirLandingTimeNormalised = normalisedLand;
	}
	void ResetFlagFlinch ()
	{
		if (_ownerAnimator == null)
			return;
		_ownerAnimator.SetBool(GameDefines.GlobalDefines.ANIM_PARAM_BOOL_FLINCH, false);
	}
	void ResetFlagCrumple ()
	{
		if (_ownerAnimator == null)
			return;
		_ownerAnimator.SetBool(GameDefines.GlobalDefines.ANIM_PARAM_BOOL_CRUMPLE, false);
	}
	
	// string of the form 'occurrence __ origin index', the occurrence must match an entry in
	// EEffectSpawnOccurrence and the index an origin on the fighter
	void SpawnProjectile (string dataString)
	{
		if (_ownerActorFighter == null)
			return;
		// "OCCURRENCE__2" splits into two parts. Any extra "__" gives more parts and is rejected.
		// A non-numeric index throws from int.Parse instead of being logged.
		string[] dividedOnUnderscore = Regex.Split (dataString, "__");
		if (dividedOnUnderscore.Length != 2)
		{
			Debug.Log("AnimEventManager::SpawnProjectile - argument string is not in correct format, should " +
						"be 'projetile type __ origin index' but we have: " + dataString);
			return;
		}
		GameDefines.EEffectSpawnOccurrence occurence = 
			GameDefines.GlobalDefines.GetOccurrenceFromString(dividedOnUnderscore[0]);
		// this was not a recognised occurrence - so return
		if (occurence >= GameDefines.EEffectSpawnOccurrence.NUM_EFFECT_OCCURRENCE)
			return;
		int index = int.Parse (dividedOnUnderscore[1]);
		_ownerActorFighter.SpawnProjectile (occurence, index);
	}
	
	// called in animation event to fire a bullet forward
	void FireBullet ()
	{
		if (_ownerActorFighter == null)
			return;
		// Skips the call for fighters without a ranged weapon.
		if (!_ownerActorFighter._pHasWeaponRanged)
			return;
		_ownerActorFighter.SpawnBullet ();
	}
	
	void PlaySfx (string instanceString)
	{
		if (_ownerActorFighter == null)
			return;
		if (_ownerActorFighter._pSoundManager == null)
			return;
		if (SFXTriggerManager.Instance == null)
			return;
		GameDefines.ESfxInstance instance = 
			GameDefines.GlobalDefines.GetSfxInstanceFromString (instanceString);
		// Unrecognised instance names are logged as warnings and ignored.
		if (instance >= GameDefines.ESfxInstance.NUM_INSTANCES)
		{
			Debug.LogWarning("AnimationEventManagerFighter::PlaySfx - sfx instance not recognised: " + instanceString);
			return;
		}
		_ownerActorFighter._pSoundManager.PlaySfx (instance);
	}

	void SpawnAreaDamage (string dataString)
	{
		if (_ownerActorFighter == null)
			return;
		string[] dividedOnUnderscore = Regex.Split (dataString, "__");
		if (dividedOnUnderscore.Length != 2)
		{
			Debug.Log("AnimEventManager::SpawnAreaDamage - argument string is not in correct format, should " +
						"be 'areaDamage type __ origin index' but we have: " + dataString);
			return;
		}
		GameDefines.EEffectSpawnOccurrence occurence = 
			GameDefines.GlobalDefines.GetOccurrenceFromString(dividedOnUnderscore[0]);
		// this was not a recognised occurrence - so return
		if (occurence >= GameDefines.EEffectSpawnOccurrence.NUM_EFFECT_OCCURRENCE)
			return;
		int index = int.Parse (dividedOnUnderscore[1]);
		_ownerActorFighter.SpawnAreaDamage (occurence, index);
	}

	void SpawnLaser (string dataString)
	{
		if (_ownerActorFighter == null)
			return;
		string[] dividedOnUnderscore = Regex.Split (dataString, "__");
		if (dividedOnUnderscore.Length != 2)
		{
			Debug.Log("AnimEventManager::SpawnProjectile - argument string is not in correct format, should " +
						"be 'projetile type __ origin index' but we have: " + dataString);
			return;
		}
		GameDefines.EEffectSpawnOccurrence occurence = 
			GameDefines.GlobalDefines.GetOccurrenceFromString(dividedOnUnderscore[0]);
		// this was not a recognised occurrence - so return
		if (occurence >= GameDefines.EEffectSpawnOccurrence.NUM_EFFECT_OCCURRENCE)
			return;
		int index = int.Parse (dividedOnUnderscore[1]);
		_ownerActorFighter.SpawnLaser (occurence, index);
	}
}
