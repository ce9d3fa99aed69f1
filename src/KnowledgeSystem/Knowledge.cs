using UnityEngine;

namespace KnowledgeSystem
{
	// What a brain knows of one actor (KnowledgeSystemBase).
	public struct Knowledge
	{
		public int _idActor;
		public Vector3 _pos;		// the actor's target point when last sensed
		public float _timeSensed;	// Time.time when last sensed
		public float _score;		// worth as a target (ScoreKnowledge); the highest is the target
	}
}
