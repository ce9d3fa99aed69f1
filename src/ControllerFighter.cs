/*
 * Drives one fighter's locomotion, facing, animator parameters and buffered input each frame. The
 * constructor caches the owner's input handler, animator and movement system, and registers itself
 * with that movement system. Initialise then reads tuning values from the owner's actor data and
 * resets motion. Update refreshes the normalised speed, copies the current move's permissions
 * (movement, orientation, input) and writes animator floats. FixedUpdate moves, turns and falls
 * the fighter, then dispatches at most one buffered input, using the permission flags last set by
 * Update. Update and FixedUpdate do nothing unless the owner exists, is alive and is fighting.
 */
using UnityEngine;
using GameDefines;
using LitJson;

public class ControllerFighter{
	
	
	//----PRIVATE VARIABLES:
	
	//flags:
	private bool _hasInitialised = false;
	
	/// <summary>
	/// Sent to the animator's damage-direction float when no special move is active. Only the
	/// _pAngleOfDamage setter assigns it.
	/// </summary>
	private float _angleOfDamage = 0f;
	
	//Values:
	private int _animatorStateCurrent = 9898989;
	/// <summary>
	/// Ground speed in units per second, moved toward _speedMoveDesired each fixed step at the
	/// acceleration or deceleration rate.
	/// </summary>
	private float _speedMoveCurrent = 0;
	/// <summary>
	/// _speedMoveCurrent times _speedRunMaxInv, refreshed in Update; a speed of 2.5 at a max of 5
	/// gives 0.5. It scales the animator move and speed floats.
	/// </summary>
	private float _speedMoveCurrentNormalised = 0;
	/// <summary>
	/// Set each fixed step to _speedRunMax times the input's normalised speed, or 0 when there is
	/// no move input.
	/// </summary>
	private float _speedMoveDesired = 0;
	/// <summary>
	/// Downward speed while above the map's _yMin. It grows by ACCELERATION_FALLING per second,
	/// caps at 18, and returns to 0 once at or below _yMin.
	/// </summary>
	private float _speedFallCurrent = 0;
	private Animator _animatorOwner = null;
	private ActorFighter _actorFighterOwner = null;
	
	//movement initialised params:
	private GameDefines.EAttackTypeCharge _typeChargeAttack = GameDefines.EAttackTypeCharge.NONE;
	
	//input:
	private InputHandlerFighter _input = null;
	
	//move limiters:
	private MovementSystemFighter _movementSystemOwner = null;
	/// <summary>
	/// Permissions of the move the movement system is playing. Each Update resets them to true and
	/// re-reads them; with no movement system or no move playing, all three stay true.
	/// </summary>
	private bool _currentMoveAllowsMovement = true;
	private bool _currentMoveAllowsOrientation = true;
	private bool _currentMoveAllowsInput = true;
	
	
	//JSON vars:
	private float _acceleration = 8f;
	/// <summary>
	/// Turn rate of the movement direction in radians per second. With a fixed step of 0.02 s, the
	/// direction turns at most about 0.251 rad per step.
	/// </summary>
	private float _angVelMoveRadPerSec = 12.566371f;
	private float _angVelOriRadPerSec = Mathf.PI;
	/// <summary>
	/// Used instead of _acceleration whenever the desired speed is below the current one, so
	/// slowing down has its own rate.
	/// </summary>
	private float _deceleration = 4.5f;
	/// <summary>
	/// Within this distance of a valid target, the fighter turns to face the target even while
	/// moving.
	/// </summary>
	private float _distFacePlayer = 2.5f;
	private float _speedRunMax = 5;
	/// <summary>
	/// Reciprocal of _speedRunMax, recomputed on each Initialise so normalising speed is a
	/// multiply. Until then it is 1, which makes the normalised speed equal the raw speed.
	/// </summary>
	private float _speedRunMaxInv = 1;
	
	
	//Movement directions:
	private Vector3 _dirMoveWorldCurrent = Vector3.forward;
	/// <summary>
	/// Where input wants to move. It is zeroed when there is no move input, and
	/// _dirMoveWorldCurrent rotates toward it at _angVelMoveRadPerSec.
	/// </summary>
	private Vector3 _dirMoveWorldDesired = Vector3.forward;
	/// <summary>
	/// Facing that FixedUpdateOrientation turns toward. It keeps its last value when neither
	/// movement nor a target overrides it.
	/// </summary>
	private Vector3 _dirOriDesired = Vector3.forward;
	
