/*
 * Turns raw per-frame input values into a camera-relative move direction and speed, plus a timed
 * queue of discrete actions, for one fighter. Keyboard polling, `SetInput`,
 * `RequestDirectionWorldSpace` and the static `SetInputPlayer` all add into an accumulator array.
 * `Update` then aligns a hidden reference transform to the flattened camera forward and converts
 * the movement entries into a world direction and a clamped speed. It also queues one entry per
 * active action, ages the queue, drops expired entries and zeroes the accumulators. Consumers read
 * the movement properties and pull actions in arrival order with `RetrieveNextInput`, and queue
 * entries are recycled through a pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputHandlerFighter
{
  public const float INPUT_ANALOGUE_MAX = 1f;
  /// <summary>
  /// `_pShouldRun` needs speed strictly above this, so an input of exactly 0.5 walks.
  /// </summary>
  private const float INPUT_ANALOGUE_WALK = 0.5f;
  private const float INPUT_ANALOGUE_RUN = 1f;

  /// <summary>
  /// Seconds a queued action survives before `UpdateBuffedInputs` drops it unread.
  /// </summary>
  private const float INPUT_BUFF_TIME = 2f;
  /// <summary>
  /// Default charge threshold; `Initialise` may replace it once with the actor data's
  /// "Attack_ChargeTime".
  /// </summary>
  private float _inputChargeTime = INPUT_TIME_TO_REGISTER_CHARGE;
  private const float INPUT_TIME_TO_REGISTER_CHARGE = 0.5f;

  private const string REFERENCE_OBJ_NAME = "InputHandlerPlayThing_";
  private bool _hasInitialised = false;

  /// <summary>
  /// Queue entry that is recycled through `_inputPool`, so a reference to one must not be kept
  /// after it leaves the queue.
  /// </summary>
  public class BuffedInput
  {
    public float _timeTillIgnored;
    public EInput _input;
  }

  public bool _pShouldMove{ get{ return _speedMovePara > 0f; } }
  public bool _pShouldRun{ get{ return _speedMovePara > INPUT_ANALOGUE_WALK; } }
  public bool _pHasBuffedInputs{ get{ return _inputBuffed != null && _inputBuffed.Count > 0;}}
  public float _pSpeedMoveNormalised{ get{ return _speedMovePara; } }
  public Vector3 _pDirMoveWorld{get{ return _dirMoveWorld; } }
  /// <summary>
  /// `NUM_INPUTS` serves as the "nothing queued" result, matching `RetrieveNextInput`.
  /// </summary>
  public EInput _pNextInputToHandle
  {
    get
    {
      if( _pHasBuffedInputs == false ) return EInput.NUM_INPUTS;
      return _inputBuffed[0]._input;
    }
  }

  private float[] _inputCurrent = new float[(int)EInput.NUM_INPUTS];
  /// <summary>
  /// Every handler whose owner is a player reads and writes the one static array, so their inputs
  /// are shared and one clear empties it for all of them.
  /// </summary>
  public float[] _pInputCurrent
  {
    get
    {
      if( _actorFighterOwner != null && _actorFighterOwner._pIsPlayer )
      {
        return _inputCurrentPlayer;
      }
      return _inputCurrent;
    }
  }
  public static float[] _inputCurrentPlayer = new float[(int)EInput.NUM_INPUTS];
  /// <summary>
  /// Seconds the attack key has been held, used to tell a tap from a charge.
  /// </summary>
  private float _timerAttackCharge;
  /// <summary>
  /// Halved while the owner is jumping, e.g. a 0.5 s threshold becomes 0.25 s in the air.
  /// </summary>
  private float _pInputChargeTime
  {
    get
    {
      if( _actorFighterOwner != null && _actorFighterOwner._pMovementSystem != null && _actorFighterOwner._pMovementSystem._pIsJumping )
      {
        return _inputChargeTime * 0.5f;
      }
      return _inputChargeTime;
    }
  }

  /// <summary>
  /// Move strength in the range 0 to 1, taken from the length of the combined movement vector
  /// before normalising.
  /// </summary>
  float _speedMovePara;
  Vector3 _referenceForward = Vector3.zero;
  Vector3 _dirMoveWorld = Vector3.zero;
  Vector3 _dummyVec = Vector3.zero;

  /// <summary>
  /// Hidden transform whose forward tracks the flattened camera forward, used to convert between
  /// camera-relative and world directions.
  /// </summary>
  Transform _referenceTransform;
  BuffedInput _inputDummy;
  List<BuffedInput> _inputBuffed = new List<BuffedInput>();
  ActorFighter _actorFighterOwner;
  LinkedList<BuffedInput> _inputPool;

  /// <summary>
  /// Values add rather than overwrite, so several calls in one frame sum; out-of-range inputs and
  /// calls after the fight has finished are ignored.
  /// </summary>
  public static void SetInputPlayer( EInput input, float value = 1f )
  {
    if( (int)input >= (int)EInput.NUM_INPUTS ) return;
    if( ManagerFight._pInstance._pHasFinished ) return;
    _inputCurrentPlayer[ (int)input ] += value;
  }

  public static void WipeAllInputs()
  {
    // Stops each registered fighter's brain movement and empties its accumulators and action
    // queue; entries or handlers that are null are skipped.
    for( int i = 0; i < ActorFighter._pListActorsFighter.Count; i++ )
    {
      if( ActorFighter._pListActorsFighter[i] == null ) continue;

      if( ActorFighter._pListActorsFighter[i]._pInput == null ) continue;

      if( ActorFighter._pListActorsFighter[i]._pBrain != null )
        ActorFighter._pListActorsFighter[i]._pBrain.StopAllMovement(false);

      ActorFighter._pListActorsFighter[i]._pInput.WipeAllInput();
    }
  }

  public InputHandlerFighter( ActorFighter owner )
  {
    _actorFighterOwner = owner;
    string referenceObjName = REFERENCE_OBJ_NAME;
    if( _actorFighterOwner != null )
      referenceObjName += _actorFighterOwner.gameObject.name;

    // Each handler owns its own hidden GameObject that survives scene loads, named with the
    // owner's name so instances can be told apart.
    GameObject referenceObj = new GameObject( referenceObjName );
    referenceObj.hideFlags = HideFlags.HideInHierarchy;
    _referenceTransform = referenceObj.transform;
    GameObject.DontDestroyOnLoad( _referenceTransform.gameObject );

    _referenceTransform.position = Vector3.zero;
    _referenceTransform.up = Vector3.up;
    _referenceTransform.forward = Vector3.forward;

    // Starts with zeroed accumulators; for player owners this zeroes the shared static array too.
    ClearAllInput();
  }

  ~InputHandlerFighter()
  {
    if( _referenceTransform != null )
      GameObject.Destroy( _referenceTransform.gameObject );
  }

  public void Initialise()
  {
    this.WipeAllInput();

    if( _actorFighterOwner == null ) return;

    // Charge time is read at most once per handler; later calls only wipe input.
    if(!_hasInitialised && _actorFighterOwner._pDataActor != null )
    {
      _hasInitialised = true;

      LitJson.JsonData getInputChargeTimeJson = _actorFighterOwner._pDataActor.TryGet("Attack_ChargeTime");
      if( getInputChargeTimeJson != null )
      {
        _inputChargeTime = (float)getInputChargeTimeJson;
      }
    }
  }

  public void Update()
  {
    // Returning here also skips `ClearAllInput`, so values added during a special move keep
    // summing and are all processed on the first frame after it ends.
    if( GameDefines.GlobalDefines._pSpecialMoveActive )
    {
      return;
    }

    if( _actorFighterOwner == null ) return;
    if( !_actorFighterOwner._pIsAlive ) return;

    // Publishes the effective (possibly halved) charge threshold for the player.
    if( _actorFighterOwner._pIsPlayer )
      GameDefines.GlobalDefines._pPlayerInputChargeTime = _pInputChargeTime;

    // Order matters: the reference must face the camera before movement is translated, actions are
    // queued before ageing, and clearing comes last so the next frame starts from zero.
    FindReferenceForward();

    TranslateMovementDirection();
    BuffNonMovementInputs();
    UpdateBuffedInputs();
    ClearAllInput();
  }

  public void LateUpdate()
  {
    if( _actorFighterOwner == null ) return;
    if( !_actorFighterOwner._pIsAlive ) return;

    // Only player-owned handlers poll devices; the mobile branch adds nothing.
    if( _actorFighterOwner != null && _actorFighterOwner._pIsPlayer)
    {
      if( GameDefines.GlobalDefines.IS_MOBILE )
      {
        FindMobileControls();
      }
      else
      {
        FindKeyboardControls();
      }
    }
  }

  public void SetInput( EInput input, float value = 1f )
  {
    if( (int)input >= (int)EInput.NUM_INPUTS ) return;
    if( ManagerFight._pInstance._pHasFinished ) return;
    // Adds to the slot, so repeated calls in one frame accumulate.
    _pInputCurrent[ (int)input ] += value;
  }

  public void RequestDirectionWorldSpace( Vector3 dirWorldSpace, float speedNorm = 1f )
  {
    if( _actorFighterOwner == null ) return;
    if( !_actorFighterOwner._pIsAlive ) return;

    if( ManagerFight._pInstance._pHasFinished ) return;
    // Flattens to the ground plane; a purely vertical direction normalises to zero and adds no
    // movement.
    if( dirWorldSpace.y != 0f )
    {
      dirWorldSpace.y = 0f;
      dirWorldSpace.Normalize();
    }
    // Uses the reference orientation from the last `Update`. Example: camera facing world +Z,
    // direction (0.707,0,0.707) and speed 1 add 0.707 to `MOVE_RIGHT` and 0.707 to `MOVE_FORWARD`.
    _dummyVec = _referenceTransform.InverseTransformDirection( dirWorldSpace );

    // `Mathf.Sign(0)` is 1, so zero components go to right or forward with nothing added.
    EInput horizInput = ( Mathf.Sign( _dummyVec.x ) < 0 ) ? EInput.MOVE_LEFT : EInput.MOVE_RIGHT;
    EInput vertInput = ( Mathf.Sign( _dummyVec.z ) < 0 ) ? EInput.MOVE_BACKWARD : EInput.MOVE_FORWARD;

    _pInputCurrent[(int)horizInput] += Mathf.Abs( _dummyVec.x ) * speedNorm;
    _pInputCurrent[(int)vertInput] += Mathf.Abs( _dummyVec.z ) * speedNorm;
  }

  /// <summary>
  /// Removes the oldest entry, returns it to the pool and hands back only its type.
  /// </summary>
  public EInput RetrieveNextInput()
  {
    if( _inputBuffed == null ) return EInput.NUM_INPUTS;
    if( _inputBuffed.Count <= 0 ) return EInput.NUM_INPUTS;

    _inputDummy = _inputBuffed[0];
    _inputBuffed.RemoveAt( 0 );
    if( _inputPool != null )_inputPool.AddLast( _inputDummy );
    return _inputDummy._input;
  }

  public bool HasBuffedInputsOfType( EInput type )
  {
    if( _inputBuffed == null ) return false;
    if( _inputBuffed.Count <= 0 ) return false;

    for( int i = 0; i < _inputBuffed.Count; i++ )
    {
      if( _inputBuffed[i] == null ) continue;
      if( _inputBuffed[i]._input == type ) return true;
    }
    return false;
  }

  /// <summary>
  /// Zeroes the movement accumulators and speed, but `_dirMoveWorld` keeps its last value.
  /// </summary>
  public void ClearMovementInput()
  {
    _pInputCurrent[(int)EInput.MOVE_FORWARD] = 0f;
    _pInputCurrent[(int)EInput.MOVE_BACKWARD] = 0f;
    _pInputCurrent[(int)EInput.MOVE_LEFT] = 0f;
    _pInputCurrent[(int)EInput.MOVE_RIGHT] = 0f;

    _speedMovePara = 0f;
  }

  public void ClearBuffedInputsOfType( EInput inputType )
  {
    // Walks backwards so `RemoveAt` does not skip the entry after a removed one; null entries are
    // removed too. Removed entries are not returned to the pool.
    for( int i = _inputBuffed.Count-1; i >= 0; i-- )
    {
      if( _inputBuffed[i] == null )
        _inputBuffed.RemoveAt( i );
      else if( _inputBuffed[i]._input == inputType )
        _inputBuffed.RemoveAt( i );
    }

    switch( inputType )
    {
      // Dropping queued charge attacks also restarts the hold timer.
      case EInput.ATTACK_CHARGE:
      {
        _timerAttackCharge = 0f;
      }break;
    }
  }

  //*
  //* PRIVATE FUNCS
  //*
  void WipeAllInput()
  {
    // Clears every queued type one by one, which also resets the charge timer.
    ClearAllInput();
    for( int i = 0; i < (int)EInput.NUM_INPUTS; i++ )
    {
      this.ClearBuffedInputsOfType( (EInput)i );
    }
  }

  void FindReferenceForward()
  {
    // Priority is the active camera, then the debug camera, then world forward; camera forwards
    // are flattened so tilt never affects movement.
    if( GameDefines.GlobalDefines._pActiveCamera == null ) 
    {
      if( GameDefines.GlobalDefines._pActiveCameraDebug == null )
      {
        _referenceForward = Vector3.forward;
      }
      else
      {
        _referenceForward = GameDefines.GlobalDefines._pActiveCameraDebug.transform.forward;
        _referenceForward.y = 0f;
        _referenceForward.Normalize();
      }
    }
    else 
    {
      _referenceForward = GameDefines.GlobalDefines._pActiveCamera._pCameraForward;
      _referenceForward.y = 0f;
      _referenceForward.Normalize();
    }

    if( _referenceTransform != null )
    {
      _referenceTransform.up = Vector3.up;
      _referenceTransform.forward = _referenceForward;
    }
  }

  void TranslateMovementDirection()
  {
    if( _referenceTransform == null ) return;

    // Opposite directions cancel, e.g. left and right held together give 0.
    float movRight = _pInputCurrent[(int)EInput.MOVE_RIGHT] - _pInputCurrent[(int)EInput.MOVE_LEFT];
    float movForward = _pInputCurrent[(int)EInput.MOVE_FORWARD] - _pInputCurrent[(int)EInput.MOVE_BACKWARD];

    _dummyVec.Set( movRight, 0f, movForward );

    if( GameDefines.GlobalDefines._pTutorialActive && _actorFighterOwner != null && _actorFighterOwner._pIsPlayer )
    {
      if( movRight < 0f ) ManagerTutorial._pInstance.RegisterInput(EInput.MOVE_LEFT);
      if( movRight > 0f ) ManagerTutorial._pInstance.RegisterInput(EInput.MOVE_RIGHT);
      if( movForward < 0f ) ManagerTutorial._pInstance.RegisterInput(EInput.MOVE_BACKWARD);
      if( movForward > 0f ) ManagerTutorial._pInstance.RegisterInput(EInput.MOVE_FORWARD);
    }

    _dirMoveWorld = _referenceTransform.TransformDirection( _dummyVec );
    // Length is taken before normalising. W+D gives (1,0,1), length 1.414, so speed is 1; half
    // forward alone gives 0.5, which does not count as running.
    _speedMovePara = Mathf.Clamp01( _dirMoveWorld.magnitude );

    _dirMoveWorld.Normalize();
  }

  /// <summary>
  /// Each action with a positive accumulator adds exactly one entry per frame, whatever its size,
  /// so a charge held past the threshold adds `ATTACK_CHARGE` every frame.
  /// </summary>
  void BuffNonMovementInputs()
  {
    if( _pInputCurrent[(int)EInput.ATTACK] > 0f )
    {
      GetNewBuffedInput( out _inputDummy );
      _inputDummy._input = EInput.ATTACK;
      _inputDummy._timeTillIgnored = INPUT_BUFF_TIME;
      _inputBuffed.Add( _inputDummy );
    }

    if( _pInputCurrent[(int)EInput.JUMP] > 0f )
    {
      GetNewBuffedInput( out _inputDummy );
      _inputDummy._input = EInput.JUMP;
      _inputDummy._timeTillIgnored = INPUT_BUFF_TIME;
      _inputBuffed.Add( _inputDummy );

      // This also drops an attack queued earlier in this same call.
      ClearBuffedInputsOfType( EInput.ATTACK );//as we're jumping, we no longer want any buffed attacks...
    }

    if( _pInputCurrent[(int)EInput.SWAP] > 0f )
    {
      GetNewBuffedInput( out _inputDummy );
      _inputDummy._input = EInput.SWAP;
      _inputDummy._timeTillIgnored = INPUT_BUFF_TIME;
      _inputBuffed.Add( _inputDummy );
    }

    if( _pInputCurrent[(int)EInput.ATTACK_CHARGE] > 0f )
    {
      GetNewBuffedInput( out _inputDummy );
      _inputDummy._input = EInput.ATTACK_CHARGE;
      _inputDummy._timeTillIgnored = INPUT_BUFF_TIME;
      _inputBuffed.Add( _inputDummy );
    }

    if( _pInputCurrent[(int)EInput.SPECIAL_DEBUG_HEROS] > 0f )
    {
      GetNewBuffedInput( out _inputDummy );
      _inputDummy._input = EInput.SPECIAL_DEBUG_HEROS;
      _inputDummy._timeTillIgnored = INPUT_BUFF_TIME;
      _inputBuffed.Add( _inputDummy );
    }

    if( _pInputCurrent[(int)EInput.SPECIAL_DEBUG_VILLANS] > 0f )
    {
      GetNewBuffedInput( out _inputDummy );
      _inputDummy._input = EInput.SPECIAL_DEBUG_VILLANS;
      _inputDummy._timeTillIgnored = INPUT_BUFF_TIME;
      _inputBuffed.Add( _inputDummy );
    }
  }

  void UpdateBuffedInputs()
  {
    if( _inputBuffed == null ) return;
    if( _inputBuffed.Count <= 0 ) return;


    int i;
    // Every entry is aged, but entries are only dropped from the head. Entries share one lifetime
    // and arrive in order, so the head is the oldest; a null head stops the removal.
    for( i = 0; i < _inputBuffed.Count; i++ )
    {
      _inputBuffed[i]._timeTillIgnored -= Time.deltaTime;
    }

    while( _inputBuffed.Count > 0 && _inputBuffed[0] != null && _inputBuffed[0]._timeTillIgnored <= 0f )
    {
      RetrieveNextInput();
    }
  }

  void ClearAllInput()
  {
    for( int i = 0; i < _pInputCurrent.Length; i++ )
      _pInputCurrent[i] = 0f;
  }

  void GetNewBuffedInput( out BuffedInput newInput )
  {
    // The pool is created on first use; reused entries keep stale fields, so callers set both
    // fields.
    if( _inputPool == null ) _inputPool = new LinkedList<BuffedInput>();

    if( _inputPool.Count == 0 )
    {
      newInput = new BuffedInput();
      return;
    }
    newInput = _inputPool.First.Value;
    _inputPool.RemoveFirst();
  }

  void FindKeyboardControls()
  {
    if( ManagerFight._pInstance._pHasFinished ) return;

    // Held movement keys add 1 each frame, while jump fires only on the press frame.
    if( Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow) )
      _pInputCurrent[(int)EInput.MOVE_FORWARD]++;
    if( Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow) )
      _pInputCurrent[(int)EInput.MOVE_BACKWARD]++;
    if( Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) )
      _pInputCurrent[(int)EInput.MOVE_LEFT]++;
    if( Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow) )
      _pInputCurrent[(int)EInput.MOVE_RIGHT]++;

    if( Input.GetKeyDown(KeyCode.Keypad2) || Input.GetKeyDown(KeyCode.Alpha2) )
      _pInputCurrent[(int)EInput.JUMP]++;

    // This runs before the timer reset below, so a release is judged on the full hold time. With a
    // 0.5 s threshold, releasing at 0.3 s gives `ATTACK`; holding to 0.6 s gives `ATTACK_CHARGE`
    // frames and no `ATTACK` on release.
    if( Input.GetKeyUp(KeyCode.Keypad3) || Input.GetKeyUp(KeyCode.Alpha3) )
    {
      if( _timerAttackCharge < _pInputChargeTime )
        _pInputCurrent[(int)EInput.ATTACK]++;
    }

    if( Input.GetKey(KeyCode.Keypad3) || Input.GetKey(KeyCode.Alpha3) )
    {
      _timerAttackCharge += Time.deltaTime;
      if( _timerAttackCharge >= _pInputChargeTime )
      {
        _pInputCurrent[(int)EInput.ATTACK_CHARGE]++;
      }
    }
    else
    {
      // Runs on the release frame too, readying the timer for the next press.
      _timerAttackCharge = 0f;
    }

    if( Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1) )
    {
      // Swapping is suppressed while a special move is active.
      if( !GameDefines.GlobalDefines._pSpecialMoveActive )
        _pInputCurrent[(int)EInput.SWAP]++;
    }
  }

  void FindMobileControls()
  {
  }
}
