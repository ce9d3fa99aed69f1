/*
 * Weapon variant of the pickup that homes only toward fighters able to use a weapon. On collection
 * it spawns on that fighter the weapon mapped from the pickup type, instead of registering a
 * special bar.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorPickUpWeapon : ActorPickUp
{
	//==============================================================================
	//=================================          CONSTS

	private const string SFX_PICKUP_WEAPON = "PICKUP_Weapon";

	//=================================          CONSTS
	//==============================================================================

	//==============================================================================
	//=================================          GETTERS

	public override bool _pIsWeapon
	{
		get
		{
			return true;
		}
	} // _pIsWeapon

	//=================================          GETTERS
	//==============================================================================

	//==============================================================================
	//=================================          PICK UP METHODS

	protected override void PickUpSpecificColletion()
	{
		if (_fighterHome == null)
		{
			return;
		}
		
		if (_fighterHome._pBrain == null)
		{
			return;
		}
		
		// Only player collections are tracked and counted toward the global pickup total.
		if (_fighterHome._pBrain._pAllegiance == EAllegiance.PLAYER)
		{
			if (Facades<TrackingFacade>.Instance != null)
			{
				Facades<TrackingFacade>.Instance.LogParameterMetric("Pickups", new Dictionary <string, string> (){{"Weapon", _type.ToString()}});
			}
			
			GameDefines.GlobalDefines._pickUpsCollected++;
		}

		if(SFXTriggerManager.Instance != null)
		{
			SFXTriggerManager.Instance.Fire(SFX_PICKUP_WEAPON);
		}
		
		// Unlike the base class, this does not set the allegiance, so it stays NEUTRAL and
		// FINISHED raises no player event.
		_fighterHome.SpawnWeapon(GameDefines.GlobalDefines.GetWeaponTypeFromPickUpType(_type));
	} // PickUpSpecificColletion

	protected override void UpdateNearestFighter()
	{
		_dummyVec1 = _pPosition;
		
		// Same range rule as the base class, but only fighters that can use a weapon are
		// candidates.
		if (ActorFighter.GetNearestFighterToPosThatCanUseAWeapon(ref _dummyVec1, out _fighterHome, ref _excludedCollectors) > _rangeHoming)
		{
			_fighterHome = null;
		}
	} // UpdateNearestFighter

	//=================================          PICK UP METHODS
	//==============================================================================
} // ActorPickUpWeapon