	//pre-allocated local helpers:
	private Vector3 _dummyVec = Vector3.forward;
	private Vector3 _dummyVec2 = Vector3.forward;
	
	
	//constants:
	private const string JSNNODE_ACCELERATION = "Movement_Acceleration";
	private const string JSNNODE_SPEED_RUNMAX = "Movement_SpeedRunMax";
	private const string JSNNODE_ANGVEL_ORI_RAD = "Movement_AngVelOri_Rad";
	private const string JSNNODE_ANGVEL_MOVE_RAD = "Movement_AngVelMove_Rad";
	public const string JSNNODE_DIST_FACEPLAYER = "DistanceFacePayer";
	
	
	/// <summary>
	/// Cap on normalised input speed while the current move forbids movement. With _speedRunMax 5
	/// and full input, the desired speed becomes 2.5 rather than 5, which still feeds the animator
	/// even though the position is not applied.
	/// </summary>
	private const float MAX_SPEED_IF_IN_NON_MOVEMENT_MOVE_NORM = 0.5f;
	
	
	/// <summary>
	/// In units per second squared. At a 0.02 s step the fall speed grows by 0.8 per step and
	/// reaches the 18 cap after 23 steps.
	/// </summary>
	private const float ACCELERATION_FALLING = 40f;
	
	/// <summary>
	/// Scales the target direction's vertical component before clamping to [-1, 1]. A y of 0.5
	/// gives 0.75, and anything above about 0.67 saturates.
	/// </summary>
	private const float VERTICAL_ESTIMATE_MULTIPLIER = 1.5f;
	
	//------------------------------------------------------------------------
	//------------------------------------------------------------------------
	
	//------------------------------------------------------------------------
	//PUBLIC:
	//------------------------------------------------------------------------
	//------------------------------------------------------------------------
	
	//constructor:
	public ControllerFighter( ActorFighter owner )
	{
		// A null owner leaves every cached reference null, and Update and FixedUpdate then return
		// early.
		this._actorFighterOwner = owner;
		if( this._actorFighterOwner != null )
		{
			//cache components:
			this._input = this._actorFighterOwner._pInput;
			this._animatorOwner = this._actorFighterOwner.GetComponentInChildren<Animator>();
			// This is an explicit reference cast, so a movement system of another type throws
			// here.
			this._movementSystemOwner = ( MovementSystemFighter )this._actorFighterOwner._pMovementSystem;
			
			if( this._movementSystemOwner != null )
			{
				// Links the movement system back to this controller and hands it the same
				// Animator, so both sides drive one Animator instance.
				this._movementSystemOwner._pControllerFighterOwner = this;
				this._movementSystemOwner._pAnimatorOwner = this._animatorOwner;	
			}
		}
		
	}
	
	//------------------------------------------------------------------------
	//GETTERS / SETTERS:
	//------------------------------------------------------------------------
	
	//animator state:
	public int _pAnimatorStateCurrent
	{
		get{	return this._animatorStateCurrent;	}
	}//---------
	
	//angle of damage:
	public float _pAngleOfDamage
	{
		set{	this._angleOfDamage = value;	}
	}//----------
	
	//getter current speed:
	public float _pSpeedCurrent
	{
		get{	return this._speedMoveCurrent;	}
	}//---------------
	
	public float _pSpeedCurrentNormalised
	{
		get{	return this._speedMoveCurrentNormalised;	}
	}//-------------
	
