/*
 * Fighter squad with a lazily created default instance on its own GameObject. It accepts only
 * ActorFighter members and accepts any target.
 */
using UnityEngine;


public class SquadFighter : SquadBase
{
	private static SquadFighter _defaultSquad = null;
	public static SquadFighter _pDefaultSquad
	{
		get{
			if(_defaultSquad == null)
			{
				GameObject newObj = new GameObject("SquadFighter_DEFAULT");
				_defaultSquad = newObj.AddComponent<SquadFighter>();
				// The default squad is set to -1 maximum targeters per target.
				_defaultSquad._pMaxTargetersPerTarget = -1;
			}
			
			return _defaultSquad;
		}
	}

	public override bool CanMemberBeAddedToThisSquad (ref ActorBase actor)
	{
		if(actor == null)
			return false;
		// Accepts ActorFighter and any subclass; a null actor is refused.
		return (actor.GetType() == typeof(ActorFighter) || actor.GetType().IsSubclassOf(typeof(ActorFighter)));
	}

	public override bool CanTargetBeAddedToThisSquad (ref ActorBase actor)
	{
		return true;
	}
	
	protected override bool IsValidTarget(int targetIdActor)
	{
		return true;
	}
}
