using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The movement system's rules, seen through small moves whose rules the test sets.
[Collection("Engine")]
public class MoveTests
{
	class TestMove : MoveBase
	{
		readonly string _name;
		readonly uint _hash;
		readonly int _priority;
		readonly List<string> _log;
		public bool _canAbort, _completed, _shouldStart, _previousWasPlaying;

		public TestMove(MovementSystemBase ms, string name, uint hash, int priority, List<string> log) : base(ms)
		{ _name = name; _hash = hash; _priority = priority; _log = log; }

		public override int _pPriority { get { return _priority; } }
		public override uint _pHashId { get { return _hash; } }
		public override bool _pCanAbort { get { return _canAbort; } }
		public override bool _pHasCompleted { get { return _completed; } }
		protected override bool ShouldStart() { return _shouldStart || base.ShouldStart(); }

		// As MoveJumpLoop: reads the move it follows while that one still plays
		protected override void UpdateWaitingToStart()
		{ _previousWasPlaying = _movesPrevious.Count > 0 && _pMoveSys._pCurrentMove == _movesPrevious[0]; }

		public override bool Start()
		{
			if (!base.Start()) return false;
			_completed = false;
			_log.Add(_name + ".start");
			return true;
		}

		protected override void OnFinishAndAbort() { _log.Add(_name + ".end"); }
	}

	class TestSystem : MovementSystemBase
	{
		public readonly List<string> _log = new List<string>();
		readonly List<MoveBase> _roots = new List<MoveBase>();

		public TestSystem() : base(null) { }

		public TestMove Move(string name, uint hash, int priority, bool root = true)
		{
			TestMove move = new TestMove(this, name, hash, priority, _log);
			if (root) _roots.Add(move);
			return move;
		}

		protected override void SetUpMoveChains() { foreach (MoveBase move in _roots) _moveChains.Add(move._pHashId, move); }
	}

	[Fact]
	public void ChainStartsBlocksLowerPriorityAndFinishes()
	{
		Engine.Reset();
		TestSystem sys = new TestSystem();
		TestMove jump = sys.Move("jump", 1, 5);
		TestMove land = sys.Move("land", 2, 5, root: false);
		sys.Move("attack", 3, 2);
		jump._pMoveNext = land;

		Assert.True(sys.PlayMove(1));
		Assert.False(sys.PlayMove(3, true, false));
		sys.Update();
		Assert.Same(jump, sys._pCurrentMove);

		jump._completed = true;
		sys.Update();
		Assert.Same(land, sys._pCurrentMove);
		Assert.True(land._previousWasPlaying);

		land._completed = true;
		sys.Update();
		Assert.False(sys._pIsPlayingAnyMove);
		Assert.Equal(new[] { "jump.start", "jump.end", "land.start", "land.end" }, sys._log);
	}

	[Fact]
	public void OnlyAnAbortableMoveGivesWayToAHigherOrFollowingMove()
	{
		Engine.Reset();
		TestSystem sys = new TestSystem();
		TestMove attack = sys.Move("attack", 1, 2);
		sys.Move("other", 2, 2);
		TestMove impact = sys.Move("impact", 3, 6);
		sys.Move("crumple", 4, 8);
		TestMove hop = sys.Move("hop", 5, 1);
		impact._pMoveNext = hop;
		attack._canAbort = true;

		sys.PlayMove(1);
		Assert.False(sys.PlayMove(2, true, false));				// equal priority
		Assert.False(sys.PlayMove(3, false, false));			// not asked to abort
		Assert.True(sys.PlayMove(3, true, false));				// higher priority
		Assert.Same(impact, sys._pCurrentMove);
		Assert.Equal(new[] { "attack.start", "attack.end", "impact.start" }, sys._log);

		Assert.False(sys.PlayMove(4, true, false));			// impact can not abort
		impact._canAbort = true;
		Assert.True(sys.PlayMove(5, true, false));				// lower, but may follow impact
		Assert.Same(hop, sys._pCurrentMove);
	}

	[Fact]
	public void QueuedMovePlaysWhenTheCurrentEndsAndKeepsTheHigherPriority()
	{
		Engine.Reset();
		TestSystem sys = new TestSystem();
		TestMove charge = sys.Move("charge", 1, 2);
		TestMove death = sys.Move("death", 2, 8);
		sys.Move("impact", 3, 6);

		sys.PlayMove(1);
		Assert.True(sys.PlayMove(2));
		Assert.False(sys.PlayMove(3));
		sys.Update();
		Assert.Same(charge, sys._pCurrentMove);

		charge._completed = true;
		sys.Update();
		Assert.Same(death, sys._pCurrentMove);

		sys.PlayMove(3);
		sys.ShutDown();
		sys.Update();
		Assert.False(sys._pIsPlayingAnyMove);
		Assert.DoesNotContain("impact.start", sys._log);
	}

	[Fact]
	public void MoveThatShouldStartTakesOverAndAbortEndsIt()
	{
		Engine.Reset();
		TestSystem sys = new TestSystem();
		TestMove loop = sys.Move("loop", 1, 5);
		TestMove kick = sys.Move("kick", 2, 5, root: false);
		TestMove hop = sys.Move("hop", 3, 1);
		loop._pMoveNext = kick;

		sys.PlayMove(1);
		hop._shouldStart = true;								// not a move that follows the loop
		sys.Update();
		Assert.Same(loop, sys._pCurrentMove);

		kick._shouldStart = true;								// the loop can not abort, but kick follows it
		sys.Update();
		Assert.Same(kick, sys._pCurrentMove);

		sys.AbortCurrentMove();
		Assert.False(sys._pIsPlayingAnyMove);
		sys.Update();											// with none playing, a move played by hash starts when it should
		Assert.Same(hop, sys._pCurrentMove);
		Assert.Equal(new[] { "loop.start", "loop.end", "kick.start", "kick.end", "hop.start" }, sys._log);
	}
}
