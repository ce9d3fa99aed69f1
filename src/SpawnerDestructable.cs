/*
 * Spawns destructibles at this object's position, one weighted pick at a time, taking them from
 * PoolDestructible. A new spawn happens only when no spawnee is active, no tutorial is running,
 * the nearest fighter is at least the minimum distance away and a random cooldown has run out.
 * RegisterSpawneeCreated and RegisterSpawneeDestroyed keep the active count. The spawnee is handed
 * this spawner in SetUpForUse, and the cooldown restarts when the count drops to zero.
 */
using UnityEngine;

using System.Collections.Generic;
using GameDefines;


public class SpawnerDestructable : MonoBehaviour 
{
	#region PUBLIC_MEMBERS:
	[System.Serializable]
	public struct RandomPickup
	{
		public float _weight;
		public EDestructibleType _type;
	}
	public List<RandomPickup> _spawnees;
	
	public bool _startWithSpawnee = true;
	
	public float _timeBetweenSpawnMin = 5.0f;
	public float _timeBetweenSpawnMax = 15.0f;
	
	public float _distToNearestFighterForSpawnMin = 3.0f;
	#endregion PUBLIC_MEMBERS
	
	
	#region PRIVATE_MEMBERS
	private int _numSpawneesActive = 0;
	/// <summary>
	/// Starts at the largest float, so the distance test passes until the first fighter check runs.
	/// </summary>
	private float _distToNearestFighter = float.MaxValue;

	private float _weightTotal = 0.0f;
	private float _timeTillNextSpawn = 0.0f;

	/// <summary>
	/// Fighter distance is sampled every 15 frames instead of every frame.
	/// </summary>
	private const int FRAMES_BETWEEN_FIGHTER_CHECKS = 15;
	private int _framesTillNextFighterUpdate = 0;
	#endregion PRIVATE_MEMBERS
	
	
	#region PROPERTIES
	private bool _pHasActiveSpawnee
	{
		get 
		{ 
			return (_numSpawneesActive > 0); 
		}
	}
	
	private bool _pIsAllowedToSpawn
	{
		get
		{
			return !GlobalDefines._pTutorialActive;
		}
	}
	
	private bool _pShouldSpawn
	{
		get 
		{
			if (_pIsAllowedToSpawn == false)
			{
				return false;
			}
			
			if (_pHasActiveSpawnee == true)
			{
				return false;
			}
			
			if (_distToNearestFighter < _distToNearestFighterForSpawnMin)
			{
				return false;
			}
			
			if (_timeTillNextSpawn > 0.0f)
			{
				return false;
			}
			
			return true;
		}
	}
	#endregion PROPERTIES
	
	
	#region POOL_MEMBERS
	private ActorDestructible _dummyDestruct = null;
	#endregion POOL_MEMBERS
	
	
	#region UNITY_FUNCTIONS
	void Awake()
	{
		if (_spawnees == null || _spawnees.Count <= 0)
		{
			Debug.LogWarning("SpawnerDestructable:Awake - spawner has no spawnees set, it will be removed: " + this.gameObject.name);
			Object.Destroy(this.gameObject);
			return;
		}

		// Walks backwards so RemoveAt does not shift entries still to be visited; only kept
		// entries add to the weight total.
		for (int i = _spawnees.Count - 1; i >= 0; i--)
		{
			if (_spawnees[i]._type >= EDestructibleType.NUM_DESTRUCTIBLES)
			{
				Debug.LogWarning("SpawnerDestructable:Awake - spawner has invalid types set: " + this.gameObject.name);
				_spawnees.RemoveAt(i);
				continue;
			}
			
			_weightTotal += _spawnees[i]._weight;
		}
	}
	
	void Start()
	{
		if (_startWithSpawnee && _pIsAllowedToSpawn)
		{
			SpawnSpawnee();
		}
		else
		{
			// With no starting spawnee this starts the cooldown. The count is clamped back to 0 so
			// it does not go negative.
			RegisterSpawneeDestroyed();
		}
	}
	
	void Update()
	{
		if (_pHasActiveSpawnee)
		{
			return;
		}

		_framesTillNextFighterUpdate -= 1;
		if (_framesTillNextFighterUpdate <= 0)
		{
			UpdateDistToNearestFighter();			
		}
		
		if (_timeTillNextSpawn > 0.0f)
		{
			_timeTillNextSpawn -= Time.deltaTime;
		}
		
		if (_pShouldSpawn)
		{
			SpawnSpawnee();
		}
	}
	#endregion
	
	
	#region PUBLIC_FUNCTIONS
	public void RegisterSpawneeCreated()
	{
		_numSpawneesActive += 1;
	}
	
	public void RegisterSpawneeDestroyed()
	{
		_numSpawneesActive -= 1;
		if (_numSpawneesActive <= 0)
		{
			_numSpawneesActive = 0;
			_timeTillNextSpawn = Random.Range(_timeBetweenSpawnMin, _timeBetweenSpawnMax);
			// A random start offset of 0 to 14 frames spreads the fighter checks of different
			// spawners across frames.
			_framesTillNextFighterUpdate = Random.Range(0, FRAMES_BETWEEN_FIGHTER_CHECKS);
		}
	}
	#endregion
	
	
	#region PRIVATE_FUNCTIONS
	private void UpdateDistToNearestFighter()
	{
		_framesTillNextFighterUpdate = FRAMES_BETWEEN_FIGHTER_CHECKS;
		
		if (ManagerFight._pInstance == null)
		{
			return;
		}
		
		_distToNearestFighter = ActorFighter.GetDistanceToNearestFighter(transform.position);
	}
	
	private void SpawnSpawnee()
	{
		if (_spawnees == null)
		{
			return;
		}
		
		float rand = UnityEngine.Random.Range(0.0f, _weightTotal);
		float totalTriedWeight = 0.0f;
		EDestructibleType foundType = EDestructibleType.NUM_DESTRUCTIBLES; 
		for (int i = 0; i < _spawnees.Count; i++)
		{
			totalTriedWeight += _spawnees[i]._weight;
			// Cumulative pick: with weights 1 and 3 the total is 4, and a roll of 2.5 passes 1,
			// then reaches 4, choosing the second entry.
			if (totalTriedWeight >= rand)
			{
				foundType = _spawnees[i]._type;
				break;
			}
		}
		
		if (foundType >= EDestructibleType.NUM_DESTRUCTIBLES)
		{
			Debug.LogWarning("SpawnerDestructable:SpawnSpawnee - valid type not found, needs code investigation: " + gameObject.name);
			return;
		}
				
		PoolDestructible._pInstance.GetInstance(foundType, out _dummyDestruct);
		if (_dummyDestruct == null)
		{
			return;
		}
		
		_dummyDestruct.SetUpForUse(this.transform.position, this);
		RegisterSpawneeCreated();
		_dummyDestruct = null;	
	}
	#endregion
}
