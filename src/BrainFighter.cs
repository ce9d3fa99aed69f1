/*
 * Supplies the AI brain for fighter actors. It binds to an ActorFighter, reports normalised
 * horizontal speed, builds a fighter knowledge system, and maps behaviour names to enum values and
 * then to new behaviour objects. The name lookup and CreateBehaviour must agree case for case, and
 * anything unmatched in either falls through to the base brain. When the owner is not a fighter,
 * the cached fighter stays null and the members fall back to base or zero results.
 */
using UnityEngine;

public class BrainFighter : BrainActorBaseProject
{
    /// <summary>
    /// Typed copy of the owner, set only when the owner is an ActorFighter or a subclass of it. It
    /// is null otherwise, and the speed and knowledge members test for that before using it.
    /// </summary>
    protected ActorFighter _ownerActorFighter;

    public BrainFighter(ActorBase actorOwner)
        : base(actorOwner)
    {
        if (actorOwner == null)
        {
            return;
        }

        // Accepts ActorFighter itself or any derived type. Any other actor logs an error and
        // leaves both the fighter reference and the brain data unset.
        if ((actorOwner.GetType() != typeof(ActorFighter)) && !actorOwner.GetType().IsSubclassOf(typeof(ActorFighter)))
        {
            Debug.LogError("BrainFighter::Const - trying to create a fighter brain with a non-fighterclass actor!! Class:" + actorOwner.GetType().Name);
            return;
        }

        _ownerActorFighter = (ActorFighter)actorOwner;
        _brainData = _ownerActorFighter._pDataActor;
    }

    public ActorBaseProject _pOwnerActorFighter
    {
        get { return _ownerActorFighter; }
    }

    override public float _pSpeedNormalised
    {
        get 
        {
            if (_ownerActorFighter == null)
            {
                return 0;
            }

            if (!_ownerActorFighter._pIsInUse)
            {
                return 0;
            }

            if (_ownerActorFighter._pController == null)
            {
                return base._pSpeedNormalised;
            }

            Vector3 horzVel = _ownerActorFighter._pVelocity;
            horzVel.y = 0;

            // Example: velocity (3, 5, 4) drops y to give a magnitude of 5. With a current
            // controller speed of 10 the result is 0.5, and a magnitude of 12 would clamp to 1.
            float mag =  horzVel.magnitude;
            if (mag == 0)
            {
                return 0;
            }

            // Guards the division below, so a zero current speed reports as stopped rather than
            // dividing by zero.
            if (_ownerActorFighter._pController._pSpeedCurrent == 0)
            {
                return 0;
            }

            return Mathf.Clamp01(mag / _ownerActorFighter._pController._pSpeedCurrent);
        }
    }

    override protected void CreateAndInitialiseKnowledge()
    {
        if (_pOwnerActorFighter == null)
        {
            base.CreateAndInitialiseKnowledge();
            return;
        }

        // Creates the fighter knowledge system only once; later calls keep the existing instance.
        if (_knowledgeSystem == null)
        {
            _knowledgeSystem = new KnowledgeSystem.KnowledgeSystemFighter();
            _knowledgeSystem.Initialise(_ownerActor, this, _brainData);
        }
    }

    override public int GetBehaviourEnumFromNameString(string name)
    {
        // Case labels cast values from three different enums to int. Two members with the same
        // numeric value would therefore be duplicate case labels and fail to compile.
        switch (name)
        {
            case "MOVE_FOLLOW_PLAYER": return (int)EBehaviourFsmMove.FOLLOW_PLAYER;
            case "ROOT_ENEMY": return (int)EBehaviourFsmMove.ROOT_ENEMY;
            case "MOVE_TO_PICKUP": return (int)EBehaviourFsmMove.MOVE_TO_PICKUP;
            case "MOVE_FIGHT_FINETUNE": return (int)EBehaviourFsmMove.MOVE_FIGHT_FINETUNE;
            case "ATTACK_BASE": return (int)EBehaviourFsmAttack.ATTACK_BASE;
            case "MISC_FIGHTER_SWAP": return (int)EBehaviourFsmMisc.FIGHTER_SWAP;
            case "MOVE_TO_WEAPON": return (int)EBehaviourFsmMove.MOVE_TO_WEAPON;
            case "MOVE_AVOID_PLAYER": return (int)EBehaviourFsmMove.MOVE_AVOID_PLAYER;
            case "ATTACK_RANGED": return (int)EBehaviourFsmAttack.ATTACK_RANGED;
            case "MOVE_STAND_STILL": return (int)EBehaviourFsmMove.MOVE_STAND_STILL;
            case "MOVE_TO_ORIGIN": return (int)EBehaviourFsmMove.MOVE_TO_ORIGIN;
            default: return base.GetBehaviourEnumFromNameString(name);
        }
    }

    override public void CreateBehaviour(int behaviour, ref BehaveBase newBehaviour)
    {
        // Each case must match a name accepted by GetBehaviourEnumFromNameString. The new object
        // is handed back through the ref argument, and unknown values leave filling it to the base
        // brain.
        switch (behaviour)
        {
            case (int)EBehaviourFsmMove.FOLLOW_PLAYER: newBehaviour = new BehaveMoveFollowPlayer(); break;
            case (int)EBehaviourFsmMove.ROOT_ENEMY: newBehaviour = new BehaveRootEnemy(); break;
            case (int)EBehaviourFsmMove.MOVE_TO_PICKUP: newBehaviour = new BehaveMoveToPickUp(); break;
            case (int)EBehaviourFsmMove.MOVE_FIGHT_FINETUNE: newBehaviour = new BehaveMoveFightFineTune(); break;
            case (int)EBehaviourFsmAttack.ATTACK_BASE: newBehaviour = new BehaveAttackFighterBasic(); break;
            case (int)EBehaviourFsmMisc.FIGHTER_SWAP: newBehaviour = new BehaveMiscFighterSwap(); break;
            case (int)EBehaviourFsmMove.MOVE_TO_WEAPON: newBehaviour = new BehaveMoveToWeapon(); break;
            case (int)EBehaviourFsmMove.MOVE_AVOID_PLAYER: newBehaviour = new BehaveMoveAvoidPlayer(); break;
            case (int)EBehaviourFsmAttack.ATTACK_RANGED: newBehaviour = new BehaveAttackFighterRanged(); break;
            case (int)EBehaviourFsmMove.MOVE_STAND_STILL: newBehaviour = new BehaveMoveStandStill(); break;
            case (int)EBehaviourFsmMove.MOVE_TO_ORIGIN: newBehaviour = new BehaveMoveToOrigin(); break;
            default: base.CreateBehaviour(behaviour, ref newBehaviour); break;
        }
    }

    override public void LookUpDataProject()
    {
        if (_pDataBrain == null)
        {
            return;
        }

        LitJson.JsonData data;

        // Arrival range is optional: when the key is absent, the current value is left unchanged.
        if ((data = _pDataBrain.TryGet("Movement_ArrivalRange")) != null)
        {
            _pArrivalRange = (float)data;
        }
    }
}
