/*
 * Plays an idle variation on a random timer. While layer 0 sits in the Idle state, a countdown of
 * 10 to 30 seconds runs down and then sets the Play bool. Once any other state passes 95% of its
 * length, the bool is cleared so the Animator can go back to Idle.
 */
using UnityEngine;


/// <summary>
/// Javelin animation controller.
/// </summary>
public class JavelinController : MonoBehaviour 
{
	#region CONSTANTS
	// RANGE FOR TIME BETWEEN ANIMS
	private const float TIME_MIN = 10.0f;
	private const float TIME_MAX = 30.0f;
	#endregion

	
	#region PRIVATE MEMBERS
	// ANIM STATE AND PARAMS
	private const string ANIM_PARAM_PLAY = "Play";
	private readonly int ANIM_STATE_BASE_IDLE = Animator.StringToHash("Base Layer.Idle");
	private readonly int ANIM_STATE_BASE_PLAY = Animator.StringToHash("Base Layer.Play");
	
	// MEMBERS
	private Animator _animator = null;
	private float _timeTillAnim = 0.0f;
	#endregion
	
	
	#region UNITY_FUNCS
	void Awake()
	{
		_animator = gameObject.GetComponent<Animator>();
		_timeTillAnim = Random.Range(TIME_MIN,TIME_MAX);
	}
	
	// Update is called once per frame
	void Update()
	{
		if (_animator == null)
		{
			return;
		}
		
		int animLayerState = _animator.GetCurrentAnimatorStateInfo(0).nameHash;
		if (animLayerState == ANIM_STATE_BASE_IDLE)
		{
			// The countdown only runs while in Idle, so time spent playing never shortens the next
			// wait.
			_timeTillAnim -= Time.deltaTime;
			if (_timeTillAnim <= 0.0f)
			{
				_animator.SetBool(ANIM_PARAM_PLAY,true);
				_timeTillAnim = Random.Range (TIME_MIN,TIME_MAX);
			}
		}
		else
		{
			if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f)
			{
				_animator.SetBool(ANIM_PARAM_PLAY,false);
			}
		}
	}
	#endregion
}
