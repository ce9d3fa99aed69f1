/*
 * Holds four inspector-assigned camera slots and has no behaviour.
 */
using UnityEngine;

public class CameraSwapperCombatArena : MonoBehaviour {

	private const int NUM_CAMS = 4;
	public Camera[] _cameras = new Camera[NUM_CAMS];
}
