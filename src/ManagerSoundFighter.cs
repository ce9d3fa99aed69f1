/*
 * Plays impact and action sound cues for one fighter through `SFXTriggerManager`. The chosen cue
 * depends on how the fighter was hit and on whether its own character type is metal. The owner
 * must be assigned through `_pOwnerActorFighter`, since every method returns without sound until
 * then. Fighter and point-source impact names are built by joining a prefix, an enum name and a
 * material suffix. Weapon impacts come from a table, and `PlaySfx` remembers the returned
 * `AudioSource` per sound so the same sound does not overlap itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class ManagerSoundFighter : MonoBehaviour
{
  /// <summary>
  /// Column indices into `WEAPON_GROUPS`: 0 for a flesh owner, 1 for a metal one.
  /// </summary>
  const int INDEX_FLESH = 0;
  const int INDEX_METAL = 1;

  ActorFighter _ownerActorFighter;

  const string PRE_IMPACT = "IMPACT_";
  const string SUF_FLESH = "_FLESH";
  const string SUF_METAL = "_METAL";

  /// <summary>
  /// Last source returned for each sound instance, checked by `PlaySfx` to avoid restarting a sound
  /// that is still playing.
  /// </summary>
  Dictionary<GameDefines.ESfxInstance, AudioSource> _audioSources;

  // Adding weapons? Copy existing line and add name of cue that represents a melee hit to
  // a flesh and metal character respectively.
  // If you add a new entry, make sure it matches the order of GameDefines.EWeaponType
  // and that this table will need to be updated when new types are added.
  readonly string[,] WEAPON_GROUPS = new string[,]
  {
    { "IMPACT_FISH",               "IMPACT_FISH" },               // EWeaponType.FISH_BLUE_MESH_LARGE
    { "IMPACT_FISH",               "IMPACT_FISH" },               // EWeaponType.FISH_BLUE_MESH_MEDIUM
    { "IMPACT_FLOWERS_FLESH",      "IMPACT_FLOWERS_METAL" },      // EWeaponType.FLOWER_BREATH
    { "IMPACT_PAN_FLESH",          "IMPACT_PAN_METAL" },          // EWeaponType.KITCHEN_PAN
    { "IMPACT_HAMMER_FLESH",       "IMPACT_HAMMER_METAL" },       // EWeaponType.HAMMER_LARGE
    { "IMPACT_MALLET_FLESH",       "IMPACT_MALLET_METAL" },       // EWeaponType.MARLET_MEDIUM
    { "IMPACT_UMBRELLA_FLESH",     "IMPACT_UMBRELLA_METAL" },     // EWeaponType.UMBRELLA_SMALL
    { "IMPACT_FISH",               "IMPACT_FISH" },               // EWeaponType.FISH_TOY_FACE
    { "IMPACT_SPEAR_FLESH",        "IMPACT_SPEAR_METAL" },        // EWeaponType.SPEAR_MEDIUM
    { "IMPACT_WALKIE_FLESH",       "IMPACT_WALKIE_METAL" },       // EWeaponType.WALKIE_TALKIE
    { "IMPACT_HAMMER_FLESH",       "IMPACT_HAMMER_METAL" },       // EWeaponType.HAMMER_BRAKE
    { "IMPACT_MALLET_FLESH",       "IMPACT_MALLET_METAL" },       // EWeaponType.MALLET_BRAKE
    { "IMPACT_MALLET_FLESH",       "IMPACT_MALLET_METAL" },       // EWeaponType.MALLET_HAMMER
    { "IMPACT_MALLET_FLESH",       "IMPACT_MALLET_METAL" },       // EWeaponType.MALLET_SCISSORS
    { "IMPACT_MALLET_FLESH",       "IMPACT_MALLET_METAL" },       // EWeaponType.MALLET_URINAL_CURVED
    { "IMPACT_MALLET_FLESH",       "IMPACT_MALLET_METAL" },       // EWeaponType.MALLET_URINAL_FLAT
    { "IMPACT_AXE_FLESH",          "IMPACT_AXE_METAL" },          // EWeaponType.AXE
    { "IMPACT_SPEAR_FLESH",        "IMPACT_SPEAR_METAL" },        // EWeaponType.SPEAR_MECH_LIMB
    { "IMPACT_SPEAR_FLESH",        "IMPACT_SPEAR_METAL" },        // EWeaponType.SPEAR_MECH_GLASS
    { "IMPACT_MALLET_FLESH",       "IMPACT_MALLET_METAL" }        // EWeaponType.TRASH_LID
  };

  /// <summary>
  /// Write-only; nothing plays until it is set.
  /// </summary>
  public ActorFighter _pOwnerActorFighter{ set{ _ownerActorFighter = value; } }

  void Awake()
  {
    _audioSources = new Dictionary<GameDefines.ESfxInstance, AudioSource>( 7 );
  }

  // Update is called once per frame
  void Update ()
  {

  }

  /// <summary>
  /// The hit kind comes from the attacker's material, and the suffix from the owner's. A metal
  /// attacker punching a flesh owner fires "IMPACT_METAL_PUNCHED_FLESH".
  /// </summary>
  public void OnHitByOtherFighter( bool theyAreMetal, bool punched )
  {
    if( _ownerActorFighter == null )
      return;

    if( SFXTriggerManager.Instance == null )
      return;

    // Only a starting value; every branch below assigns it.
    GameDefines.ESfxInstance instance = GameDefines.ESfxInstance.FLESH_PUNCHED;
    string cue = PRE_IMPACT;
    
    if( theyAreMetal )
    {
      if( punched )
      {
        instance = GameDefines.ESfxInstance.METAL_PUNCHED;
      }
      else
      {
        instance = GameDefines.ESfxInstance.METAL_KICKED;
      }
    }
    else
    {
      if( punched )
      {
        instance = GameDefines.ESfxInstance.FLESH_PUNCHED;
      }
      else
      {
        instance = GameDefines.ESfxInstance.FLESH_KICKED;
      }
    }

    cue += instance.ToString();
    cue += ( GameDefines.GlobalDefines.IsCharacterMetal( _ownerActorFighter._pTypeFighter ) ? SUF_METAL : SUF_FLESH );

    SFXTriggerManager.Instance.Fire( cue, null );
  }

  public void OnHitByWeaponMelee( GameDefines.EWeaponType type )
  {
    if( _ownerActorFighter == null )
      return;

    if( SFXTriggerManager.Instance == null )
      return;

    // Guards the table's row range; the row is the enum's integer value.
    if( type >= GameDefines.EWeaponType.NUM_WEAPONS )
      return;

    int characterMetalIndex = ( GameDefines.GlobalDefines.IsCharacterMetal( _ownerActorFighter._pTypeFighter ) ) ? INDEX_METAL : INDEX_FLESH;

    // A metal owner hit by a `KITCHEN_PAN` (row 3) fires "IMPACT_PAN_METAL".
    SFXTriggerManager.Instance.Fire( WEAPON_GROUPS[(int)type, characterMetalIndex], null );
  }

  public void OnHitByPointSource()
  {
    if( _ownerActorFighter == null )
      return;

    if( SFXTriggerManager.Instance == null )
      return;

    // Point sources always reuse the kicked cue, e.g. "IMPACT_FLESH_KICKED_FLESH" for a flesh
    // owner.
    string cue = PRE_IMPACT + GameDefines.ESfxInstance.FLESH_KICKED.ToString();
    cue += ( GameDefines.GlobalDefines.IsCharacterMetal( _ownerActorFighter._pTypeFighter ) ? SUF_METAL : SUF_FLESH );

    SFXTriggerManager.Instance.Fire( cue, null );
  }

  // These map to cues, which need per-character suffixes
  public void PlaySfx( GameDefines.ESfxInstance instance )
  {
    if( _ownerActorFighter == null )
      return;

    if( SFXTriggerManager.Instance != null )
    {
      // Skips the request while the previous source for this instance is still playing; a missing
      // or null source lets it play.
      if( (_audioSources.ContainsKey( instance ) && _audioSources[instance] != null && _audioSources[instance].isPlaying) == true )
        return;
      
      // Cue name is the instance's enum name, an underscore and the owner type's suffix from
      // `_fighters`. The source returned by `Fire` is stored for the overlap check above.
      _audioSources[instance] = SFXTriggerManager.Instance.Fire( instance + "_" + GameDefines.GlobalDefines._fighters[(int)_ownerActorFighter._pTypeFighter]._sfxSubTypeSuffix, null );
    }
  }
}
