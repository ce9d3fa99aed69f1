using System;
using UnityEngine;
using Xunit;

// Actors and brains, through project actors (ActorBaseProject, ActorFighter) and project brains (BrainActorBaseProject,
// BrainFighter) run by the engine's frames; the behaviours are small test ones that count the brain's calls.
[Collection("Engine")]
public class ActorTests
{
	// Actor data as the fighters' files hold it: actor values at the root, the brain's under "Behaviour".
	const string DATA = "{\"Health\": 10, \"Movement_ArrivalRange\": 0.5, \"Behaviour\": {\"FightDistMax\": 3, " +
		"\"knowledgeMemoryTime\": 0.5, \"Default\": {\"Move\": \"MOVE_FOLLOW_PLAYER\"}}}";

	class TestBehave : BehaveBase
	{
		readonly int _id;
		public int _updates, _pauses, _unPauses, _shutdowns;
		public TestBehave(int id) { _id = id; }
		public override int _pBehaviourType { get { return _id; } }
		protected override void OnUpdate() { _updates++; }
		protected override void OnPause() { _pauses++; }
		protected override void OnUnPause() { _unPauses++; }
		protected override void OnShutdown() { _shutdowns++; }
		public void Done() { Finish(); }
	}

	// BrainFighter's names, test behaviours
	class TestBrain : BrainActorBaseProject
	{
		public TestBrain(ActorBase owner) : base(owner) { }
		public override int GetBehaviourEnumFromNameString(string name) { return name == "MOVE_FOLLOW_PLAYER" ? (int)EBehaviourFsmMove.FOLLOW_PLAYER : 0; }
		public override void CreateBehaviour(int behaviour, ref BehaveBase newBehaviour) { newBehaviour = new TestBehave(behaviour); }
	}

	class TestActor : ActorBaseProject
	{
		public Vector3 _orderPos;
		public float _orderSpeed = -1f;
		public int _stops;
		protected override void LookUpDataForActorTypeClass()
		{
			_dataActor = DATA.LoadJson();
			_healthMaxBase = (float)_dataActor["Health"];
		}
		protected override void CreateBrainForActorTypeClass() { _brain = new TestBrain(this); }
		public override void IssueMoveOrder(ref Vector3 position, float speedNorm = 1f) { _orderPos = position; _orderSpeed = speedNorm; }
		public override void StopAllMovement() { _stops++; }
	}

	class TestFighter : ActorFighter
	{
		protected override void LookUpDataForActorTypeClass() { _dataActor = DATA.LoadJson(); }
	}

	class PlainActor : ActorBase { }

	static TestActor Create(Vector3 pos, EAllegiance allegiance = EAllegiance.NEUTRAL)
	{
		GameObject go = new GameObject("actor");
		go.transform.position = pos;
		TestActor actor = go.AddComponent<TestActor>();
		actor.Initialise();
		actor._pBrain._pAllegiance = allegiance;
		return actor;
	}

	static TestBehave Current(ActorBase actor, EBType type) { return (TestBehave)actor._pBrain.GetCurrentBehaviourFromType(type); }

	[Fact]
	public void TakeDamage_ReducesHealth_ThenKillsAndReturnsTheActorToItsPool()
	{
		Engine.Reset();
		TestActor actor = Create(Vector3.zero, EAllegiance.ENEMY);
		Engine.Frame();
		string heard = "";
		Action<int, float, EAllegiance> listener = (id, amount, allegiance) => heard += id + ":" + amount + ":" + allegiance + " ";
		ActorBase._onTakeDamageAnyActor += listener;
		try
		{
			actor.TakeDamage(4f, Vector3.zero, Vector3.up);
			Assert.Equal(6f, actor._pHealth);
			Assert.Equal(0.6f, actor._pHealthNormalised, 3);
			Assert.True(actor._pIsAlive);

			actor.TakeDamage(7f, Vector3.zero, Vector3.up);
			Assert.Equal(0f, actor._pHealth);
			Assert.False(actor._pIsAlive);
			Assert.False(actor._pIsInUse);
			Assert.False(actor.gameObject.activeInHierarchy);	// back in the pool, not destroyed
			ActorBase found = null;
			Assert.True(ActorBase.FindActor(actor._pIdActor, ref found));

			actor.TakeDamage(1f, Vector3.zero, Vector3.up);	// the dead take no damage
			actor.TakeDamage(1f, Vector3.zero, Vector3.up, quiet: true);
			Assert.Equal(actor._pIdActor + ":4:ENEMY " + actor._pIdActor + ":7:ENEMY ", heard);
		}
		finally { ActorBase._onTakeDamageAnyActor -= listener; }

		actor.Initialise();	// taken from the pool again
		Assert.True(actor._pIsAlive);
		Assert.Equal(10f, actor._pHealth);
	}

