//Class that we override based on moveset for each fighter
using UnityEngine;
using GameDefines;


/// <summary>
/// Base for fighter moves. It adds fighter-specific subsystem checks on top of MoveProject and
/// caches the fighter owner once InitialiseData has run.
/// </summary>
public abstract class MoveFighter : MoveProject
{
	
	/// <summary>
	/// Assigned only in InitialiseData, from the movement system's fighter owner. Until then it is
	/// null, so _pHasOwnerValid and every check built on it return false.
	/// </summary>
	protected ActorFighter	_actorFighterOwner = null;
	
	
	public MoveFighter(MovementSystemFighter movementSystem) : base(movementSystem) {}
	
	protected override bool _pSystemsCheckFull
	{
		// Gate used by derived moves before starting or updating. It is false if any one of
		// controller, animation events, input or hit manager is missing.
		get { return base._pSystemsCheckFull && _pHasControllerValid && _pHasAnimEventsValid && _pHasInputValid && _pHasHitManagerValid; }
	}
	
	protected override bool _pHasOwnerValid	
	{
		// A dead fighter counts as invalid, so input and hit-manager access below also stop
		// working once it dies.
		get { return (_actorFighterOwner != null) && (_actorFighterOwner._pIsAlive); }
	}
	
	protected MovementSystemFighter	_pMoveSysFighter
	{
		get 
		{ 
			if (!_pHasMoveSysValid)							return null;
			
			// The cast holds because the constructor only accepts a MovementSystemFighter.
			return (MovementSystemFighter)_pMoveSys;
		}
	}
	
	//Easy access to controller
	protected bool _pHasControllerValid
	{
		get { return _pHasMoveSysValid && _pMoveSysFighter._pControllerFighterOwner != null; }
	}
	
	protected ControllerFighter _pController
	{
		get 
		{
			if (!_pHasControllerValid)						return null;
			
			return _pMoveSysFighter._pControllerFighterOwner;
		}
	}
	
	//	Easy access to anim events manager
	protected bool _pHasAnimEventsValid
	{
		get { return _pHasMoveSysValid && _pMoveSysFighter._pAnimEvents != null; }
	}
	
	protected AnimationEventManagerFighter _pAnimEvents
	{
		get 
		{
			if (!_pHasAnimEventsValid)						return null;
			
			return _pMoveSysFighter._pAnimEvents;
		}
	}
	
	
	//Easy access to input handler
	protected bool _pHasInputValid
	{
		// Input and hit manager come from the owner, not the movement system, so they need
		// InitialiseData to have run.
		get { return _pHasOwnerValid && _actorFighterOwner._pInput != null; }
	}
	
	protected InputHandlerFighter _pInput
	{
		get 
		{
			if (!_pHasInputValid)							return null;
			
			return _actorFighterOwner._pInput;
		}
	}
	
	//Easy access to hit manager
	protected bool _pHasHitManagerValid
	{
		get { return _pHasOwnerValid && _actorFighterOwner._pHitManager != null; }
	}
	
	protected ManagerHitbox _pHitManager
	{
		get 
		{
			if (!_pHasHitManagerValid)						return null;
			
			return _actorFighterOwner._pHitManager;
		}
	}
	
	
	public override void InitialiseData()
	{
		// Runs first because _pMoveSysFighter depends on the move system that base initialisation
		// validates.
		base.InitialiseData();
		
		if (_pMoveSysFighter != null)
		{
			_actorFighterOwner = _pMoveSysFighter._pActorFighterOwner;
		}
	}
	
}
