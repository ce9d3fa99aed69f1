using System.Collections.Generic;
using UnityEngine;
using GameDefines;


/// <summary>
/// Each FixedUpdate, checks registered fighters' hitboxes against each other. Collision shapes push
/// fighters apart, and attack shapes against defend shapes deal hits. It also resolves single
/// point-source hits on request.
/// </summary>
public class Referee : MonoBehaviour 
{
    private const float SPEED_COLLISION_RESOLVE = 2.0f;

    private List<ManagerHitbox> _fighters = new List<ManagerHitbox>();

	// Singleton
	private const string GAME_OBJECT_NAME_REFEREE = "xxxReferee";
	private static Referee _instance = null;
    /// <summary>
    /// Lazy singleton. Always creates a new object when _instance is null, without searching the
    /// scene for an existing one.
    /// </summary>
    public static Referee _pInstance
    {
        get
        {
			if (_instance == null)
			{
				// Add it automatically
				GameObject goReferee = new GameObject(GAME_OBJECT_NAME_REFEREE);

				if (goReferee != null)
				{				
					DontDestroyOnLoad(goReferee);
					
					_instance = goReferee.AddComponent<Referee>();

					// Force an escape just in case adding the component to the object failed
					if (_instance == null)
					{
						Object.Destroy(goReferee);
					}
				}
			}
			
			// If we failed, let us know
			if (_instance == null)
			{
				Debug.LogError("Referee._pInstance - Referee creation failed, Hits or collisions will work.");
			}

			return _instance;
        }
    }