	[Fact]
	public void OnDeath_DestroysAnActorThatNoPoolKeeps()
	{
		Engine.Reset();
		PlainActor first = new GameObject("a").AddComponent<PlainActor>();
		PlainActor second = new GameObject("b").AddComponent<PlainActor>();
		Assert.NotEqual(first._pIdActor, second._pIdActor);

		first.OnDeath();
		Engine.Frame();
		ActorBase found = null;
		Assert.False(ActorBase.FindActor(first._pIdActor, ref found));
		Assert.True(ActorBase.FindActor(second._pIdActor, ref found) && found == second);
	}

	[Fact]
	public void Brain_PushesAndPopsBehaviours_OnlyTheTopOfALayerRuns()
	{
		Engine.Reset();
		TestActor actor = Create(Vector3.zero);
		BrainActorBase brain = actor._pBrain;
		TestBehave follow = Current(actor, EBType.MOVE);	// the default from the data
		Assert.Equal((int)EBehaviourFsmMove.FOLLOW_PLAYER, brain.GetCurrentBehaviourIdFromType(EBType.MOVE));

		TestBehave still = (TestBehave)brain.PushBehaviour(21, EBType.MOVE, false);
		Assert.Equal(21, brain.GetCurrentBehaviourIdFromType(EBType.MOVE));
		Assert.Equal(1, follow._pauses);
		Engine.Frame();
		Assert.Equal(1, still._updates);
		Assert.Equal(0, follow._updates);

		brain.PopBehaviour(21, EBType.NUM_BTYPE);
		Assert.Equal((int)EBehaviourFsmMove.FOLLOW_PLAYER, brain.GetCurrentBehaviourIdFromType(EBType.MOVE));
		Assert.Equal(1, still._shutdowns);
		Assert.Equal(1, follow._unPauses);
		Engine.Frame();
		Assert.Equal(1, follow._updates);
	}

	[Fact]
	public void Brain_StackRules_ReplacePopFinishRemoveRevert()
	{
		Engine.Reset();
		TestActor actor = Create(Vector3.zero);
		BrainActorBase brain = actor._pBrain;
		TestBehave follow = Current(actor, EBType.MOVE);

		TestBehave ranged = (TestBehave)brain.PushBehaviour(19, EBType.MOVE, true);	// replaces
		Assert.Equal(1, follow._shutdowns);
		brain.PopBehaviour(14, EBType.MOVE);	// not on top: nothing
		brain.PopBehaviour(19, EBType.ATTACK);	// other layer: nothing
		Assert.Equal(19, brain.GetCurrentBehaviourIdFromType(EBType.MOVE));

		brain.PushBehaviour(16, EBType.ATTACK, false);
		ranged.Done();	// pops itself
		Assert.Equal(0, brain.GetCurrentBehaviourIdFromType(EBType.MOVE));
		Assert.Equal(16, brain.GetCurrentBehaviourIdFromType(EBType.ATTACK));

		brain.RemoveBehaviour(EBType.NUM_BTYPE);
		Assert.Equal(0, brain.GetCurrentBehaviourIdFromType(EBType.ATTACK));
		brain.RevertToDefaultBehaviours();
		Assert.Equal((int)EBehaviourFsmMove.FOLLOW_PLAYER, brain.GetCurrentBehaviourIdFromType(EBType.MOVE));
		Assert.Equal(0, brain.GetCurrentBehaviourIdFromType(EBType.ATTACK));
	}

