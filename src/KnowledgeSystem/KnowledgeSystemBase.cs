using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace KnowledgeSystem
{
	// What a brain knows of the actors around it: the opposing actors that think (have a brain) and can be targeted,
	// each remembered for _memoryTime after it was last sensed and scored (ScoreKnowledge) so the brain can pick its
	// target, the best scored.
	public class KnowledgeSystemBase
	{
		protected JsonData _dummyData;
		protected float _memoryTime;
		protected ActorBase _ownerActor;
		protected BrainActorBase _ownerBrain;
		protected List<Knowledge> _knowledge = new List<Knowledge>();

		public KnowledgeSystemBase() { }

		public virtual void Initialise(ActorBase actorOwner, BrainActorBase brainOwner, JsonData data) {
			_ownerActor = actorOwner;
			_ownerBrain = brainOwner;
			_knowledge.Clear();
		}

		// senses, forgets what is older than the memory time and scores the rest; false when nothing is known
		public bool FindTarget(ref Knowledge target) {
			Sense();
			bool found = false;
			for(int i = _knowledge.Count - 1; i >= 0; --i) {
				Knowledge knowledge = _knowledge[i];
				if(Time.time - knowledge._timeSensed > _memoryTime) {
					_knowledge.RemoveAt(i);
					continue;
				}
				ScoreKnowledge(ref knowledge);
				_knowledge[i] = knowledge;
				if(!found || knowledge._score > target._score) {
					target = knowledge;
					found = true;
				}
			}
			return found;
		}

		// the nearer, the better
		protected virtual void ScoreKnowledge(ref Knowledge knowledge) {
			knowledge._score = -(knowledge._pos - _ownerActor._pTargetPos).sqrMagnitude;
		}

		private void Sense() {
			EAllegiance ours = _ownerBrain._pAllegiance;
			if(ours == EAllegiance.NEUTRAL) { return; }

			List<ActorBase> actors = ActorBase._pListActors;
			for(int i = 0; i < actors.Count; ++i) {
				ActorBase actor = actors[i];
				if(actor == _ownerActor || actor._pBrain == null || !actor._pIsTargetable || !actor._pIsAlive || !actor._pIsInUse) { continue; }
				if(actor._pAllegiance == EAllegiance.NEUTRAL || actor._pAllegiance == ours) { continue; }

				int index = _knowledge.FindIndex(known => known._idActor == actor._pIdActor);
				Knowledge knowledge = (index >= 0) ? _knowledge[index] : new Knowledge { _idActor = actor._pIdActor };
				knowledge._pos = actor._pTargetPos;
				knowledge._timeSensed = Time.time;
				if(index >= 0) { _knowledge[index] = knowledge; }
				else { _knowledge.Add(knowledge); }
			}
		}
	}
}