	//getter direction current:
	public Vector3 _pDirectionMoveCurrent
	{
		get{	return this._dirMoveWorldCurrent;	}
	}//------------
	
	//getter direction orientation:
	public Vector3 _pDirectionOriDesired
	{	
		get{	return this._dirOriDesired;	}
	}//-------------
	
	//getter animator:
	public Animator _pAnimator
	{
		get{	return this._animatorOwner;	}
	}//--------------------
	
	//getter owner's map data:
	public CharacterMapData _pMapData
	{
		get
		{
			if( this._actorFighterOwner == null )
			{	return null;	}
			else
			{	return this._actorFighterOwner._pMapData;	}
		}
	}//-------------
	
	//should move?
	public bool _pShouldMove
	{
		get{
			if( this._input == null )
			{	return false;	}
			else
			{	return this._input._pShouldMove;	}
		}
	}//-----------
	
	//------------------------------------------------------------------------
	//FUNCTIONS:
	//------------------------------------------------------------------------
	
	public void Initialise(){
		
		if( this._actorFighterOwner == null )
		{	return;	}
		
		// The data read runs once. The flag is set only when actor data exists, so a call made
		// before the data is available retries on the next call; the resets below run on every
		// call.
		if( !this._hasInitialised )
		{
			if( this._actorFighterOwner._pDataActor != null )
			{
				this._hasInitialised = true;
				
				//movement params:
				JsonData jsn = this._actorFighterOwner._pDataActor.TryGet( JSNNODE_SPEED_RUNMAX );
				if( jsn != null )
				{	this._speedRunMax = (float)jsn;	}
				
				jsn = this._actorFighterOwner._pDataActor.TryGet( JSNNODE_ACCELERATION );
				if( jsn != null )
				{	this._acceleration = (float)jsn;	}
				
				jsn = this._actorFighterOwner._pDataActor.TryGet( "Movement_Decceleration" );
				if( jsn != null )
				{	this._deceleration = (float)jsn;	}
				
				jsn = this._actorFighterOwner._pDataActor.TryGet( JSNNODE_ANGVEL_ORI_RAD );
				if( jsn != null )
				{	this._angVelOriRadPerSec = (float)jsn;	}
				
				jsn = this._actorFighterOwner._pDataActor.TryGet( JSNNODE_ANGVEL_MOVE_RAD );
				if( jsn != null )
				{	this._angVelMoveRadPerSec = (float)jsn;	}
				
				jsn = this._actorFighterOwner._pDataActor.TryGet( JSNNODE_DIST_FACEPLAYER );
				if( jsn != null )
				{	this._distFacePlayer = (float)jsn;	}
				
				
				// Starts from the current charge type, so a missing node keeps it. A value read
				// outside 0 to NUM_CHARGE_ATTACK_TYPES - 1, such as -1 or NUM_CHARGE_ATTACK_TYPES
				// itself, is ignored and the previous type stays.
				int chargeTempInt = (int)this._typeChargeAttack;
				jsn = this._actorFighterOwner._pDataActor.TryGet( "Attack_ChargeType" );
				if( jsn != null )
				{	chargeTempInt = (int)jsn;	}
				
				if( chargeTempInt >= 0 && chargeTempInt < (int)GameDefines.EAttackTypeCharge.NUM_CHARGE_ATTACK_TYPES )
				{	this._typeChargeAttack = (GameDefines.EAttackTypeCharge)chargeTempInt;	}
				
			}//------
		}//------
		
		// Every call stops the fighter and points both move directions forward, so Initialise can
		// also serve as a reset.
		this._speedMoveCurrent = 0;
		this._speedMoveDesired = 0;
		
		// Computed after loading, so a max speed from JSON is used; a max speed of 4 gives 0.25.
		this._speedRunMaxInv = 1f / this._speedRunMax;
		
		//ensure moving forward:
		this._dirMoveWorldCurrent = Vector3.forward;
		this._dirMoveWorldDesired = Vector3.forward;
		
		this._dummyVec = Vector3.zero;
		
		
		// Tells the animator which charge attack variant to use, on every call and after the type
		// is settled.
		if( this._animatorOwner != null )
		{	this._animatorOwner.SetInteger( GameDefines.GlobalDefines.ANIM_PARAM_INT_CHARGE_TYPE, (int)this._typeChargeAttack );	}
	}//--------------------------------
	
