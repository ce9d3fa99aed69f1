using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// Events do nothing until the owner projectile is set through _pOwnerActorProjectile.
/// </summary>
public class AnimationEventManagerProjectile : MonoBehaviour
{
	// ---- OBJECTS ----------------
	Animator _ownerAnimator;
	ActorProjectile _ownerActorProjectile;
	// -----------------------------
	
	// ---- PROPS ------------------
	public ActorProjectile _pOwnerActorProjectile
	{
		set {_ownerActorProjectile = value;}
	}
	// ---------------------------
	
	// Use this for initialization
	void Awake ()
	{
		if (_ownerAnimator == null)
			_ownerAnimator = GetComponent<Animator> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	// string of the form 'area damage type __ origin index', the type must match an entry in the 
	// pool of area damages: EAreaDamageType
	void SpawnAreaDamage (string dataString)
	{
		if (_ownerActorProjectile == null)
			return;
		string[] dividedOnUnderscore = Regex.Split (dataString, "__");
		if (dividedOnUnderscore.Length != 2)
		{
			Debug.Log("AnimEventManager::SpawnAreaDamage - argument string is not in correct format, should " +
						"be 'areaDamage type __ origin index' but we have: " + dataString);
			return;
		}
		// Here the first part is an area damage type name, not an occurrence as in the fighter's
		// event manager.
		GameDefines.EAreaDamageType type = PoolAreaDamage.GetTypeFromString (dividedOnUnderscore[0]);
		if (type >= GameDefines.EAreaDamageType.NUM_DAMS)
			return;
		int index = int.Parse (dividedOnUnderscore[1]);
		_ownerActorProjectile.SpawnAreaDamage (type, index);
	}

	/// <summary>
	/// Empty, but its presence gives PlaySfx animation events a receiver on this object.
	/// </summary>
	void PlaySfx (string instanceString)
	{
		
	}
}
