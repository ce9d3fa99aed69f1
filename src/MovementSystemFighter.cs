//Controls movements of the fighter in response to input or AI

using UnityEngine;
using GameDefines;

/// <summary>
/// Movement system for fighters. It builds the move instances and links them into chains, blocks
/// jumps until the fighter is near the floor, maps move hashes to priorities and names, and draws a
/// debug label.
/// </summary>
public class MovementSystemFighter : MovementSystemProject
{
	protected ActorFighter			_actorFighterOwner = null;
	/// <summary>
	/// Filled from the owner at construction; the setter lets it be replaced later.
	/// </summary>
	protected ControllerFighter		_controllerFighterOwner = null;
	
	/// <summary>
	/// Measured against the owner's map floor height. For example, y = 1.3 over a floor of 1.0
	/// gives 0.3, which is within 0.5, so jumping is allowed again.
	/// </summary>
	private const float				JUMP_AGAIN_DIST = 0.5f;							//How close to the floor before we allow another jump
	
	
	/// <summary>
	/// Found with GetComponentInChildren at construction. It stays null if the owner is null or has
	/// no such component, which makes MoveFighter._pHasAnimEventsValid false.
	/// </summary>
	protected AnimationEventManagerFighter _animEvents = null;
	
	
	public MovementSystemFighter(ActorFighter owner) : base(owner)
	{
		_actorFighterOwner = owner;
				
		// With a null owner, controller and animation events stay null, so every fighter move
		// fails its _pSystemsCheckFull.
		if (_actorFighterOwner != null)
		{
			_controllerFighterOwner = _actorFighterOwner._pController;
			_animEvents = owner.GetComponentInChildren<AnimationEventManagerFighter>();
		}
	}
	
	/// <summary>
	/// Nothing in this class clears it; outside code does so through _pCanJump, and Update sets it
	/// back once the fighter is close to the floor.
	/// </summary>
	private bool	_canJump = true;
	public bool		_pCanJump
	{
		get { return _canJump; }
		set { _canJump = value; }
	}
	
	
	public ActorFighter	_pActorFighterOwner
	{
		get { return _actorFighterOwner; }
	}
	
	public AnimationEventManagerFighter	_pAnimEvents
	{
		get { return _animEvents; }
	}
	
	public ControllerFighter	_pControllerFighterOwner
	{
		get { return _controllerFighterOwner; }
		set { _controllerFighterOwner = value; }
	}
	
	
	
	#region override UpdateMovementSystem
	/*******
	 * 
	 * OVERRIDE UPDATE MOVEMENT SYSTEM
	 * 
	 * *******/

	public override void Update ()
	{
		
		// Runs before base.Update, so the flag is already restored for whatever base.Update does
		// in the same frame.
		if (_canJump == false)
		{
			if (_pActorFighterOwner != null)
			{
				// The absolute value means a fighter slightly below the floor height also counts
				// as landed.
				if (Mathf.Abs(_pActorFighterOwner._pPosition.y - _pActorFighterOwner._pMapFloorHeight) <= JUMP_AGAIN_DIST)
				{
					_canJump = true;
				}
			}
		}
		
		base.Update();
	}
	
	//Play move by hash id, sometimes want only instance of a move (e.g. jump) to continue
	public override bool PlayMove(uint hashId, bool abortCurrentIfPoss = true, bool queueOtherwise = true)
	{
		//Return jump directly if we can't jump and we wish to jump
		if ((hashId == MoveJumpInto.MOVE_STATIC_HASH) && (!_canJump))
		{
			// Only the jump entry move is refused here; every other hash goes to the base. The
			// refusal returns without reaching base.PlayMove, so queueOtherwise has no effect for
			// it.
			return false;
		}
		
		return base.PlayMove(hashId, abortCurrentIfPoss, queueOtherwise);
	}
	
	#endregion
	
	
	#region Move Chain methods
	/*******
	 * 
	 * MOVE CHAINS SET UP AND PRIORITY
	 * 
	 * *******/
	