	//------------------------------------------------------------------------

	public void Update(){
		
		// Computes the normalised speed first, then the move permissions, then the animator
		// floats, which read the normalised speed just computed.
		if( this._actorFighterOwner == null )
		{	return;	}
		
		if( !this._actorFighterOwner._pIsAlive )
		{	return;	}
		
		if( !this._actorFighterOwner._pIsFighting )
		{	return;	}
		
		//update current speed normalised:
		this._speedMoveCurrentNormalised = this._speedMoveCurrent * this._speedRunMaxInv;	
		
		//movement limitations:
		this.UpdateMoveLimitations();
		
		//anim params:
		this.UpdateAnimParams();
	}//----------
	
	//------------------------------------------------------------------------
	
	public void FixedUpdate()
	{
		
		// Movement runs before orientation, so a moving fighter turns toward the direction rotated
		// this step. Input runs last, once position and facing for the step are set.
		if( this._actorFighterOwner == null )
		{	return;	}
		
		if( !this._actorFighterOwner._pIsAlive )
		{	return;	}
		
		if( !this._actorFighterOwner._pIsFighting )
		{	return;	}
		
		//movement:
		this.FixedUpdateMovement();
		
		//orientation:
		this.FixedUpdateOrientation();
		
		//input:
		this.FixedUpdateInput();
	}
	
	//------------------------------------------------------------------------------
	
	public void OnTeleport( Vector3 pos, Vector3 dir ){
		this._dirMoveWorldCurrent = dir;
		this._dirMoveWorldDesired = dir;
		this._dirOriDesired		= dir;
	}//-------------------
	
	//------------------------------------------------------------------------
	
	//in animator state?
	public bool IsInAnimatorState( int stateHash, int layerIndex = -1 )
	{
		if( this._animatorOwner == null )
		{	return false;	}
		
		// A negative layer means the base layer. A layer the animator does not have yields false
		// instead of being queried.
		if( layerIndex < 0 )
		{	layerIndex = GameDefines.GlobalDefines.ANIM_LAYERINDEX_BASE;	}
		
		if( this._animatorOwner.layerCount <= layerIndex )
		{	return false;	}
		
		return this._animatorOwner.GetCurrentAnimatorStateInfo( layerIndex ).nameHash == stateHash;
	}//--------------------
	
	//------------------------------------------------------------------------
	
	public void ClearAllMovement()
	{
		// Speeds are zeroed even with no owner. The current direction is kept, so the next
		// movement starts from the old heading.
		this._speedMoveCurrent = 0;
		this._speedMoveDesired = 0;
		
		if( this._actorFighterOwner == null )
		{	return;	}
		
		this._animatorOwner.SetFloat( GameDefines.GlobalDefines.ANIM_PARAM_FLOAT_MOVERIGHT, 0 );
		this._animatorOwner.SetFloat( GameDefines.GlobalDefines.ANIM_PARAM_FLOAT_MOVEFRWRD, 0 );
		this._animatorOwner.SetFloat( GameDefines.GlobalDefines.ANIM_PARAM_FLOAT_SPEED, 0 );
		
		this._animatorOwner.SetFloat( GameDefines.GlobalDefines.ANIM_PARAM_FLOAT_DIRECTION, 0f );
	}//--------------------------
	
	//------------------------------------------------------------------------
	//PRIVATE
	//------------------------------------------------------------------------
	
