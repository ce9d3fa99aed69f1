/*
 * Holds a pooled fighter of a chosen type at this object's position and swaps it with the player
 * when the player enters a radius. The held fighter is parented here and re-teleported every
 * frame. On a swap, the old player becomes the held fighter and the held one is released as the
 * new player.
 */
using UnityEngine;

public class CharacterSwapperCombatArena : MonoBehaviour {

	public GameDefines.EFighters _fighterToHold;
	private ActorFighter _fighterHeld;
	
	public float _swapRadius = 1.5f;
	private bool _firstUpdate = true;

	Color _sphereColour = new Color(0.5f,0.5f,0.5f,0.25f);
	
	// Use this for initialization
	void Start () 
	{
		// If the pool yields no fighter, the component stays idle, because Update returns early
		// while _fighterHeld is null.
		PoolFighter._pInstance.GetFighterOfType(_fighterToHold, ref _fighterHeld);
		if(_fighterHeld == null)
			return;
		_fighterHeld.Initialise();
		_fighterHeld.transform.position = transform.position;
		_fighterHeld.transform.forward = transform.forward;
		_fighterHeld.transform.parent = transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(_fighterHeld == null)
			return;
		
		// The behaviour removal runs once, on the first frame with a fighter, rather than in
		// Start.
		if(_firstUpdate)
		{
			_firstUpdate = false;
			if(_fighterHeld != null && _fighterHeld._pBrain != null)
				_fighterHeld._pBrain.RemoveBehaviour(EBType.NUM_BTYPE);
		}
		
		_fighterHeld.Teleport(transform.position, transform.forward);
		// The distance test uses the globally published player position, so the swap triggers when
		// the player is within _swapRadius of this object's centre.
		if(_swapRadius >= (GameDefines.GlobalDefines._pPlayerPos - transform.position).magnitude)
		{
			ActorBase playerFighter = null;
			ActorBase.FindActor(GameDefines.GlobalDefines._pPlayerIdActor, ref playerFighter);
			
			if(playerFighter != null)
			{
				playerFighter._pIsPlayer = false;
				playerFighter.transform.position = transform.position;
				playerFighter.transform.forward = transform.forward;
				playerFighter.transform.parent = transform;
				
				_fighterHeld.transform.parent = null;
				_fighterHeld._pIsPlayer = true;
				// The new player is moved _swapRadius + 2 units ahead, outside the sphere (3.5
				// units with the default 1.5 radius), so the swap is not triggered again straight
				// away.
				_fighterHeld.Teleport(transform.position + transform.forward * (_swapRadius + 2f), transform.forward);
				_fighterHeld = (ActorFighter)playerFighter;
				
				if(_fighterHeld._pBrain != null)
					_fighterHeld._pBrain.RemoveBehaviour(EBType.NUM_BTYPE);
			}
		}
	}
		
	/// <summary>
	/// The swap radius is drawn only in the editor while not playing.
	/// </summary>
	void OnDrawGizmos() 
	{
		if(Application.isPlaying)
			return;
		if(!Application.isEditor)
			return;
		
    	Gizmos.color = _sphereColour;
    	Gizmos.DrawSphere(transform.position,_swapRadius);
	}
}
