using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PathTests
{
	// a 5 x 4 grid of 1 m cells from (0, 0.5, 0), as the arena scene holds it
	static LevelMap MakeMap()
	{
		GameObject go = new GameObject("LevelMap");
		go.SetActive(false);
		LevelMap map = go.AddComponent<LevelMap>();
		map._origin = new Vector3(0f, 0.5f, 0f);
		map._numCellsX = 5;
		map._numCellsZ = 4;
		go.SetActive(true);
		return map;
	}

	// Runs the path finder from start to dest on the map until it stops.
	static PathFinder FindPath(PathAi path, Vector3 start, Vector3 dest)
	{
		PathFinder finder = null;
		Assert.True(PathFinderPool._pInstance.GetPathFinder(EPathFinders.TO_DEST_IN_DIRECTION, ref finder));
		finder.SetUp(ref path, start, dest, 2f, 300);
		((PathFinderInDir)finder)._pDirection = (dest - start).normalized;
		Assert.True(finder.Start());
		for (int i = 0; i < 10 && finder._pIsWorking; i++)
			finder.Update();
		return finder;
	}

	[Fact]
	public void PathFinderInDirReachesTheCellOfTheDestination()
	{
		Engine.Reset();
		MakeMap();
		PathAi path = new PathAi();
		Vector3 start = new Vector3(0f, 0.5f, 0f);

		Assert.True(FindPath(path, start, new Vector3(4.2f, 0f, 2.9f))._pHasFoundDestination);
		Assert.Equal(start, path[path._uIdFirstPlot]._posWorld);
		Assert.Equal(new Vector3(4.2f, 0.5f, 2.9f), path._pLastPlot._posWorld);	// on the floor of its cell
		Assert.Equal(new Vector3(4f, 0.5f, 3f), path._pLastPlot._prev._posWorld);
	}

	[Fact]
	public void APathsLengthAndTheDistanceAlongItCountEveryPlot()
	{
		Engine.Reset();
		MakeMap();
		PathAi path = new PathAi();
		Assert.True(FindPath(path, new Vector3(0f, 0.5f, 0f), new Vector3(4f, 0f, 0f))._pHasFoundDestination);

		Assert.Equal(4f, path._pLengthTotal, 3);
		Vector3 onThirdStep = new Vector3(2.5f, 0.5f, 0f);
		Assert.Equal(2.5f, path.GetDistanceAlongPath(2, ref onThirdStep), 3);	// from the cell at x 2 (uId 2)
	}

	[Fact]
	public async Task APathFromAStartWithNoWayOutFails()
	{
		Engine.Reset();
		LevelMap map = MakeMap();
		LevelMap.PosData cell = null;
		foreach (Vector3 next in new[] { new Vector3(1f, 0f, 0f), new Vector3(0f, 0f, 1f), new Vector3(1f, 0f, 1f) })
		{
			map.LookUpPosData(next, ref cell);
			cell._valid = false;
		}
		Task<PathFinder> find = Task.Run(() => FindPath(new PathAi(), new Vector3(0f, 0.5f, 0f), new Vector3(4f, 0f, 3f)));
		Assert.Same(find, await Task.WhenAny(find, Task.Delay(5000)));	// no endless search
		PathFinder finder = await find;
		Assert.False(finder._pHasFoundDestination);
		Assert.False(finder._pIsWorking);
	}

	[Fact]
	public void APathFinderReturnedWhileWorkingIsNotWorkingOnANewPathThatCannotStart()
	{
		Engine.Reset();
		MakeMap();
		PathFinderPool._pInstance.ClearPathFindPool();
		PathAi path = new PathAi();
		PathFinder finder = null;
		PathFinderPool._pInstance.GetPathFinder(EPathFinders.TO_DEST_IN_DIRECTION, ref finder);
		finder.SetUp(ref path, Vector3.zero, new Vector3(4f, 0f, 3f), 2f, 1);
		Assert.True(finder.Start());
		PathFinderPool._pInstance.ReturnPathFinder(ref finder);

		PathFinderPool._pInstance.GetPathFinder(EPathFinders.TO_DEST_IN_DIRECTION, ref finder);
		finder.SetUp(ref path, Vector3.zero, new Vector3(40f, 0f, 0f), 2f, 1);	// off the map
		Assert.False(finder.Start());
		Assert.False(finder._pIsWorking);
	}

	[Fact]
	public void PathFinderPoolHandsBackAReturnedPathFinder()
	{
		PathFinderPool._pInstance.ClearPathFindPool();
		PathFinder first = null, second = null;
		PathFinderPool._pInstance.GetPathFinder(EPathFinders.TO_DEST_IN_DIRECTION, ref first);
		PathFinder returned = first;
		PathFinderPool._pInstance.ReturnPathFinder(ref first);
		PathFinderPool._pInstance.GetPathFinder(EPathFinders.TO_DEST_IN_DIRECTION, ref second);

		Assert.Null(first);
		Assert.Same(returned, second);
	}

	[Fact]
	public void ManagerLevelPopulatorIsStartedOnItsFirstFrame()
	{
		Engine.Reset();
		ManagerLevelPopulator populator = new GameObject("ManagerLevelPopulator").AddComponent<ManagerLevelPopulator>();
		Engine.Frame();

		Assert.Same(populator, ManagerLevelPopulator._pInstance);
		Assert.Equal(InitialisationState.INITIALISING, populator.updateInitialisation());	// no fight scene to populate yet
	}

	// Reports it has finished without setting the state itself.
	class InitialisedAtOnce : InitialisationObject
	{
		public int _updates;
		public override InitialisationState updateInitialisation() { _updates++; return InitialisationState.FINISHED; }
	}

	[Fact]
	public void InitialisationStopsOnceUpdateReportsItFinished()
	{
		Engine.Reset();
		InitialisedAtOnce init = new GameObject("Init").AddComponent<InitialisedAtOnce>();
		Engine.Frame();
		Engine.Frame();

		Assert.Equal(1, init._updates);
	}

	[Fact]
	public void LinksOffTheMapOrToAnInvalidPositionAreNotPotential()
	{
		Engine.Reset();
		LevelMap.PosData corner = null, next = null;
		LevelMap map = MakeMap();
		map.LookUpPosData(new Vector3(0f, 0f, 0f), ref corner);
		map.LookUpPosData(new Vector3(1f, 0f, 0f), ref next);

		Assert.True(corner._links[6]._outOfBounds);
		Assert.False(corner._links[6]._pIsPotential);
		Assert.Same(next, corner._links[2]._posLinkedTo);
		Assert.True(corner._links[2]._pIsPotential);
		next._valid = false;
		Assert.False(corner._links[2]._pIsPotential);
		Assert.False(map.LookUpPosData(new Vector3(-0.6f, 0f, 0f), ref corner));
		Assert.Null(corner);
		Assert.True(map.LookUpPosData(new Vector3(4.5f, 0f, 3.5f), ref corner));	// the far edges, as the limits allow
		Assert.Equal(new Vector2(4f, 3f), corner._coOrd);
	}

	[Fact]
	public void ClosestLinkToADirection()
	{
		Engine.Reset();
		LevelMap map = MakeMap();
		Vector3[] dirs = { Vector3.forward, new Vector3(1f, 0f, 0.3f), new Vector3(-1f, 0f, -1f), new Vector3(-0.3f, 0f, 1f), new Vector3(0f, 0f, -1f) };
		int[] expected = { 0, 2, 5, 0, 4 };
		for (int i = 0; i < dirs.Length; i++)
			Assert.Equal(expected[i], map.GetLinkIndexClosestToDirection(ref dirs[i]));
	}

	[Fact]
	public void MapDataKeepsTheActorInsideTheMap()
	{
		Engine.Reset();
		LevelMap map = MakeMap();
		CharacterMapData data = null;
		map.GetCurrentMapData(new Vector3(-3f, 2f, 0.2f), ref data, 0.25f);	// off the map: its closest position

		Assert.Equal(new Vector2(0f, 0f), data._mapCoOrd);
		Assert.Equal(0.5f, data._yMin);
		Assert.Equal(new Vector2(-0.25f, 1f), data._axisLimitX);	// left blocked: radius inside the edge
		Assert.Equal(new Vector2(-0.25f, 1f), data._axisLimitZ);
		Assert.Equal(new[] { true, true, true, false, false, false, false, false }, data._linkValid);

		data.Reset();
		Assert.Null(data._mapPosData);
	}
}
