using UnityEngine;

// A group of actors sharing targets. The classes say which actors may join and which may be targeted.
public class SquadBase : MonoBehaviour
{
	public int _pMaxTargetersPerTarget { get; set; }	// -1: no limit

	protected virtual bool IsValidTarget(int targetIdActor) {
		ActorBase target = null;
		return ActorBase.FindActor(targetIdActor, ref target) && target._pIsAlive && target._pIsTargetable;
	}
	public virtual bool CanMemberBeAddedToThisSquad(ref ActorBase actor) {
		return actor != null;
	}
	public virtual bool CanTargetBeAddedToThisSquad(ref ActorBase actor) {
		return actor != null && IsValidTarget(actor._pIdActor);
	}
}
