/*
 * Pooled visual effect built from several sub-instances, each a group of particle systems,
 * lightning effects and animations. Firing picks one sub-instance at random, optionally tints it
 * by fighter allegiance and may trigger a hit sound. Update then counts its lifetime up to the
 * longest duration over all sub-instances and shuts it down. On shutdown the instance is either
 * handed back to PoolFx by type and id or destroyed when no pool exists. Every live instance is
 * kept in a static list, and each gets a sequential id.
 */
using UnityEngine;
using System.Collections.Generic;

/// ########################
/// 
/// FxInstance.cs
/// FX instance class - libary-esque and can contain multiple sub indexed particle systems
/// 
/// ########################
/// 
public class FxInstance : MonoBehaviour
{
	private const string SFX_HIT_TEXT_DC 	= "HITTEXT_Dc";
	private const string SFX_HIT_TEXT_MARVEL= "HITTEXT_Marvel";
	/// <summary>
	/// Sentinel meaning a duration has not been computed yet; both duration caches start at this
	/// value.
	/// </summary>
	private const float DURATION_UNSET		= 98989896f;

	/// <summary>
	/// One playable variant; any of its three lists may be null or contain null entries, which are
	/// skipped.
	/// </summary>
	[System.Serializable]
	public class FxData
	{
		public List<ParticleSystem> _particles;
		public List<LightningRandomiser> _lightnings;
		public List<Animation> _animations;
		
		/// <summary>
		/// Cached after the first GetLongestFxDuration call, so later changes to the lists do not
		/// update it.
		/// </summary>
		private float _longestDuration = DURATION_UNSET;
		private Vector3 _dummyVector = Vector3.zero;
		
		/// <summary>
		/// Passing NUM_COLOURS, the default, leaves the particles' start colour unchanged.
		/// </summary>
		public void Fire( GameDefines.EColour colour = GameDefines.EColour.NUM_COLOURS )
		{
			// particles
			if(_particles != null)
			{
				if(_particles.Count > 0)
				{
					for(int i=0; i<_particles.Count; i++)
					{
						if(_particles[i] == null)
							continue;
						_particles[i].gameObject.SetActive(true);
						// Particles are turned to face the last published camera position before
						// they play.
						_particles[i].gameObject.transform.LookAt(GameDefines.GlobalDefines._pActiveCameraPos);
						
						if(colour != GameDefines.EColour.NUM_COLOURS)
							_particles[i].startColor = GameDefines.GlobalDefines.GetColourFromEnum(colour);
						
						_particles[i].Play();
					}
				}
			}
			
			// lightnings
			if(_lightnings != null)
			{
				if(_lightnings.Count > 0)
				{
					for(int i=0; i<_lightnings.Count; i++)
					{
						if(_lightnings[i] == null)
							continue;
						_lightnings[i].gameObject.SetActive(true);
						_lightnings[i].StartEffect();
					}
				}
			}
			
			// animations
			if(_animations != null)
			{
				if(_animations.Count > 0)
				{
					for(int i=0; i<_animations.Count; i++)
					{
						if(_animations[i] == null)
							continue;
						_animations[i].gameObject.SetActive(true);
						_animations[i].Rewind();
						_animations[i].Play();
					}
				}
			}
		}
		
