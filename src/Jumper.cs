/*
 * Drives a jumping character's animation through an Animator on itself or a child. PlayJumpAnim
 * sets the jump bool, and IsAnimComplete reports when layer 0 has reached the end of the base pose
 * state. Reset clears the bool and puts the animated child back at its parent's origin. It also
 * carries a fighter type and a look-at point for other code to read.
 */
using UnityEngine;

using GameDefines;


/// <summary>
/// Jumper rosa animation controller class.
/// </summary>
public class Jumper : MonoBehaviour 
{
	#region PUBLIC MEMBERS
	// PROPERTIES
	public EFighters _pTypeFighter 
	{
		get { return _type; }
		set { _type = value; }
	}

	// GUI RELATED ISSUES
	public Vector3 _pLookAtPos
	{
		get
		{
			// Falls back to this object's own position when no look-at transform is assigned.
			if (_lookAtPos == null)
			{
				return transform.position;
			}
			
			return _lookAtPos.position;
		}
	}
	
	// TRANSFORM
	public Transform _lookAtPos = null;
	#endregion
	
	
	#region PRIVATE MEMBERS
	// MEMBERS
	private Animator _animatorOwner = null;
	
	// TYPE ROSA
	private EFighters _type = EFighters.NUM_FIGHTERS;
	#endregion
	
	
	#region UNITY_FUNCS
	#endregion
	
	#region COMMON_FUNCS
	void Awake()
	{
		_animatorOwner = gameObject.GetComponentInChildren<Animator>();
	}
	#endregion
	
	
	#region PUBLIC_FUNCS
	public void PlayJumpAnim()
	{
		if (_animatorOwner != null)
		{
			_animatorOwner.SetBool(GlobalDefines.ANIM_PARAM_BOOL_JUMP,true);
		}
	}
	
	public bool IsAnimComplete()
	{
		int animLayerState = _animatorOwner.GetCurrentAnimatorStateInfo(0).nameHash;
		if (animLayerState == GlobalDefines.ANIM_STATE_BASE_POSE)
		{
			return (_animatorOwner.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f);
		}
		
		return false;
	}
	
	public void Reset()
	{
		if (_animatorOwner != null)
		{
			_animatorOwner.SetBool(GlobalDefines.ANIM_PARAM_BOOL_JUMP,false);
			_animatorOwner.transform.localPosition = Vector3.zero;
			_animatorOwner.transform.localRotation = Quaternion.identity;
		}
	}
	#endregion
}