	protected override void SetUpMoveChains()
	{
		// The hop start is registered as a chain root. It is also used below as the follow-up of
		// land, flying punch and smash down.
		MoveProject jumpStart = new MoveHopStart(this);
		if (jumpStart != null)	_moveChains.Add(jumpStart._pHashId, jumpStart);
		
		// All air moves are created before any links are made, so each can refer to the others. Of
		// these, only jumpInto is registered in _moveChains; the rest are reached through
		// _pMoveNext.
		MoveProject jumpInto 		= new MoveJumpInto(this);
		MoveProject jumpLoop 		= new MoveJumpLoop(this);
		MoveProject jumpLand 		= new MoveJumpLand(this);
		
		MoveProject jumpCrumple 	= new MoveJumpCrumple(this);
		MoveProject jumpGetUp		= new MoveJumpGetUp(this);
		
		MoveProject flyingPunch		= new MoveFlyingPunch(this);
		MoveProject flyingKick		= new MoveFlyingKick(this);
		
		MoveProject inAirChargeAttack = new MoveInAirChargeAttack(this);
		
		MoveProject smashDown		= new MoveSmashDown(this);
		
		if (jumpInto != null)
		{
			_moveChains.Add(jumpInto._pHashId, jumpInto);
			// MoveJumpLoop reads its jump count from this move when it waits to start, and warns
			// if the previous move was anything else.
			jumpInto._pMoveNext	= jumpLoop;
		}
		
		if (jumpLoop != null)
		{
			jumpLoop._pMoveNext	= jumpLand;
			// MoveJumpInto.ShouldStart only succeeds while the current move is a MoveJumpLoop
			// whose _pCanDoubleJump is true.
			jumpLoop._pMoveNext	= jumpInto;			//Loop into jump into in order to do double
			jumpLoop._pMoveNext	= jumpCrumple;		//Can be hit in air by enemy attack
			jumpLoop._pMoveNext	= flyingPunch;
			jumpLoop._pMoveNext	= flyingKick;
			jumpLoop._pMoveNext	= inAirChargeAttack;
			jumpLoop._pMoveNext	= smashDown;
		}
		
		if (jumpCrumple != null)
		{
			jumpCrumple._pMoveNext	= jumpGetUp;
		}
		
		if (jumpLand != null)
		{
			// MoveJumpLand.UpdateWaitingToStart warns unless its previous move is MoveJumpLoop.
			jumpLand._pMoveNext	= jumpStart;
		}
		
		if (flyingPunch != null)
		{
			flyingPunch._pMoveNext = jumpCrumple;
			flyingPunch._pMoveNext = jumpStart;
		}
		
		if (flyingKick != null)
		{
			flyingKick._pMoveNext = jumpLand;
			flyingKick._pMoveNext = jumpCrumple;
		}
		
		if (inAirChargeAttack != null)
		{
			inAirChargeAttack._pMoveNext = jumpLand;
			inAirChargeAttack._pMoveNext = jumpCrumple;
		}
		
		if (smashDown != null)
		{
			smashDown._pMoveNext = jumpStart;
		}
		
		//*****************************************************************************
		//*****************************************************************************
		
		MoveProject attackNormal = new MoveAttackNormal(this);
		// Ground and state moves are standalone roots, each added under its own hash with no
		// follow-up set here.
		if (attackNormal != null)	_moveChains.Add(attackNormal._pHashId, attackNormal);
		
		MoveProject attackWeaponMelee = new MoveAttackWeaponMelee(this);
		if (attackWeaponMelee != null)	_moveChains.Add(attackWeaponMelee._pHashId, attackWeaponMelee);
		
		MoveProject attackWeaponRanged = new MoveAttackWeaponRanged(this);
		if (attackWeaponRanged != null)	_moveChains.Add(attackWeaponRanged._pHashId, attackWeaponRanged);
		
		MoveProject impact = new MoveImpact(this);
		if (impact != null)	_moveChains.Add(impact._pHashId, impact);
		
		MoveProject crumple = new MoveCrumple(this);
		if (crumple != null)	_moveChains.Add(crumple._pHashId, crumple);
		
		MoveProject death = new MoveDeath(this);
		if (death != null)	_moveChains.Add(death._pHashId, death);
		
		MoveSwapOut swapOut = new MoveSwapOut(this);
		if (swapOut != null)	_moveChains.Add(swapOut._pHashId, swapOut);
		
		MoveSwapIn swapIn = new MoveSwapIn(this);
		if (swapIn != null)	_moveChains.Add(swapIn._pHashId, swapIn);
		
		MoveAttackCharge attackCharge = new MoveAttackCharge(this);
		if (attackCharge != null)	_moveChains.Add(attackCharge._pHashId, attackCharge);
		
	}
	