	private void UpdateMoveLimitations()
	{
		this._currentMoveAllowsMovement = true;
		this._currentMoveAllowsOrientation = true;
		this._currentMoveAllowsInput = true;
		
		if( this._movementSystemOwner == null )
		{	return;	}
		
		if( !this._movementSystemOwner._pIsPlayingAnyMove )
		{	return;	}
		
		this._currentMoveAllowsMovement = this._movementSystemOwner._pCurrentMove._pAllowsMovement;
		this._currentMoveAllowsOrientation = this._movementSystemOwner._pCurrentMove._pAllowsOrientation;
		this._currentMoveAllowsInput = this._movementSystemOwner._pCurrentMove._pAllowsInput;
	}//------------
	
	//------------------------------------------------------------------------
	
	private void UpdateAnimParams(){
		if( this._actorFighterOwner == null )
		{	return;	}
		
		if( this._animatorOwner == null )
		{	return;	}
		
		if( this._movementSystemOwner == null )
		{	return;	}
		
		float moveRight = 0;
		float moveFwrd = 0;
		// Vector3.Angle gives 0 to 180. Flipping the value when the move direction points to the
		// fighter's left maps it onto 0 to 360, so 90 degrees to the left becomes 270.
		float dirFromFwrd = Vector3.Angle( this._actorFighterOwner._pForward, this._dirMoveWorldCurrent );
		
		if( Vector3.Dot( this._actorFighterOwner._pRight, this._dirMoveWorldCurrent ) < 0f )
		{	dirFromFwrd = 360f - dirFromFwrd;	}
			
		// Local-space move direction scaled by normalised speed. Moving straight right at half
		// speed gives x 0.5 and z 0, which become the move-right and move-forward floats.
		this._dummyVec = this._actorFighterOwner.transform.InverseTransformDirection( this._dirMoveWorldCurrent );
		this._dummyVec.Normalize();
		this._dummyVec *= this._speedMoveCurrentNormalised;
		
		moveRight = this._dummyVec.x;
		moveFwrd = this._dummyVec.z;
		
		
		this._animatorOwner.SetFloat( GameDefines.GlobalDefines.ANIM_PARAM_FLOAT_MOVERIGHT, moveRight );
		this._animatorOwner.SetFloat( GameDefines.GlobalDefines.ANIM_PARAM_FLOAT_MOVEFRWRD, moveFwrd );
		this._animatorOwner.SetFloat( GameDefines.GlobalDefines.ANIM_PARAM_FLOAT_SPEED, this._speedMoveCurrentNormalised );
		
		//damage dir:
		if( GameDefines.GlobalDefines._pSpecialMoveActive )
		{
			// During a special move, the damage direction points toward the world origin, the
			// negated position. At (0,0,5) facing +z that is -z, giving 180.
			this._dummyVec2 = this._actorFighterOwner._pPosition.normalized * -1;	//will allways push in center
			float angleDmg = Vector3.Angle( this._actorFighterOwner._pForward, this._dummyVec2 );
			
			if( Vector3.Dot( this._actorFighterOwner._pRight, this._dummyVec2 ) < 0f )
			{	angleDmg = 360f - angleDmg;	}
			
			this._animatorOwner.SetFloat( GameDefines.GlobalDefines.ANIM_PARAM_FLOAT_DAMAGE_DIR, angleDmg );
		}
		else
		{	this._animatorOwner.SetFloat( GameDefines.GlobalDefines.ANIM_PARAM_FLOAT_DAMAGE_DIR, this._angleOfDamage );	}
		
		
		this._animatorOwner.SetFloat( GameDefines.GlobalDefines.ANIM_PARAM_FLOAT_DIRECTION, dirFromFwrd );
		
		
		//look offset values:
		moveRight = 0;
		// moveRight and moveFwrd are reused here: moveRight feeds the vertical look float and
		// moveFwrd the horizontal one. Both stay 0 without a valid target or during a special
		// move.
		moveFwrd = 0;
		if( !GameDefines.GlobalDefines._pSpecialMoveActive && this._actorFighterOwner._pHasTargetValid )
		{
			// One minus the clamped dot of forward and the flat target direction. This is 0 when
			// facing the target and 1 when the target is at 90 degrees or behind; the sign turns
			// negative when the target is to the left.
			float dot = Mathf.Clamp01( Vector3.Dot( this._actorFighterOwner._pForward, this._actorFighterOwner._pBrain._pTargetInfo._dirToTargetFlat ) );
			dot = 1f - dot;
			
			moveFwrd = dot;
			if( Vector3.Dot( this._actorFighterOwner._pRight, this._actorFighterOwner._pBrain._pTargetInfo._dirToTargetFlat ) < 0f )
			{	moveFwrd *= -1;	}//invert horiz move if target is to left.
			
			TargetInfo targetInfo = this._actorFighterOwner._pBrain._pTargetInfo;
			
			moveRight = Mathf.Clamp( targetInfo._dirToTarget.y * ControllerFighter.VERTICAL_ESTIMATE_MULTIPLIER, -1f, 1f );
		}
		
		this._animatorOwner.SetFloat( GameDefines.GlobalDefines.ANIM_PARAM_FLOAT_LOOKVERT, moveRight );
		this._animatorOwner.SetFloat( GameDefines.GlobalDefines.ANIM_PARAM_FLOAT_LOOKHORIZ, moveFwrd );
	}//---------------------
	