		/// <summary>
		/// Only objects that are active get deactivated, and animations are rewound first so the
		/// next Fire starts them from the beginning.
		/// </summary>
		public void Shutdown()
		{
			// particles
			if(_particles != null)
			{
				if(_particles.Count > 0)
				{
					for(int i=0; i<_particles.Count; i++)
					{
						if(_particles[i] == null)
							continue;
						if(_particles[i].gameObject.activeInHierarchy)
							_particles[i].gameObject.SetActive(false);
					}
				}
			}
			
			// lightnings
			if(_lightnings != null)
			{
				if(_lightnings.Count > 0)
				{
					for(int i=0; i<_lightnings.Count; i++)
					{
						if(_lightnings[i] == null)
							continue;
						if(_lightnings[i].gameObject.activeInHierarchy)
							_lightnings[i].gameObject.SetActive(false);
					}
				}
			}
			
			// animations
			if(_animations != null)
			{
				if(_animations.Count > 0)
				{
					for(int i=0; i<_animations.Count; i++)
					{
						if(_animations[i] == null)
							continue;
						if(_animations[i].gameObject.activeInHierarchy)
						{
							_animations[i].Rewind();
							_animations[i].gameObject.SetActive(false);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Returns the largest of all particle durations, lightning durations and animation clip
		/// lengths; for example 1.2, 0.8 and 2.0 give 2.0. Animations without a clip are ignored,
		/// and a group with nothing valid returns 0.
		/// </summary>
		public float GetLongestFxDuration()
		{
			if(_longestDuration != DURATION_UNSET)
				return _longestDuration;
			_longestDuration = 0f;

			// particles
			if(_particles != null)
			{
				if(_particles.Count > 0)
					for(int i=0; i<_particles.Count; i++)
					{
						if(_particles[i] == null)
							continue;
						if(_particles[i].duration > _longestDuration)
							_longestDuration = _particles[i].duration;
					}
			}
			// lightnings
			if(_lightnings != null)
			{
				if(_lightnings.Count > 0)
					for(int i=0; i<_lightnings.Count; i++)
					{
						if(_lightnings[i] == null)
							continue;
						if(_lightnings[i]._pDuration > _longestDuration)
							_longestDuration = _lightnings[i]._pDuration;
					}
			}
			// animations
			if(_animations != null)
			{
				if(_animations.Count > 0)
					for(int i=0; i<_animations.Count; i++)
					{
						if(_animations[i] == null)
							continue;
						if(_animations[i].clip == null)
							continue;
						// Querying the duration also rewinds each animation as a side effect.
						_animations[i].Rewind();
						if(_animations[i].clip.length > _longestDuration)
							_longestDuration = _animations[i].clip.length;
					}
			}

			return _longestDuration;
		}
		
		/// <summary>
		/// Particles look straight at pos, while lightnings rotate their parent about the vertical
		/// axis only. The return value is the cached duration, which is still the sentinel if
		/// GetLongestFxDuration has not run.
		/// </summary>
		public float FaceTowards( Vector3 pos )
		{
			// particles
			if(_particles != null)
			{
				if(_particles.Count > 0)
				{
					for(int i=0; i<_particles.Count; i++)
					{
						if(_particles[i] == null)
							continue;
						_particles[i].gameObject.transform.LookAt(pos);
					}
				}
			}
			
			// lightnings
			if(_lightnings != null)
			{
				if(_lightnings.Count > 0)
				{
					for(int i=0; i<_lightnings.Count; i++)
					{
						if(_lightnings[i] == null)
							continue;
						// The lightning object must have a parent transform; the direction is
						// flattened to the horizontal plane before normalising.
						_dummyVector = pos - _lightnings[i].gameObject.transform.parent.position;
						_dummyVector.y = 0.0f;
						_dummyVector = _dummyVector.normalized;
						
						_lightnings[i].gameObject.transform.parent.up = Vector3.up;
						_lightnings[i].gameObject.transform.parent.forward = _dummyVector;
					}
				}
			}
			return _longestDuration;
		}
	}
	
	/// <summary>
	/// Shared counter that hands out the next id; FreeInstance uses that id with the type to
	/// identify this instance in the pool.
	/// </summary>
	private static int NEXT_ID_ACTOR_FX 	= 0;
	
	/// <summary>
	/// Registry of all live instances; entries are added in Awake and removed in OnDestroy.
	/// </summary>
	private static List<FxInstance> _fxs = new List<FxInstance>();
	public static List<FxInstance> _pListFxs{ get{ return _fxs; } }
	
	public bool _test = false;
	private bool _testing = false;
	
	// identifier
	public GameDefines.EFxType _type = GameDefines.EFxType.NUM_FXS;
	private int _idFx = -1;
	public int _pIdFx{ get{ return _idFx; } }
		
	// sub instances
	public FxData[] _fxSubInstances;
	/// <summary>
	/// -1 means no sub-instance is currently playing.
	/// </summary>
	private int _indexInstancePlayed = -1;
	
	// internal states
	private bool _inUse = false;
	public bool _pInUse{
		get{ return _inUse;}
	}
	
	// internal counting down to release
	private bool _returnOnFinish = true;
	public bool _pReturnOnFinish{
		set{ _returnOnFinish = value;}
	}
	
	// fx time control
	private float 	_timerLifeTime = 0f;
	private float 	_duration = DURATION_UNSET;
	public GameDefines.EFxType _pFxType{ get{ return _type;}
	}
	/// <summary>
	/// Computes the duration lazily on first access if Awake has not already done so.
	/// </summary>
	public float _pDuration{
		get{
			FindDuration();
			return _duration;}
	}
	
	/// <summary>
	/// The Contains check stops the same instance from taking a second id.
	/// </summary>
	void Awake()
	{
		if(!_fxs.Contains(this))
		{
			_fxs.Add(this);
			_idFx = NEXT_ID_ACTOR_FX++;
		}
		FindDuration();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Setting _test in the inspector fires one random variant; the _testing flag makes the
		// following shutdown skip returning the effect to the pool.
		if(_test && !_testing)
		{
			FireRandomFx();
			_test = false;
			_testing = true;
		}
			
		
		if(!_inUse)
			return;
		
		// Example: with a 2.0 duration the effect shuts down on the first frame on which the
		// accumulated deltaTime reaches 2.0. With a duration of 0 it shuts down on the first
		// Update after firing.
		_timerLifeTime += Time.deltaTime;
		if(_timerLifeTime >= _duration)
			ShutdownFx();
	}
		
	void FixedUpdate()
	{}
		
	void OnDestroy()
	{
		_fxs.Remove(this);
	}
	
	public void Initialise(){}
	
	public void FireRandomFx()
	{
		if(_fxSubInstances == null)
			return;
		
		if(_fxSubInstances.Length <= 0)
			return;
		
		_inUse = true;
		_timerLifeTime = 0f;
		
		// The integer overload of Random.Range excludes the upper bound, so the index is always a
		// valid array slot.
		_indexInstancePlayed = UnityEngine.Random.Range(0, _fxSubInstances.Length);
		// _inUse is already set, so even when a null slot is drawn, the lifetime timer still runs
		// and ShutdownFx still releases the instance.
		if(_fxSubInstances[_indexInstancePlayed] == null)
			return;
		
		// Impact effects are tinted with the active fighter colour for the matching side; all
		// other types keep their authored colours.
		if(_pFxType == GameDefines.EFxType.IMPACT_BAD)
			_fxSubInstances[_indexInstancePlayed].Fire( ManagerFight._pInstance.GetActiveFighterColour(EAllegiance.ENEMY) );
		else if(_pFxType == GameDefines.EFxType.IMPACT_GOOD)
			_fxSubInstances[_indexInstancePlayed].Fire( ManagerFight._pInstance.GetActiveFighterColour(EAllegiance.PLAYER) );
		else
			_fxSubInstances[_indexInstancePlayed].Fire();
		
		FireTypeSpecificSFX();
	}
	
	public void ShutdownFx()
	{
		_inUse = false;
		
		// The bounds check covers the -1 "nothing playing" case, for example a second shutdown
		// call.
		if(_fxSubInstances.Length > _indexInstancePlayed && _indexInstancePlayed >= 0
			&&	_fxSubInstances[_indexInstancePlayed] != null)
			_fxSubInstances[_indexInstancePlayed].Shutdown();
		_indexInstancePlayed = -1;
		
		if(_testing)
		{
			_testing = false;
			return;
		}
		
		// When _returnOnFinish is false, the object stays where it is and still counts as not in
		// use.
		if(_returnOnFinish)
		{
			if(PoolFx._pInstance == null)
				Destroy(gameObject);
			else
				PoolFx._pInstance.FreeInstance(_type, _pIdFx);
		}
	}
	
	public void FaceTowards( Vector3 pos )
	{
		if(_fxSubInstances == null)
			return;
		if(_fxSubInstances.Length <= 0)
			return;
		
		for(int i=0; i<_fxSubInstances.Length; i++)
		{
			// The loop stops at the first null sub-instance, so entries after it are not turned.
			if(_fxSubInstances[i] == null)
				return;
			_fxSubInstances[i].FaceTowards(pos);
		}
	}
	
	private void FindDuration()
	{
		if(_duration != DURATION_UNSET)
			return;
		// Resetting to 0 before the checks means an effect with no sub-instances gets a zero
		// duration rather than the sentinel.
		_duration = 0f;
		
		if(_fxSubInstances == null)
			return;
		if(_fxSubInstances.Length <= 0)
			return;
		
		// Takes the largest duration across sub-instances; for example 1.5 and 3.0 give 3.0. As in
		// FaceTowards, the scan ends at the first null entry.
		for(int i=0; i<_fxSubInstances.Length; i++)
		{
			if(_fxSubInstances[i] == null)
				return;
			if(_fxSubInstances[i].GetLongestFxDuration() > _duration)
				_duration = _fxSubInstances[i].GetLongestFxDuration();
		}
	}
	
	private void FireTypeSpecificSFX()
	{
		if(SFXTriggerManager.Instance == null)
			return;
		
		// Only the two text impact types play a sound, and GlobalDefines._pMarvel chooses which of
		// the two hit-text names is sent.
		switch( _pFxType )
		{
		case GameDefines.EFxType.TEXT_IMPACT:
		case GameDefines.EFxType.TEXT_IMPACT_BOOMER:
			SFXTriggerManager.Instance.Fire(
				GameDefines.GlobalDefines._pMarvel ? SFX_HIT_TEXT_MARVEL : SFX_HIT_TEXT_DC, null );
			break;
		}
	}
	
	void OnDrawGizmos()
	{}
}