	//Get the priority of a move given it's hash id
	protected override int GetMovePriority(uint hashId)
	{
		// Each of the 19 moves created in SetUpMoveChains has a case here. A move added there
		// without a case falls to the default and gets -1 plus a warning.
		switch (hashId)
		{
		case MoveHopStart.MOVE_STATIC_HASH:				{	return MoveHopStart.MOVE_PRIORITY; 				break;	}
			
		// The three jump stages share priority 5, the value each class declares as MOVE_PRIORITY.
		case MoveJumpInto.MOVE_STATIC_HASH:				{	return MoveJumpInto.MOVE_PRIORITY; 				break;	}
		case MoveJumpLoop.MOVE_STATIC_HASH:				{	return MoveJumpLoop.MOVE_PRIORITY; 				break;	}
		case MoveJumpLand.MOVE_STATIC_HASH:				{	return MoveJumpLand.MOVE_PRIORITY; 				break;	}
			
		case MoveJumpCrumple.MOVE_STATIC_HASH:			{	return MoveJumpCrumple.MOVE_PRIORITY; 			break;	}
		case MoveJumpGetUp.MOVE_STATIC_HASH:			{	return MoveJumpGetUp.MOVE_PRIORITY; 			break;	}
		
		case MoveFlyingPunch.MOVE_STATIC_HASH:			{	return MoveFlyingPunch.MOVE_PRIORITY; 			break;	}
		case MoveFlyingKick.MOVE_STATIC_HASH:			{	return MoveFlyingKick.MOVE_PRIORITY; 			break;	}
		
		case MoveInAirChargeAttack.MOVE_STATIC_HASH:	{	return MoveInAirChargeAttack.MOVE_PRIORITY; 	break;	}
		
		case MoveSmashDown.MOVE_STATIC_HASH:			{	return MoveSmashDown.MOVE_PRIORITY; 			break;	}
		
		case MoveAttackNormal.MOVE_STATIC_HASH:			{	return MoveAttackNormal.MOVE_PRIORITY; 			break;	}	
		case MoveAttackCharge.MOVE_STATIC_HASH:			{	return MoveAttackCharge.MOVE_PRIORITY; 			break;	}	
		case MoveAttackWeaponMelee.MOVE_STATIC_HASH:	{	return MoveAttackWeaponMelee.MOVE_PRIORITY;		break;	}	
		case MoveAttackWeaponRanged.MOVE_STATIC_HASH:	{	return MoveAttackWeaponRanged.MOVE_PRIORITY;	break;	}	
		case MoveImpact.MOVE_STATIC_HASH:				{	return MoveImpact.MOVE_PRIORITY;				break;	}	
		case MoveCrumple.MOVE_STATIC_HASH:				{	return MoveCrumple.MOVE_PRIORITY;				break;	}	
		case MoveDeath.MOVE_STATIC_HASH:				{	return MoveDeath.MOVE_PRIORITY;					break;	}	
		case MoveSwapOut.MOVE_STATIC_HASH:				{	return MoveSwapOut.MOVE_PRIORITY;				break;	}	
		case MoveSwapIn.MOVE_STATIC_HASH:				{	return MoveSwapIn.MOVE_PRIORITY;				break;	}	
		
		default:
			{
				Debug.LogWarning("MovementSystemFighter::GetMovePriority - move not found, HashId: " + hashId);
				// Sentinel priority for an unknown hash.
				return -1;
				break;
			}
		}
	}
	
	
	protected override string GetMoveNameFromHash(uint hashId)
	{
		// Case for case the same set as GetMovePriority, in a different order.
		switch (hashId)
		{
		case MoveJumpInto.MOVE_STATIC_HASH:				{	return typeof(MoveJumpInto).Name; 				break;	}
		case MoveJumpLoop.MOVE_STATIC_HASH:				{	return typeof(MoveJumpLoop).Name; 				break;	}
		case MoveJumpLand.MOVE_STATIC_HASH:				{	return typeof(MoveJumpLand).Name; 				break;	}
			
		case MoveHopStart.MOVE_STATIC_HASH:				{	return typeof(MoveHopStart).Name; 				break;	}
			
		case MoveAttackNormal.MOVE_STATIC_HASH:			{	return typeof(MoveAttackNormal).Name; 			break;	}	
		case MoveAttackCharge.MOVE_STATIC_HASH:			{	return typeof(MoveAttackCharge).Name; 			break;	}	
		case MoveAttackWeaponMelee.MOVE_STATIC_HASH:	{	return typeof(MoveAttackWeaponMelee).Name;		break;	}	
		case MoveAttackWeaponRanged.MOVE_STATIC_HASH:	{	return typeof(MoveAttackWeaponRanged).Name;		break;	}	
		case MoveImpact.MOVE_STATIC_HASH:				{	return typeof(MoveImpact).Name;					break;	}	
		case MoveCrumple.MOVE_STATIC_HASH:				{	return typeof(MoveCrumple).Name;				break;	}	
		
		case MoveJumpCrumple.MOVE_STATIC_HASH:			{	return typeof(MoveJumpCrumple).Name;			break;	}	
		case MoveJumpGetUp.MOVE_STATIC_HASH:			{	return typeof(MoveJumpGetUp).Name;				break;	}	
		case MoveSwapOut.MOVE_STATIC_HASH:				{	return typeof(MoveSwapOut).Name;				break;	}	
		case MoveSwapIn.MOVE_STATIC_HASH:				{	return typeof(MoveSwapIn).Name;					break;	}	
		case MoveDeath.MOVE_STATIC_HASH:				{	return typeof(MoveDeath).Name;					break;	}	
		
		case MoveSmashDown.MOVE_STATIC_HASH:			{	return typeof(MoveSmashDown).Name;				break;	}	
		
		case MoveInAirChargeAttack.MOVE_STATIC_HASH:	{	return typeof(MoveInAirChargeAttack).Name;		break;	}	
		
		case MoveFlyingKick.MOVE_STATIC_HASH:			{	return typeof(MoveFlyingKick).Name;				break;	}	
		case MoveFlyingPunch.MOVE_STATIC_HASH:			{	return typeof(MoveFlyingPunch).Name;			break;	}	
		
		default:
			{
				Debug.LogWarning("MovementSystemFighter::GetMoveNameFromHash - move not found, HashId: " + hashId);
				// Unknown hashes get the shared invalid string instead of null.
				return GlobalDefines._cInvalidString;
				break;
			}
		}
	}
	#endregion
	
	
	public override void OnDrawGizmos()
	{
		
	}
	