	//------------------------------------------------------------------------
	
	private void FixedUpdateMovement()
	{
		if( this._actorFighterOwner == null )
		{	return;	}
		
		if( !this._actorFighterOwner._pIsAlive )
		{	return;	}
		
		if( this._input == null )
		{	return;	}
		
		//move input:
		this._speedMoveDesired = 0;
		// Desired speed and direction default to zero each step, so with no move input the fighter
		// decelerates toward a stop.
		this._dirMoveWorldDesired = Vector3.zero;
		
		if( this._input._pShouldMove )
		{
			float speedNorm = this._input._pSpeedMoveNormalised;
			
			//if in non-movement move, limit speed:
			if( !this._currentMoveAllowsMovement )
			{	speedNorm = Mathf.Min( speedNorm, ControllerFighter.MAX_SPEED_IF_IN_NON_MOVEMENT_MOVE_NORM );	}
			
			this._speedMoveDesired = this._speedRunMax * speedNorm;
			this._dirMoveWorldDesired = this._input._pDirMoveWorld;
		}
		
		//update speed current:
		float speedChange = this._speedMoveDesired >= this._speedMoveCurrent ? this._acceleration : this._deceleration;
		// Accelerates when speeding up or holding speed and decelerates when slowing. From 0
		// toward 4 at acceleration 8 and a 0.02 s step, the speed rises by 0.16 per step.
		speedChange *= Time.fixedDeltaTime;
		this._speedMoveCurrent = Mathf.MoveTowards( this._speedMoveCurrent, this._speedMoveDesired, speedChange );
		
		//update current dir:
		float angleMax = this._angVelMoveRadPerSec * Time.fixedDeltaTime;
		// A maxMagnitudeDelta of 0 keeps the vector's length, so only its direction turns, by at
		// most angleMax.
		this._dirMoveWorldCurrent = Vector3.RotateTowards( this._dirMoveWorldCurrent, this._dirMoveWorldDesired, angleMax, 0f );
		
		//calc desired position:
		this._dummyVec = this._actorFighterOwner._pPosition;
		this._dummyVec += this._dirMoveWorldCurrent * ( this._speedMoveCurrent * Time.fixedDeltaTime );
		
		//check for fall distance:
		if( this._pMapData != null )
		{
			// Above _yMin the fall speed builds up; at or below it, the fall speed resets to 0,
			// and that is the only reset.
			if( this._pMapData._yMin < this._actorFighterOwner._pPosition.y ){
				
				//add falling speed and max out:
				this._speedFallCurrent += ControllerFighter.ACCELERATION_FALLING * Time.fixedDeltaTime;
				this._speedFallCurrent = Mathf.Min( this._speedFallCurrent, 18f );
			}
			else
			{	this._speedFallCurrent = 0;	}//else {speed to 0}
			
			// The fall offset lowers the candidate only when a movement system exists. The
			// candidate, fall included, is applied only if the current move allows movement;
			// otherwise the fighter holds position while its speed still updates.
			if( this._speedFallCurrent != 0 && this._movementSystemOwner != null )
			{	this._dummyVec.y -= this._speedFallCurrent * Time.fixedDeltaTime;	}//----
		}
		
		//are we in movement limited move?
		if( this._currentMoveAllowsMovement )
		{	this._actorFighterOwner._pPosition = this._dummyVec;	}
	}//---------------------------
	
