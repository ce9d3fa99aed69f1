using UnityEngine;

// Where an actor stands on the LevelMap and the area it may move in (filled by LevelMap.GetCurrentMapData).
public class CharacterMapData
{
	public Vector2 _axisLimitX;	// left-most and right-most x the actor may stand at
	public Vector2 _axisLimitZ;	// near-most and far-most z
	public Vector2 _mapCoOrd;
	public bool[] _linkValid = new bool[WaypointLinks.TOTAL_NUM_LINKS_PER_POS];	// can the actor move along each link
	public float _yMin;			// the floor
	public LevelMap.PosData _mapPosData;

	public Vector3 _pPosWorld { get { return new Vector3(_mapCoOrd.x, _yMin, _mapCoOrd.y); } }

	public void Reset()
	{
		_axisLimitX = Vector2.zero;
		_axisLimitZ = Vector2.zero;
		_mapCoOrd = Vector2.zero;
		System.Array.Clear(_linkValid, 0, _linkValid.Length);
		_yMin = 0f;
		_mapPosData = null;
	}
}