	/// <summary>
	/// Kept as a field so OnGUI reuses one style each call instead of building a new one.
	/// </summary>
	GUIStyle 		_guiStyle = new GUIStyle();
	public override void OnGUI()
	{
		// The label is placed by screen fraction. On a 1920x1080 screen the header box starts at
		// (1344, 108) and is 1536 wide.
		Vector2 labelPos = new Vector2(Screen.width * 0.7f, Screen.height * 0.1f);
		int boxWidth = (int)(Screen.width * 0.8f);
		
		_guiStyle.fontSize = 9;
		_guiStyle.clipping = TextClipping.Clip;
		_guiStyle.normal.textColor = Color.yellow;
		
		GUI.Box(new Rect((int)labelPos.x, (int)labelPos.y, boxWidth, 25), "MOVEMENT SYSTEM DATA: ", _guiStyle);
		labelPos.y += 25;
		
		// Each row moves the next one down by the 25-pixel box height.
		if (!_pIsPlayingAnyMove)
		{
			// This row is drawn with the default GUI skin, not _guiStyle.
			GUI.Box(new Rect((int)labelPos.x, (int)labelPos.y, boxWidth, 25), "NONE");
			labelPos.y += 25;
		}
		else if (_pCurrentMove != null)
		{
			GUI.Box(new Rect((int)labelPos.x, (int)labelPos.y, boxWidth, 25), _pCurrentMove.GetType().ToString(), _guiStyle);
			labelPos.y += 25;
		}
	}
	
	
	#region Abstract bits for individual movesets
	/// <summary>
	/// The jumping set covers into, loop, land, flying kick, flying punch and smash down. Hop
	/// start, jump crumple, jump get-up and the in-air charge attack are not counted.
	/// </summary>
	public override bool _pIsJumping
	{
		get 
		{ 
			if (!_pIsPlayingAnyMove)
				return false;
			
			if ((_moveActive._pHashId == MoveJumpInto.MOVE_STATIC_HASH) ||
				(_moveActive._pHashId == MoveJumpLoop.MOVE_STATIC_HASH) ||
				(_moveActive._pHashId == MoveFlyingKick.MOVE_STATIC_HASH) ||
				(_moveActive._pHashId == MoveFlyingPunch.MOVE_STATIC_HASH) ||
				(_moveActive._pHashId == MoveSmashDown.MOVE_STATIC_HASH) ||
				(_moveActive._pHashId == MoveJumpLand.MOVE_STATIC_HASH))
				return true;
			else
				return false;
		}
	}
	/// <summary>
	/// Flying punch, flying kick and smash down appear in both this set and _pIsJumping, so both
	/// can be true at once.
	/// </summary>
	public override bool _pIsAttacking
	{
		get 
		{ 
			if (!_pIsPlayingAnyMove)
				return false;
			
			if ((_moveActive._pHashId == MoveAttackNormal.MOVE_STATIC_HASH) ||
				(_moveActive._pHashId == MoveAttackCharge.MOVE_STATIC_HASH) ||
				(_moveActive._pHashId == MoveAttackWeaponMelee.MOVE_STATIC_HASH) ||
				(_moveActive._pHashId == MoveAttackWeaponRanged.MOVE_STATIC_HASH) ||
				(_moveActive._pHashId == MoveFlyingPunch.MOVE_STATIC_HASH) ||
				(_moveActive._pHashId == MoveFlyingKick.MOVE_STATIC_HASH) ||
				(_moveActive._pHashId == MoveInAirChargeAttack.MOVE_STATIC_HASH) ||
				(_moveActive._pHashId == MoveSmashDown.MOVE_STATIC_HASH))
				return true;
			else
				return false;
		}
	}
	#endregion
	
}