	//------------------------------------------------------------------------
	
	private void FixedUpdateOrientation(){
		if( this._actorFighterOwner == null )
		{	return;	}
		
		if( !this._actorFighterOwner._pIsAlive )
		{	return;	}
		
		if( this._input == null )
		{	return;	}
		
		//default to movement direction:
		if( this._pShouldMove )
		{	this._dirOriDesired = this._dirMoveWorldCurrent;	}
		
		//if we have a valid target to face, then face him/her when close:
		if( this._actorFighterOwner._pBrain != null && this._actorFighterOwner._pBrain._pHasTargetValid )
		{	
			// Facing priority: the move direction while moving, overridden by a valid target
			// within _distFacePlayer. A farther target is faced only by a non-player fighter that
			// is standing still.
			if( this._actorFighterOwner._pBrain._pTargetInfo._distToTarget <= this._distFacePlayer )
			{	this._dirOriDesired = this._actorFighterOwner._pBrain._pTargetInfo._dirToTargetFlat;	}
			else if( !this._pShouldMove && !this._actorFighterOwner._pIsPlayer )
			{	this._dirOriDesired = this._actorFighterOwner._pBrain._pTargetInfo._dirToTargetFlat;	}
		}
		
		//are we free from orientation restrictions?
		if( this._currentMoveAllowsOrientation )
		{
			// Forward turns by at most _angVelOriRadPerSec times the step, about 0.063 rad per
			// 0.02 s step at PI rad/s.
			float angleMax = this._angVelOriRadPerSec * Time.fixedDeltaTime;
		
			this._dummyVec = this._actorFighterOwner._pForward;
			this._dummyVec = Vector3.RotateTowards( this._dummyVec, this._dirOriDesired, angleMax, 0 );
			this._actorFighterOwner._pForward = this._dummyVec;
		}
	}//--------------------------
	
	//------------------------------------------------------------------------
	