    /// <summary>
    /// Spawns pickups coloured after the damaged fighter. Does nothing for a count of zero or less,
    /// or while the tutorial is before stage 6. Reading ManagerTutorial._pInstance here creates
    /// that object if needed.
    /// </summary>
    public static void SpawnPickUpsFromHit(int numberToSpawn, int idActorDamaged, ref Vector3 pos, ref Vector3 dir, float impulse)
    {
        // None to spawn
        if (numberToSpawn <= 0)
        {
            return;
        }

        // Respect tutorial state
        if (GlobalDefines._pTutorialActive &&
            ManagerTutorial._pInstance._pCurrentStage < ManagerTutorial.TUTORIAL_STAGE_TO_ALLOW_PICKUPS)
        {
            return;
        }

        ActorPickUp actor = null;

        for (int i = 0; i < numberToSpawn; i++)
        {
            // A null instance from the pool is skipped, so fewer than numberToSpawn pickups may
            // appear.
            PoolPickUp._pInstance.GetInstance(Referee.GetPickUpTypeFromColour(ManagerFight._pInstance.GetFighterColourFromIdActor(idActorDamaged)), out actor);

            if (actor != null)
            {
                actor.Teleport(pos, dir);
                actor._pDirection = dir;
                actor._pImpulse = impulse;

                // Set same allegiance as owner to aid healing, being immediately effected and not granting victor supers
                actor.AddExcludedCollector(idActorDamaged);

                actor.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Colours not listed fall back to the blue pickup.
    /// </summary>
    private static GameDefines.EPickupType GetPickUpTypeFromColour(GameDefines.EColour colour)
    {
        switch (colour)
        {
            case GameDefines.EColour.BLUE:
                return GameDefines.EPickupType.SPECIAL_BAR_BLUE;

            case GameDefines.EColour.GREEN:
                return GameDefines.EPickupType.SPECIAL_BAR_GREEN;

            case GameDefines.EColour.YELLOW:
                return GameDefines.EPickupType.SPECIAL_BAR_YELLOW;

            case GameDefines.EColour.RED:
                return GameDefines.EPickupType.SPECIAL_BAR_RED;

            case GameDefines.EColour.ORANGE:
                return GameDefines.EPickupType.SPECIAL_BAR_ORANGE;

            case GameDefines.EColour.PURPLE:
                return GameDefines.EPickupType.SPECIAL_BAR_PURPLE;

            default:
                return GameDefines.EPickupType.SPECIAL_BAR_BLUE;
        }
    }

    /// <summary>
    /// Runs in FixedUpdate, so Time.deltaTime read inside these checks is the fixed timestep.
    /// </summary>
    void FixedUpdate()
    {
        FixedUpdateInteractions();
    }

    public void RegisterFighter(ManagerHitbox fighterManagerHitbox)
    {
        if (fighterManagerHitbox == null)
        {
            return;
        }

        // Duplicates are ignored so each pair of fighters is compared only once.
        if (_fighters.Contains(fighterManagerHitbox))
        {
            return;
        }

        _fighters.Add(fighterManagerHitbox);
    }

    public void DeRegisterFighter(ManagerHitbox fighterManagerHitbox)
    {
        if (fighterManagerHitbox == null)
        {
            return;
        }

        if (!_fighters.Contains(fighterManagerHitbox))
        {
            return;
        }

        _fighters.Remove(fighterManagerHitbox);
    }

    // Remember existing point source, its caused issues between fights
    // Passing additional parameters instead, so can play with variations - eg. hawkeye arrows
    public bool RegisterPointSource(Vector3 pos, float radiusMaxEffect, float radiusMinEffect, float damageAmount, float impulse, int pickUpDrop, int damageType, int idActorOwner, EAllegiance allegiance)
    {
        // After this step the min radius is never smaller than the max radius. Falloff only
        // applies when the min is strictly larger, e.g. max 0.11 and min 0.21.
        if (radiusMinEffect < radiusMaxEffect)
        {
            // Do not allow effect to be active outside the maximum radius
            radiusMinEffect = radiusMaxEffect;
        }

        float radiusForTestsCompute = radiusMaxEffect;
        bool bufferedEffects = false;

        if (radiusMinEffect > radiusMaxEffect)
        {
            // Use the larger radius as the size of all danger shpaes, buffer effects later
            radiusForTestsCompute = radiusMinEffect;
            bufferedEffects = true;
        }

        // Prepare squared radius for checks versus defense shapes
        radiusMaxEffect *= radiusMaxEffect;
        radiusMinEffect *= radiusMinEffect;

        // Ignore
        if (_fighters == null)
        {
            return false;
        }

        // Ignore
        if (_fighters.Count <= 0)
        {
            return false;
        }

        // Loop through all
        for (int fighters = 0; fighters < _fighters.Count; fighters++)
        {
            // Ignore
            if (_fighters[fighters] == null)
            {
                continue;
            }

            // Ignore if not fighting
            if (!_fighters[fighters]._pIsFighting)
            {
                continue;
            }

			// May add setting to ignore the allegiance being affected later
            if (_fighters[fighters]._pAllegiance == allegiance)
            {
                continue;
            }

			// Ignore if attempting to hit self
			// Add setting to ignore this condition if need be later
            if (_fighters[fighters]._pOwnerActorId == idActorOwner)
            {
                continue;
            }

            // Ignore
            if (_fighters[fighters]._boxDefend == null)
            {
                continue;
            }

            // Ignore
            if (_fighters[fighters]._boxDefend.Count <= 0)
            {
                continue;
            }

            float dsq = 0;
            float rsq = 0;
            Vector3 tempV3 = new Vector3();
            Vector3 dIn = new Vector3();
            Vector3 pT = new Vector3();

            // Loop through all its boxes
            for (int boxes = 0; boxes < _fighters[fighters]._boxDefend.Count; boxes++)
            {
                // Ignore
                if (_fighters[fighters]._boxDefend[boxes] == null)
                {
                    continue;
                }

                dIn = _fighters[fighters]._boxDefend[boxes]._centre.position - pos;

                // Get dist sq between effect centre and actor defend shape
                dsq = dIn.sqrMagnitude;

                // Adjust for hitbox with
                rsq = _fighters[fighters]._boxDefend[boxes]._radius + radiusForTestsCompute;
                // Overlap test without a square root, e.g. box radius 0.2 plus 0.11 gives 0.31, so
                // rsq is 0.0961.
                rsq *= rsq;

                // Register hit
                if (dsq < rsq)
                {
                    // Get point half way between the effect's centre and hitbox's centre
                    pT = pos + dIn * 0.5f;

                    // Project onto xz plane
                    dIn.y = 0;

                    // Normalise
                    dIn.Normalize();

                    // Normalize gives zero for a zero or near-zero vector, such as a box directly
                    // above or below the source, so a fixed direction is used instead.
                    if (dIn == Vector3.zero)
                    {
                        dIn = Vector3.forward;
                    }

                    // Modify effect attributes by distance from point source if necessary
                    if (bufferedEffects)
                    {
                        // If within the ideal radius, allow the effect normally

                        // If outside the ideal radius but within the increased danger radius, scale scale the effect,
                        // using the ideal radius as the max and the outer radius as the min

                        // Else leave multiplier at 0
                        // Dont bother with a switch, If statement skipps through with no lookup table acess required
                        if (dsq > radiusMaxEffect)
                        {
                            float mult = 1.0f;

                            // Falloff is linear in squared distance. With max 0.11 (0.0121), min
                            // 0.21 (0.0441) and dsq 0.0281, mult = 1 - 0.016/0.032 = 0.5. Because
                            // rsq also adds the box radius, dsq can exceed the min radius squared,
                            // and Max clamps that case to 0.
                            mult = Mathf.Max(0f, 1.0f - (dsq - radiusMaxEffect) / (radiusMinEffect - radiusMaxEffect));

                            damageAmount *= mult;
                            impulse *= mult;
                            // The cast truncates, e.g. 3 pickups at 0.5 give 1.
                            pickUpDrop = (int)(pickUpDrop * mult);
                        }
                    }

                    // Spawn some pickups for the point source
                    if (pickUpDrop > 0 &&
                        _fighters[fighters]._boxDefend[boxes]._centre != null)
                    {
                        tempV3 = _fighters[fighters]._boxDefend[boxes]._centre.position;
                        Referee.SpawnPickUpsFromHit(pickUpDrop, _fighters[fighters]._pOwnerActorId, ref tempV3, ref dIn, impulse);
                    }

                    // Play sfx for fighter victim
                    if (_fighters[fighters]._pManagerSound != null)
                    {
                        _fighters[fighters]._pManagerSound.OnHitByPointSource();
                    }

                    // Inform defending actor it was struck by assuming OnDefensiveBoxHit() is a generic funciton
                    // In otherwords, make sure ActorFighter can respond to being hit by baseline damage (in theory it should be able to)
                    _fighters[fighters].OnDefensiveBoxHit(idActorOwner, damageType, damageAmount, impulse, pT, dIn);

                    // Stops at the first box hit, so one point source strikes at most one fighter
                    // once. Fighters later in the list are not checked.
                    return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Each unordered pair is visited once, since competitors start after fighters. Attacks are
    /// then checked in both directions.
    /// </summary>
    private void FixedUpdateInteractions()
    {
        // Ignore
        if (_fighters == null)
        {
            return;
        }

        // Ignore
        if (_fighters.Count <= 0)
        {
            return;
        }

        // Loop through all
        for (int fighters = 0; fighters < _fighters.Count; fighters++)
        {
            // Ignore
            if (_fighters[fighters] == null)
            {
                continue;
            }

            // Ignore if not fighting
            if (!_fighters[fighters]._pIsFighting)
            {
                continue;
            }

            // Compare to competitors
            for (int competitors = fighters + 1; competitors < _fighters.Count; competitors++)
            {
                // Ignore
                if (_fighters[competitors] == null)
                {
                    continue;
                }

                // Ignore if not fighting
                if (!_fighters[competitors]._pIsFighting)
                {
                    continue;
                }

                _dummy1 = _fighters[fighters];
                _dummy2 = _fighters[competitors];

                // Check for attack colliding with defend, then dply damage, nudge to judder room and animate
                CompareCollisionObjects(ref _dummy1, ref _dummy2);
                CompareAttackObjects(ref _dummy1, ref _dummy2);
                CompareAttackObjects(ref _dummy2, ref _dummy1);
            }
        }
    }

    private ManagerHitbox _dummy1;
    private ManagerHitbox _dummy2;

    // Nudges actors but doesn't deal damage
    private void CompareCollisionObjects(ref ManagerHitbox left, ref ManagerHitbox right)
    {
        // Ignore
        if (left == null)
        {
            return;
        }

        // Ignore
        if (right == null)
        {
            return;
        }

        if (!left._pIsFighting)
        {
            return;
        }

        if (!right._pIsFighting)
        {
            return;
        }

        // Ignore
        if (left._boxCollision == null)
        {
            return;
        }

        // Ignore
        if (right._boxCollision == null)
        {
            return;
        }

        // Ignore
        if (left._boxCollision.Count <= 0)
        {
            return;
        }

        // Ignore
        if (right._boxCollision.Count <= 0)
        {
            return;
        }

        float dist = 0;
        float minDist = 0;
        float bounce = 0;

        Vector3 dummy = new Vector3();

        // Loop through all hitboxes
        for (int lhs=0; lhs < left._boxCollision.Count; lhs++)
        {
            for (int rhs = 0; rhs < right._boxCollision.Count; rhs++)
            {
                // Ignore
                if (left._boxCollision[lhs] == null)
                {
                    continue;
                }

                // Ignore
                if (right._boxCollision[rhs] == null)
                {
                    continue;
                }

                dummy = right._boxCollision[rhs]._centre.position - left._boxCollision[lhs]._centre.position;

                // dist between hitboxes
                dist = dummy.magnitude;

                // Two actors are too close together
                minDist = right._boxCollision[rhs]._radius + left._boxCollision[lhs]._radius;

                // Normalise vector
                dummy.Normalize();

                // Nudge, do not constantly nudge
                if (dist < minDist)
                {
                    // Each side moves half the overlap scaled by speed and timestep. An overlap of
                    // 0.2 with a 0.02 step moves each side 0.1 × 0.04 = 0.004, in opposite
                    // directions. Coincident centres normalise to zero and are not pushed.
                    bounce = (minDist - dist) * 0.5f;

                    right._pCollisionVector += dummy * bounce * (SPEED_COLLISION_RESOLVE * Time.deltaTime);
                    left._pCollisionVector += dummy * -bounce * (SPEED_COLLISION_RESOLVE * Time.deltaTime);
                }
            }
        }
    }

    // Will deal damage but will not neccessarily nudge
    private void CompareAttackObjects(ref ManagerHitbox attacker, ref ManagerHitbox attackee)
    {
        // Ignore
        if (attacker == null)
        {
            return;
        }

        // Ignore
        if (attackee == null)
        {
            return;
        }

        // Ignore
        if (!attacker._pIsFighting)
        {
            return;
        }

        // Ignore
        if (!attackee._pIsFighting)
        {
            return;
        }

        // Ignore
        if (!attacker._pIsAttacking)
        {
            return;
        }

        // Ignore
        if (attacker._boxAttack == null)
        {
            return;
        }

        // Ignore
        if (attackee._boxDefend == null)
        {
            return;
        }

        // Ignore
        if (attacker._boxAttack.Count <= 0)
        {
            return;
        }

        // Ignore
        if (attackee._boxDefend.Count <= 0)
        {
            return;
        }

        float distSqr = 0;
        float minDistSqr = 0;

        Vector3 dummy = new Vector3();
        Vector3 pT = new Vector3();

        // Loop through all hitboxes
        for (int att = 0; att < attacker._boxAttack.Count; att++)
        {
            for (int def = 0; def < attackee._boxDefend.Count; def++)
            {
                // Ignore
                if (attacker._boxAttack[att] == null)
                {
                    continue;
                }

                // Ignore
                if (attackee._boxDefend[def] == null)
                {
                    continue;
                }

                // Compared in squared distance to avoid a square root.
                dummy = attackee._boxDefend[def]._centre.position - attacker._boxAttack[att]._centre.position;

                // dist between hitboxes
                distSqr = dummy.sqrMagnitude;

                // Two actors can possibly hit each other
                minDistSqr = attackee._boxDefend[def]._radius + attacker._boxAttack[att]._radius;
                minDistSqr *= minDistSqr;

                // Hit
                if (distSqr < minDistSqr)
                {
                    // Get point half way between the effect's centre and hitbox's centre
                    pT = attacker._boxAttack[att]._centre.position + dummy * 0.5f;

                    // Project onto xz plane
                    dummy.y = 0;

                    // Normalise to get direction
                    dummy.Normalize();

                    // Sidestep error if 2 hitpoints directly overlap
                    if (dummy == Vector3.zero)
                    {
                        dummy = Vector3.forward;
                    }

                    // Spawn some pickups for the hit from the fighter being hit
                    if (attacker._pNumPickUpDrop > 0)
                    {
                        // Pickups take the attackee's colour, spawn at the contact point and use
                        // the attacker's impulse.
                        Referee.SpawnPickUpsFromHit(attacker._pNumPickUpDrop, attackee._pOwnerActorId, ref pT, ref dummy, attacker._pImpulseDealing);
                    }

                    // Inform all particpants and actors
                    // Assumption is that OnDefensiveBoxHit covers quite general case, OnAttackBoxConnected only has a couple of general cases
                    // Aside from these funcitons, only OnDefensiveBoxHit will be called by the Referee before information is passed back to ActorFighters
                    attackee.OnDefensiveBoxHit(attacker._pOwnerActorId, attacker._pDamageType, attacker._pDamageDealing, attacker._pImpulseDealing, pT, dummy);
                    attacker.OnAttackBoxConnected(attackee._pOwnerActorId, pT, dummy);

                    // Play sfx
                    if (attackee._pManagerSound != null)
                    {
                        if (attacker._pHasWeaponMelee)
                        {
                            attackee._pManagerSound.OnHitByWeaponMelee(attacker._pWeaponType);
                        }
                        else
                        {
                            attackee._pManagerSound.OnHitByOtherFighter(GlobalDefines.IsCharacterMetal(attacker._pFighterType), attacker._boxAttack[att]._pAttackSubType == EAttackBoxSubType.HAND);
                        }
                    }

                    // Returns after the first overlapping pair of boxes, so one attacker lands at
                    // most one hit on one attackee per call.
                    return;
                }
            }
        }
    }
}
