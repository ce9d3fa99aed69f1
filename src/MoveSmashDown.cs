//Attack from the jump loop: a smash straight down onto the floor
using GameDefines;


public class MoveSmashDown : MoveFlyingKick
{
	public new const int			MOVE_PRIORITY = 5;
	public new const uint			MOVE_STATIC_HASH = 449265624;	//Crc.CreateHash("MoveSmashDown");
	
	private const float				SPEED_SMASH = 20.0f;
	private const float				TIME_SMASH_MIN = 0.25f;		//The smash's blow (its animation's area damage, 0.2 s in) lands before it ends
	
	public MoveSmashDown(MovementSystemFighter movementSystem) : base(movementSystem) {}
	
	public override int 	_pPriority			{ get { return MOVE_PRIORITY; } }
	public override uint 	_pHashId			{ get { return MOVE_STATIC_HASH; } }
	
	protected override float	_pSpeedHoriz		{ get { return 0.0f; } }
	protected override float	_pSpeedDive			{ get { return SPEED_SMASH; } }
	
	protected override bool IsAttackOfThisMove(int attackType)
	{
		return attackType == (int)EAttackTypeAir.SMASH_DOWN;
	}
	
	protected override void UpdatePlaying()
	{
		base.UpdatePlaying();
		
		_complete = _complete && (_timeSinceStart >= TIME_SMASH_MIN);
	}
	
	//A charge held on into the landing is spent by the smash
	protected override void OnFinishAndAbort()
	{
		if (_pHasInputValid)		_pInput.ClearBuffedInputsOfType(EInput.ATTACK_CHARGE);
		
		base.OnFinishAndAbort();
	}
}