	private void FixedUpdateInput(){
		
		//check we have all the essentials:
		if( this._actorFighterOwner == null )
		{	return;	}
		
		if( !this._actorFighterOwner._pIsAlive )
		{	return;	}
		
		// At most one buffered input is retrieved per fixed step. None is retrieved while the
		// current move blocks input, so this step leaves the buffer untouched.
		if( this._input == null )
		{	return;	}
		
		//do we have any buffed commands?
		if( !this._input._pHasBuffedInputs )
		{	return;	}
		
		//if not allowed input for this move, break
		if( !this._currentMoveAllowsInput )
		{	return;	}
		
		//input callbacks:
		EInput inputCallback = this._input.RetrieveNextInput();
		
		// During a tutorial, a player's input that the tutorial disallows is dropped after
		// retrieval and nothing is triggered.
		if( GameDefines.GlobalDefines._pTutorialActive && this._actorFighterOwner._pIsPlayer )
		{
			if( !ManagerTutorial._pInstance.IsInputAllowed( inputCallback ) )
			{	return;	}
		}
		
		bool inputCalled = false;	//to avoid registering inputs that dont do anything
		
		switch( inputCallback )
		{
		case EInput.JUMP:
			
			if( this._movementSystemOwner != null )
			{	this._movementSystemOwner.PlayMove( MoveJumpInto.MOVE_STATIC_HASH, true );	inputCalled = true;	}
			
			break;
		case EInput.ATTACK:
			
			// Attacks start only from the base movement state on the base layer. A ranged weapon
			// takes priority over a melee one; otherwise the unarmed attack plays.
			if( this._movementSystemOwner != null && this.IsInAnimatorState( GameDefines.GlobalDefines.ANIM_STATE_BASE_MOVEMENT, GameDefines.GlobalDefines.ANIM_LAYERINDEX_BASE ) )
			{
				uint attackMove = MoveAttackNormal.MOVE_STATIC_HASH;
				
				//if weapon check attack states:
				if( this._actorFighterOwner._pHasWeaponRanged )
				{	attackMove = MoveAttackWeaponRanged.MOVE_STATIC_HASH;	}
				else if( this._actorFighterOwner._pHasWeaponMelee )
				{	attackMove = MoveAttackWeaponMelee.MOVE_STATIC_HASH;	}
				
				this._movementSystemOwner.PlayMove( attackMove, true );
				inputCalled = true;
			}
			
			break;
		case EInput.ATTACK_CHARGE:
			
			if( this._movementSystemOwner != null && this.IsInAnimatorState( GameDefines.GlobalDefines.ANIM_STATE_BASE_MOVEMENT, GameDefines.GlobalDefines.ANIM_LAYERINDEX_BASE ) )
			{
				this._movementSystemOwner.PlayMove( MoveAttackCharge.MOVE_STATIC_HASH, true );
				inputCalled = true;
			}
			
			break;
		// With the super active for this fighter's allegiance, the press starts a special move
		// unless one is already running, and tracking is logged only for the player side. Without
		// the super, it registers a player swap request and notifies the AI events.
		case EInput.SWAP:
			
			if( this._actorFighterOwner != null && ManagerFight._pInstance != null )
			{
				//if supermove active:
				if( ManagerFight._pInstance.IsSuperActive( this._actorFighterOwner._pAllegiance ) )
				{
					if( !GameDefines.GlobalDefines._pSpecialMoveActive )
					{
						if( Facades<TrackingFacade>.Instance != null && this._actorFighterOwner._pAllegiance == EAllegiance.PLAYER )
						{	Facades<TrackingFacade>.Instance.LogEvent( "ButtonTeamAttack" );
							Facades<TrackingFacade>.Instance.LogMetric( "Special Move","Moves", false );	}
						
						ManagerSpecialMove._pInstance.StartSpecialMove( this._actorFighterOwner._pAllegiance );
						inputCalled = true;
						
						// Removes further buffered swaps so a burst of presses starts the special
						// move only once.
						this._input.ClearBuffedInputsOfType( EInput.SWAP );
					}
				}
				else
				{
					ManagerFight._pInstance.RegisterSwapRequest( EAllegiance.PLAYER );
					ManagerAiEvents._pInstance.OnPlayerSwap ();
					inputCalled = true;	
				}//---------
				
			}//-----------
			
			break;
		case EInput.SPECIAL_DEBUG_HEROS:
			
			if( this._actorFighterOwner != null && ManagerFight._pInstance != null )
			{	ManagerSpecialMove._pInstance.StartSpecialMove( this._actorFighterOwner._pAllegiance );	inputCalled = true;	}
			
			
			break;
		// Starts the special move for the opposite side: the enemy for a player fighter, the
		// player otherwise.
		case EInput.SPECIAL_DEBUG_VILLANS:
			
			if( this._actorFighterOwner != null && ManagerFight._pInstance != null )
			{	ManagerSpecialMove._pInstance.StartSpecialMove( ( this._actorFighterOwner._pAllegiance == EAllegiance.PLAYER ) ? EAllegiance.ENEMY : EAllegiance.PLAYER );	inputCalled = true;	}
			
			break;
		}//------
		
		//did we call an input function? 
		if( GameDefines.GlobalDefines._pTutorialActive && inputCalled && this._actorFighterOwner._pIsPlayer )
		{	ManagerTutorial._pInstance.RegisterInput( inputCallback );	}
	}//------------------/
	
}
