/*
 * Places the camera behind and above the player, looking toward the player from beyond the arena
 * origin, and publishes the camera and its position through GameDefines.GlobalDefines.
 */
using UnityEngine;

public class CameraControllerCombatArena : MonoBehaviour {
	
	private Vector3 _offset;
	private const float HEIGHT 			= 10f;
	private const float OFFSET 			= 5f;
	private const float OFFSET_FROMPLAYER = -10f;
	
	void Start()
	{
		GameDefines.GlobalDefines._pActiveCameraDebug = camera;
	}
	
	void Awake()
	{
		_offset = transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The position is published before this frame's move, so readers see the previous frame's
		// camera position.
		if(!GameDefines.GlobalDefines._pSpecialMoveActive)
			GameDefines.GlobalDefines._pActiveCameraPos = transform.position;
		
		if(GameDefines.GlobalDefines._pPlayerPos != Vector3.zero)
		{
			Vector3 tempPos = GameDefines.GlobalDefines._pPlayerPos;
			tempPos.y = 0.0f;
			// Example: player at (10,0,0) gives an aim point of (-5,10,0), five units past the
			// origin and ten up; the camera then sits ten units behind the player along that line.
			tempPos = tempPos.normalized * -1f * OFFSET;
			tempPos.y = HEIGHT;
			
			transform.forward = (GameDefines.GlobalDefines._pPlayerPos - tempPos).normalized;
			transform.position = GameDefines.GlobalDefines._pPlayerPos + transform.forward * OFFSET_FROMPLAYER;
		}
	}
}
