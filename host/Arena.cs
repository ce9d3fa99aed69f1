// The combat arena scene (the flow's "CombatArena"): the objects its scene file held, with the serialized fields the
// game's code reads. As when a scene loads, every object is made and set up first and only then woken (activated).
// The floor is flat at y 0; the teams start facing each other along x and the fight camera looks along +z.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Arena
{
	public static void Build()
	{
		List<GameObject> roots = new List<GameObject>();

		// a flat floor reaching 8 m from the centre each way, where the AI aims to back off to (BehaveMoveAvoidPlayer)
		LevelMap map = Root("LevelMap", roots).AddComponent<LevelMap>();
		map._origin = new Vector3(-10f, 0f, -8f);
		map._cellSize = 1f;
		map._numCellsX = 21;
		map._numCellsZ = 17;

		// start points on the floor; swap points high above, where fighters leave to and drop in from
		ManagerPositions positions = Root("ManagerPositions", roots).AddComponent<ManagerPositions>();
		SetSerialized(positions, "_playerTeamPosStart", Point("PlayerStart", positions.transform, new Vector3(-4f, 0f, 0f)));
		SetSerialized(positions, "_playerTeamPosSwap", Point("PlayerSwap", positions.transform, new Vector3(-4f, 12f, 0f)));
		SetSerialized(positions, "_enemyTeamPosStart", Point("EnemyStart", positions.transform, new Vector3(4f, 0f, 0f)));
		SetSerialized(positions, "_enemyTeamPosSwap", Point("EnemySwap", positions.transform, new Vector3(4f, 12f, 0f)));

		// the fight camera rides three rails running into the screen: left, middle and right of the arena
		CameraControllerAreana fightCamera = Root("CameraArena", roots).AddComponent<CameraControllerAreana>();
		fightCamera._camera = Point("Camera", fightCamera.transform, new Vector3(0f, 3f, -10f)).gameObject.AddComponent<Camera>();
		fightCamera._startPos = Point("CameraStart", fightCamera.transform, new Vector3(0f, 3f, -10f));
		fightCamera._railRight = Rail("RailRight", fightCamera.transform, 8f);
		fightCamera._railMiddle = Rail("RailMiddle", fightCamera.transform, 0f);
		fightCamera._railLeft = Rail("RailLeft", fightCamera.transform, -8f);

		// the special move's set lies away from the arena: the jumpers land at its centre, seen from its camera
		ManagerSpecialMove specialMove = Root("ManagerSpecialMove", roots).AddComponent<ManagerSpecialMove>();
		specialMove.transform.position = new Vector3(0f, 0f, 30f);
		specialMove._posCamStart = Point("CamStart", specialMove.transform, new Vector3(0f, 2.5f, 38f));
		specialMove._posCamStart.forward = -Vector3.forward;
		specialMove._lookAtPosJumping = Point("LookAtJumping", specialMove.transform, new Vector3(0f, 1f, 30f));
		specialMove._posCamCloseMove = Point("CamCloseMove", specialMove.transform, new Vector3(0f, 4f, -6f));
		specialMove._posCamFarMove = Point("CamFarMove", specialMove.transform, new Vector3(0f, 8f, -12f));
		specialMove._springs = new List<GameObject>();
		for (int i = 1; i <= 3; i++)
		{
			specialMove._springs.Add(Point("Spring" + i, specialMove.transform, Vector3.zero).gameObject);
		}
		Transform specialCameraPoint = Point("CameraSpecialMove", specialMove.transform, specialMove._posCamStart.position);
		specialCameraPoint.forward = -Vector3.forward;
		specialCameraPoint.gameObject.AddComponent<Camera>();
		CameraControllerSpecialMove specialCamera = specialCameraPoint.gameObject.AddComponent<CameraControllerSpecialMove>();
		specialCamera._cameraFadePlane = Point("FadePlane", specialCameraPoint, specialCameraPoint.position).gameObject.AddComponent<MeshRenderer>();
		specialCamera._backgroundObjectsMarvel = Point("BackgroundMarvel", specialMove.transform, new Vector3(0f, 0f, 25f)).gameObject;
		specialCamera._backgroundObjectsDC = Point("BackgroundDC", specialMove.transform, new Vector3(0f, 0f, 25f)).gameObject;
		specialCamera.backgroundScalersMarvel = new[] { Scaler(specialCamera._backgroundObjectsMarvel) };
		specialCamera.backgroundScalersDC = new[] { Scaler(specialCamera._backgroundObjectsDC) };
		specialMove._camera = specialCamera;

		Root("ManagerLevelPopulator", roots).AddComponent<ManagerLevelPopulator>();
		Spawner("SpawnerBoxLeft", roots, new Vector3(-7f, 0f, 4f));
		Spawner("SpawnerBoxRight", roots, new Vector3(7f, 0f, -4f));
		Root("ManagerFrameAndTime", roots).AddComponent<ManagerFrameAndTime>();

		// the javelin prop at the back of the arena, played now and then
		GameObject javelin = Root("Javelin", roots);
		javelin.transform.position = new Vector3(0f, 0f, 9f);
		javelin.AddComponent<Animator>().controller = "Animators/Javelin";
		javelin.AddComponent<JavelinController>();

		foreach (GameObject root in roots)
		{
			root.SetActive(true);
		}
	}

	// A scene object, asleep until the whole scene is made.
	static GameObject Root(string name, List<GameObject> roots)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		roots.Add(go);
		return go;
	}

	static Transform Point(string name, Transform parent, Vector3 position)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		t.position = position;
		return t;
	}

	// The background's scaler: it grows from nothing when the special move's camera turns on (not of itself).
	static TweenObjectScale Scaler(GameObject background)
	{
		TweenObjectScale scaler = background.AddComponent<TweenObjectScale>();
		scaler.playAutomatically = false;
		return scaler;
	}

	// A camera rail at x: [0] its far end, [1] its near end (the camera controller runs it from [1] to [0]).
	static Transform[] Rail(string name, Transform parent, float x)
	{
		return new Transform[] { Point(name + "Far", parent, new Vector3(x, 3f, 8f)), Point(name + "Near", parent, new Vector3(x, 3f, -12f)) };
	}

	static void Spawner(string name, List<GameObject> roots, Vector3 position)
	{
		SpawnerDestructable spawner = Root(name, roots).AddComponent<SpawnerDestructable>();
		spawner.transform.position = position;
		spawner._spawnees = new List<SpawnerDestructable.RandomPickup>
		{
			new SpawnerDestructable.RandomPickup { _weight = 1f, _type = GameDefines.EDestructibleType.BOX }
		};
	}

	// A private [SerializeField] field, set as the scene file sets it.
	static void SetSerialized(Component component, string field, object value)
	{
		component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
	}
}