	[Fact]
	public void Brain_TargetsTheNearestOpponent_AndRemembersItForTheMemoryTime()
	{
		Engine.Reset();
		TestActor player = Create(Vector3.zero, EAllegiance.PLAYER);
		Create(new Vector3(1f, 0f, 0f), EAllegiance.PLAYER);	// own side
		Create(new Vector3(0f, 0f, 1f));	// neutral
		Create(new Vector3(0f, 0f, 2f), EAllegiance.ENEMY).OnDeath();	// dead
		TestActor enemy = Create(new Vector3(3f, 1f, 4f), EAllegiance.ENEMY);
		Create(new Vector3(8f, 0f, 0f), EAllegiance.ENEMY);	// further
		Engine.Frame();

		Assert.True(player._pHasTargetValid);
		TargetInfo info = player._pBrain._pTargetInfo;
		Assert.Equal(5f, info._distToTargetFlat, 3);
		Assert.Equal(Mathf.Sqrt(26f), info._distToTarget, 3);
		Assert.Equal(0.8f, info._dirToTargetFlat.z, 3);

		enemy.Teleport(new Vector3(20f, 0f, 0f), Vector3.forward);
		enemy.OnDeath();	// still aimed at where it was, until forgotten
		Engine.Frame();
		Assert.Equal(5f, player._pBrain._pTargetInfo._distToTargetFlat, 3);
		Engine.Run(0.5f);
		Assert.Equal(8f, player._pBrain._pTargetInfo._distToTargetFlat, 3);
	}

	[Fact]
	public void Brain_MoveOrders_ReachTheActorAndSetTheDestination()
	{
		Engine.Reset();
		TestActor actor = Create(Vector3.zero);
		BrainActorBase brain = actor._pBrain;

		brain.IssueMoveOrder(new Vector3(2f, 0f, 0f), 0.5f);
		Assert.Equal(new Vector3(2f, 0f, 0f), actor._orderPos);
		Assert.Equal(0.5f, brain._pSpeedNormalised);
		Assert.False(brain._pIsAtCurrentDestination);
		actor._pPosition = new Vector3(1.9f, 0f, 0f);	// within the arrival range
		Assert.True(brain._pIsAtCurrentDestination);

		brain.StopAllMovement(false);
		Assert.Equal(0f, actor._orderSpeed);
		Assert.Equal(0, actor._stops);
		brain.StopAllMovement(true);
		Assert.Equal(1, actor._stops);
	}

	[Fact]
	public void MapLimitedActor_PlacedWithNoLevelMap_StaysWhereItIsPut()
	{
		Engine.Reset();
		TestFighter fighter = new GameObject("fighter").AddComponent<TestFighter>();
		fighter.Initialise();
		Engine.Frame();
		fighter._pPosition = new Vector3(3f, 0f, 0f);
		Engine.Frame();
		Assert.Equal(new Vector3(3f, 0f, 0f), fighter._pPosition);
	}

	[Fact]
	public void BrainFighter_ReadsItsDataFromTheActorDataAndItsBehaviourNode()
	{
		Engine.Reset();
		TestFighter fighter = new GameObject("fighter").AddComponent<TestFighter>();
		fighter.Initialise();
		BrainActorBase brain = fighter._pBrain;

		Assert.Equal(0.5f, brain._pArrivalRange);	// Movement_ArrivalRange at the root
		Assert.Equal(3f, (float)brain._pDataBrain["FightDistMax"]);
		Assert.Equal((int)EBehaviourFsmMove.FOLLOW_PLAYER, brain.GetCurrentBehaviourIdFromType(EBType.MOVE));
		Assert.IsType<BehaveMoveFollowPlayer>(brain.GetCurrentBehaviourFromType(EBType.MOVE));
	}
}
