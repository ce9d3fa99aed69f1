using UnityEngine;

/// ########################
/// 
/// LevelMap.cs
/// The level's walkable grid of positions, each linked to its neighbours in the 8 fixed directions
/// (link index 0 is forward (+z), then clockwise seen from above: 1 forward-right, 2 right (+x), ... 7 forward-left).
/// The scene holds one; it builds its grid from the fields below in Awake.
/// 
/// ########################
/// 
public class LevelMap : MonoBehaviour
{
	public class PosData
	{
		public class Link
		{
			public bool _outOfBounds;	// leads off the map, nothing to link to
			public float _yDiff;		// height of the position linked to above this one
			public LevelMap.PosData _posLinkedTo;

			// can a path go along it?
			public bool _pIsPotential { get { return !_outOfBounds && _posLinkedTo != null && _posLinkedTo._valid; } }
		}

		public bool _valid;
		public Vector2 _coOrd;	// world x, z
		public int _uId;
		public float _y;
		public LevelMap.PosData.Link[] _links = new LevelMap.PosData.Link[WaypointLinks.TOTAL_NUM_LINKS_PER_POS];

		public void GetWorldPos(ref Vector3 posWorld)
		{
			posWorld.Set(_coOrd.x, _y, _coOrd.y);
		}
	}

	// grid steps of each link direction
	private static readonly int[] LINK_STEP_X = { 0, 1, 1, 1, 0, -1, -1, -1 };
	private static readonly int[] LINK_STEP_Z = { 1, 1, 0, -1, -1, -1, 0, 1 };

	private static LevelMap _instance = null;
	public static LevelMap _pInstance { get { return _instance; } }
	public static bool _pHasInstance { get { return _instance != null; } }

	public Vector3 _origin = Vector3.zero;	// centre of the first position; y is the floor height
	public float _cellSize = 1f;
	public int _numCellsX = 1;
	public int _numCellsZ = 1;

	private PosData[] _positions;

	#region MONOBEHAVIOUR METHODS

	private void Awake()
	{
		_instance = this;
		BuildGrid();
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	#endregion

	#region PUBLIC METHODS

	// the position whose cell holds the given world position (the map's far edges, where an actor without a radius
	// may be limited to, are in its last cells); false if it is off the map
	public bool LookUpPosData(Vector3 position, ref LevelMap.PosData posData)
	{
		int x = CellIndex(position.x - _origin.x, _numCellsX);
		int z = CellIndex(position.z - _origin.z, _numCellsZ);
		posData = GetPosData(x, z);
		return posData != null;
	}

	public int GetLinkIndexClosestToDirection(ref Vector3 direction)
	{
		int closest = 0;
		float dotMax = float.MinValue;
		for (int i = 0; i < WaypointLinks.TOTAL_NUM_LINKS_PER_POS; i++)
		{
			float dot = Vector3.Dot(direction, new Vector3(LINK_STEP_X[i], 0f, LINK_STEP_Z[i]).normalized);
			if (dot > dotMax)
			{
				dotMax = dot;
				closest = i;
			}
		}
		return closest;
	}

	// fills the map data of an actor at the position (off the map: of the closest position), limiting it to the
	// area it may stand in: a blocked side keeps the actor's radius inside the cell's edge
	public void GetCurrentMapData(Vector3 position, ref CharacterMapData mapData, float radius)
	{
		if (mapData == null)
		{
			mapData = new CharacterMapData();
		}

		int x = Mathf.Clamp(CellIndex(position.x - _origin.x, _numCellsX), 0, _numCellsX - 1);
		int z = Mathf.Clamp(CellIndex(position.z - _origin.z, _numCellsZ), 0, _numCellsZ - 1);
		PosData posData = GetPosData(x, z);

		mapData._mapPosData = posData;
		mapData._mapCoOrd = posData._coOrd;
		mapData._yMin = posData._y;
		for (int i = 0; i < WaypointLinks.TOTAL_NUM_LINKS_PER_POS; i++)
		{
			mapData._linkValid[i] = posData._links[i]._pIsPotential;
		}

		float halfSize = _cellSize * 0.5f;
		// links 6 and 2 are left and right, 4 and 0 are near and far
		mapData._axisLimitX.Set(posData._coOrd.x - (mapData._linkValid[6] ? _cellSize : halfSize - radius),
								posData._coOrd.x + (mapData._linkValid[2] ? _cellSize : halfSize - radius));
		mapData._axisLimitZ.Set(posData._coOrd.y - (mapData._linkValid[4] ? _cellSize : halfSize - radius),
								posData._coOrd.y + (mapData._linkValid[0] ? _cellSize : halfSize - radius));
	}

	#endregion

	#region PRIVATE METHODS

	// a flat grid of valid positions, each linked to its neighbours
	private void BuildGrid()
	{
		_positions = new PosData[_numCellsX * _numCellsZ];
		for (int z = 0; z < _numCellsZ; z++)
		{
			for (int x = 0; x < _numCellsX; x++)
			{
				PosData posData = new PosData();
				posData._valid = true;
				posData._uId = x + z * _numCellsX;
				posData._coOrd.Set(_origin.x + x * _cellSize, _origin.z + z * _cellSize);
				posData._y = _origin.y;
				_positions[posData._uId] = posData;
			}
		}

		for (int z = 0; z < _numCellsZ; z++)
		{
			for (int x = 0; x < _numCellsX; x++)
			{
				PosData posData = GetPosData(x, z);
				for (int i = 0; i < WaypointLinks.TOTAL_NUM_LINKS_PER_POS; i++)
				{
					PosData.Link link = new PosData.Link();
					link._posLinkedTo = GetPosData(x + LINK_STEP_X[i], z + LINK_STEP_Z[i]);
					link._outOfBounds = link._posLinkedTo == null;
					link._yDiff = link._outOfBounds ? 0f : link._posLinkedTo._y - posData._y;
					posData._links[i] = link;
				}
			}
		}
	}

	private int CellIndex(float offset, int numCells)
	{
		return (offset / _cellSize == numCells - 0.5f) ? numCells - 1 : Mathf.FloorToInt(offset / _cellSize + 0.5f);
	}

	private PosData GetPosData(int x, int z)
	{
		if (x < 0 || x >= _numCellsX || z < 0 || z >= _numCellsZ)
		{
			return null;
		}
		return _positions[x + z * _numCellsX];
	}

	#endregion
}
