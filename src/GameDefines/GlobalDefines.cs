using UnityEngine;

namespace GameDefines
{
	// Game-wide constants, the fighter table, animator hashes and the state shared between the screens and the fight.
	public static class GlobalDefines
	{
		public const float DEG_2_RAD = 0.017453292f;
		public const int NUM_FIGHTERS_PER_TEAM = 3;

		public const string _cEmptyString = "";
		public const string _cInvalidString = "INVALID";
		public const string _cUnityPrefabSuffix_Clone = "(Clone)";

		public static readonly Color COLOR_ENABLED = Color.white;
		public static readonly Color COLOR_DISABLED = Color.gray;

		#region Animator

		public const int ANIM_LAYERINDEX_BASE = 0;

		// parameters of the fighter animator controller
		public static readonly int ANIM_PARAM_BOOL_AIRCRUMPLE = Animator.StringToHash("AirCrumple");
		public static readonly int ANIM_PARAM_BOOL_AIRHIT = Animator.StringToHash("AirHit");
		public static readonly int ANIM_PARAM_BOOL_ATTACKCHARGE = Animator.StringToHash("AttackCharge");
		public static readonly int ANIM_PARAM_BOOL_CRUMPLE = Animator.StringToHash("Crumple");
		public static readonly int ANIM_PARAM_BOOL_DEATH = Animator.StringToHash("Death");
		public static readonly int ANIM_PARAM_BOOL_FIRE_GUN = Animator.StringToHash("FireGun");
		public static readonly int ANIM_PARAM_BOOL_FIRE_GUN_ORI = Animator.StringToHash("FireGunOri");
		public static readonly int ANIM_PARAM_BOOL_FLINCH = Animator.StringToHash("Flinch");
		public static readonly int ANIM_PARAM_BOOL_HOPSTAND = Animator.StringToHash("HopStand");
		public static readonly int ANIM_PARAM_BOOL_IMPACT = Animator.StringToHash("Impact");
		public static readonly int ANIM_PARAM_BOOL_JUMP = Animator.StringToHash("Jump");
		public static readonly int ANIM_PARAM_BOOL_LAND = Animator.StringToHash("Land");
		public static readonly int ANIM_PARAM_BOOL_MELEE_SWING = Animator.StringToHash("MeleeSwing");
		public static readonly int ANIM_PARAM_BOOL_ROLL = Animator.StringToHash("Roll");
		public static readonly int ANIM_PARAM_BOOL_SWAP_IN = Animator.StringToHash("SwapIn");
		public static readonly int ANIM_PARAM_BOOL_SWAP_OUT = Animator.StringToHash("SwapOut");
		public static readonly int ANIM_PARAM_FLOAT_DAMAGE_DIR = Animator.StringToHash("DamageDir");
		public static readonly int ANIM_PARAM_FLOAT_DIRECTION = Animator.StringToHash("Direction");
		public static readonly int ANIM_PARAM_FLOAT_LOOKHORIZ = Animator.StringToHash("LookHoriz");
		public static readonly int ANIM_PARAM_FLOAT_LOOKVERT = Animator.StringToHash("LookVert");
		public static readonly int ANIM_PARAM_FLOAT_MOVEFRWRD = Animator.StringToHash("MoveFrwrd");
		public static readonly int ANIM_PARAM_FLOAT_MOVERIGHT = Animator.StringToHash("MoveRight");
		public static readonly int ANIM_PARAM_FLOAT_SPEED = Animator.StringToHash("Speed");
		public static readonly int ANIM_PARAM_INT_ATTACK = Animator.StringToHash("Attack");
		public static readonly int ANIM_PARAM_INT_CHARGE_TYPE = Animator.StringToHash("ChargeType");

		// states of the base layer ("Layer.State"); the attack chain states are looked up by MoveAttackNormal
		public static readonly int ANIM_STATE_BASE_ATTACKCHARGE_LASER_EYES = Animator.StringToHash("Base Layer.AttackChargeLaserEyes");
		public static readonly int ANIM_STATE_BASE_ATTACKCHARGE_ORIENT = Animator.StringToHash("Base Layer.AttackChargeOrient");
		public static readonly int ANIM_STATE_BASE_ATTACKCHARGE_PROJECTILE = Animator.StringToHash("Base Layer.AttackChargeProjectile");
		public static readonly int ANIM_STATE_BASE_ATTACKCHARGE_SMASH = Animator.StringToHash("Base Layer.AttackChargeSmash");
		public static readonly int ANIM_STATE_BASE_ATTACKCHARGE_THROW = Animator.StringToHash("Base Layer.AttackChargeThrow");
		public static readonly int ANIM_STATE_BASE_ATTACKSHOOT_FIRE = Animator.StringToHash("Base Layer.AttackShootFire");
		public static readonly int ANIM_STATE_BASE_ATTACKSHOOT_ORIENT = Animator.StringToHash("Base Layer.AttackShootOrient");
		public static readonly int ANIM_STATE_BASE_ATTACKWEAPON = Animator.StringToHash("Base Layer.AttackWeapon");
		public static readonly int ANIM_STATE_BASE_CRUMPLE_STAND = Animator.StringToHash("Base Layer.CrumpleStand");
		public static readonly int ANIM_STATE_BASE_DEATH_INTO = Animator.StringToHash("Base Layer.DeathInto");
		public static readonly int ANIM_STATE_BASE_DEATH_LAND = Animator.StringToHash("Base Layer.DeathLand");
		public static readonly int ANIM_STATE_BASE_HOPSTART = Animator.StringToHash("Base Layer.HopStart");
		public static readonly int ANIM_STATE_BASE_IMPACTS = Animator.StringToHash("Base Layer.Impacts");
		public static readonly int ANIM_STATE_BASE_JUMP = Animator.StringToHash("Base Layer.Jump");
		public static readonly int ANIM_STATE_BASE_JUMP_INTO = Animator.StringToHash("Base Layer.JumpInto");
		public static readonly int ANIM_STATE_BASE_JUMP_LAND = Animator.StringToHash("Base Layer.JumpLand");
		public static readonly int ANIM_STATE_BASE_JUMP_ROLL = Animator.StringToHash("Base Layer.JumpRoll");
		public static readonly int ANIM_STATE_BASE_MOVEMENT = Animator.StringToHash("Base Layer.Movement");
		public static readonly int ANIM_STATE_BASE_POSE = Animator.StringToHash("Base Layer.Pose");
		public static readonly int ANIM_STATE_BASE_SWAP_IN = Animator.StringToHash("Base Layer.SwapIn");

		#endregion

		#region Moves

		// the moves that ManagerHitbox plays when a fighter is hit
		public const uint NAME_MOVE_CRUMPLE_HASH = MoveCrumple.MOVE_STATIC_HASH;
		public const uint NAME_MOVE_CRUMPLE_DEATH_HASH = MoveDeath.MOVE_STATIC_HASH;
		public const uint NAME_MOVE_GRIEF_HASH = MoveImpact.MOVE_STATIC_HASH;

		// the moves that ManagerFight plays when the active fighter leaves (idle off the arena) and the next one comes in
		public enum AnimationIds : uint
		{
			STD_CHARACTER_IDLE = MoveSwapOut.MOVE_STATIC_HASH,
			STD_CHARACTER_SPAWN = MoveSwapIn.MOVE_STATIC_HASH
		}

		#endregion

		#region Fighters

		private const bool DC = false, MARVEL = true;
		private const bool HERO = true, VILLAIN = false;
		private const bool OWN_PANEL = true, COSTUME = false;
		private const bool MINIFIG = false, BIGFIG = true;

		// sound cue suffixes, one per kind of voice and body
		private const string SFX_MALE = "MALE";
		private const string SFX_FEMALE = "FEMALE";
		private const string SFX_METAL = "METAL";
		private const string SFX_BIGFIG = "BIGFIG";

		// Releases: 1 is the first release of each game, 2 the update that added BATMAN_SPACE and WARMACHINE (and the
		// release 2 pick-ups of ActorPickUp). Everything up to the latest release is playable.
		private const int RELEASE_LATEST = 2;

		// One row per EFighters value, in enum order (index = (int)fighter).
		// Resources paths: prefab "Fighters/Fighter_<TYPE>", jumper "Jumpers/Jumper_<TYPE>",
		// data "Data/Fighters/DataFighter_<TYPE>"; the special move's text is "SpecialMove.<ESpecialAttackType>".
		public static FighterDetails[] _fighters =
		{
			Fighter(EFighters.DEV_FIGHTER_MINIFIG,	DC,		HERO,		1, COSTUME,		MINIFIG,	ESpecialAttackType.DEV,							3, 3, 3, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.DEV_FIGHTER_LARGEFIG,	DC,		VILLAIN,	1, COSTUME,		BIGFIG,		ESpecialAttackType.DEV,							5, 1, 5, SFX_BIGFIG,	EFighters.NUM_FIGHTERS),

			Fighter(EFighters.AQUAMAN,				DC,		HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.MISSILE_WATER,				3, 3, 4, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.BATMAN,				DC,		HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.BOOMER_BATERANG,				3, 4, 3, SFX_MALE,		EFighters.BATMAN_SPACE),
			Fighter(EFighters.BEASTBOY,				DC,		HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.BOOMER_DASH_GREENPURPLE,		2, 4, 3, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.BLACK_MANTA,			DC,		VILLAIN,	1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.LASER_SINGLE_FAST_RED,		3, 3, 3, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.CAPTAIN_COLD,			DC,		VILLAIN,	1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.MISSILE_ICICLES,				3, 2, 3, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.CYBORG,				DC,		HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.MISSILE_BLUERED,				4, 2, 4, SFX_METAL,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.FLASH,				DC,		HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.BOOMER_DASH_REDYELLOW,		2, 5, 2, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.GREEN_LANTERN,		DC,		HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.MISSILE_GREEN_ENERGY,		4, 3, 3, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.JOKER,				DC,		VILLAIN,	1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.MISSILE_BOMB,				2, 3, 2, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.SINESTRO,				DC,		VILLAIN,	1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.MISSILE_YELLOW_ENERGY,		4, 3, 3, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.SUPERMAN,				DC,		HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.LASER_DOUBLE_RED,			5, 4, 5, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.WONDERWOMAN,			DC,		HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.BOOMER_DASH_REDWHITEBLUE,	4, 4, 4, SFX_FEMALE,	EFighters.NUM_FIGHTERS),

			Fighter(EFighters.DARKSEID,				DC,		VILLAIN,	1, OWN_PANEL,	BIGFIG,		ESpecialAttackType.LASER_MASSIVE_COLUMN_RED,	5, 2, 5, SFX_BIGFIG,	EFighters.NUM_FIGHTERS),
			Fighter(EFighters.GRODD,				DC,		VILLAIN,	1, OWN_PANEL,	BIGFIG,		ESpecialAttackType.GROUND_SMASH_GRODD,			5, 2, 4, SFX_BIGFIG,	EFighters.NUM_FIGHTERS),

			Fighter(EFighters.BARON_VON,			MARVEL,	VILLAIN,	1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.MISSILE_PURPLEBEIGE,			3, 2, 3, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.BLACK_WIDOW,			MARVEL,	HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.MISSILE_BLACKBLUE,			2, 5, 2, SFX_FEMALE,	EFighters.NUM_FIGHTERS),
			Fighter(EFighters.CAPTAIN_USA,			MARVEL,	HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.BOOMER_SHIELD,				3, 4, 4, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.HAWKEYE,				MARVEL,	HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.MISSILE_ARROWS,				2, 4, 3, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.HYDRA,				MARVEL,	VILLAIN,	1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.MISSILE_BOMB,				2, 3, 2, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.IRONMAN,				MARVEL,	HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.MISSILE_REDBROWN,			4, 3, 4, SFX_METAL,		EFighters.WARMACHINE),
			Fighter(EFighters.LOKI,					MARVEL,	VILLAIN,	1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.BOOMER_GREEN_ENERGY,			3, 3, 3, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.QUICKSILVER,			MARVEL,	HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.BOOMER_DASH_BLUEWHITE,		2, 5, 2, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.SCARLET,				MARVEL,	HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.MISSILE_RED_ENERGY,			4, 3, 2, SFX_FEMALE,	EFighters.NUM_FIGHTERS),
			Fighter(EFighters.THOR,					MARVEL,	HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.LIGHTNING_BLUE,				5, 3, 4, SFX_MALE,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.ULTRON_PRIME,			MARVEL,	VILLAIN,	1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.LASER_MASSIVE_COLUMN_RED,	4, 2, 4, SFX_METAL,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.ULTRON_VIBRANIUM,		MARVEL,	VILLAIN,	1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.LIGHTNING_RED,				5, 2, 5, SFX_METAL,		EFighters.NUM_FIGHTERS),
			Fighter(EFighters.VISION,				MARVEL,	HERO,		1, OWN_PANEL,	MINIFIG,	ESpecialAttackType.LASER_SINGLE_FAST_YELLOW,	4, 3, 4, SFX_METAL,		EFighters.NUM_FIGHTERS),

			Fighter(EFighters.HULK,					MARVEL,	HERO,		1, OWN_PANEL,	BIGFIG,		ESpecialAttackType.GROUND_SMASH_HULK,			5, 2, 5, SFX_BIGFIG,	EFighters.NUM_FIGHTERS),

			Fighter(EFighters.BATMAN_SPACE,			DC,		HERO,		2, COSTUME,		MINIFIG,	ESpecialAttackType.BOOMER_BATERANG,				3, 4, 3, SFX_MALE,		EFighters.BATMAN),

			Fighter(EFighters.WARMACHINE,			MARVEL,	HERO,		2, COSTUME,		MINIFIG,	ESpecialAttackType.LASER_DOUBLE_YELLOW,			4, 2, 5, SFX_METAL,		EFighters.IRONMAN),
		};

		private static FighterDetails Fighter(EFighters type, bool marvel, bool hero, int releaseId, bool hasOwnSelectPanel, bool isBigFig,
			ESpecialAttackType specialAttackType, int strength, int speed, int life, string sfxSubTypeSuffix, EFighters swapType)
		{
			FighterDetails details = new FighterDetails();
			details._type = type;
			details._marvel = marvel;
			details._hero = hero;
			details._releaseId = releaseId;
			details._hasOwnSelectPanel = hasOwnSelectPanel;
			details._isBigFig = isBigFig;
			details._specialAttackType = specialAttackType;
			details._localisationIdSpecialMove = specialAttackType.ToString();
			details._statStrength = strength;
			details._statSpeed = speed;
			details._statLife = life;
			details._sfxSubTypeSuffix = sfxSubTypeSuffix;
			details._swapType = swapType;
			details._prefabFighter = "Fighters/Fighter_" + type;
			details._prefabJumper = "Jumpers/Jumper_" + type;
			details._data = "Data/Fighters/DataFighter_" + type;
			return details;
		}

		#endregion

		#region Shared game state

		public static bool IS_MOBILE { get; set; }								// set by the start on a phone

		public static bool _pMarvel { get; set; }								// the Marvel game, else the DC one
		public static int _pReleaseId { get; set; } = RELEASE_LATEST;			// the release being played
		public static bool _pPartnerVersion { get; set; }

		public static CameraControllerAreana _pActiveCamera { get; set; }
		public static Camera _pActiveCameraDebug { get; set; }
		public static Vector3 _pActiveCameraPos { get; set; }

		public static int _pPlayerIdActor { get; set; }
		public static Vector3 _pPlayerPos { get; set; }
		public static Vector3 _pPlayerFrwrd { get; set; }
		public static Vector3 _pPlayerRight { get; set; }
		public static bool _pPlayerIsBigFig { get; set; }
		public static float _pPlayerInputChargeTime { get; set; }

		public static Vector3 _pPosStudHudPlayer { get; set; }
		public static Vector3 _pPosStudHudEnemy { get; set; }

		public static bool _pPauseScreenActive { get; set; }
		public static bool _pSpecialMoveActive { get; set; }
		public static bool _pTutorialActive { get; set; }
		public static bool _pTutorialFinishedOnce { get; set; }

		// results of the current fight, for the results screen and the achievements
		public static int _inGameStuds;
		public static int _pickUpsCollected;
		public static int _megaSuperJumpCount;
		public static bool _drumStickKill;
		public static bool _taggedTeamMate;
		public static bool _randomTeam;

		#endregion

		#region Helpers

		public static bool IsApproximately(Vector3 a, Vector3 b, float tolerance)
		{
			return a.IsApproximately(b, tolerance);
		}

		public static bool IsApproximately(float a, float b, float tolerance)
		{
			return Mathf.Abs(a - b) <= tolerance;
		}

		// metal fighters sound metal when they hit and are hit
		public static bool IsCharacterMetal(EFighters fighter)
		{
			if (fighter >= EFighters.NUM_FIGHTERS)
				return false;
			return _fighters[(int)fighter]._sfxSubTypeSuffix == SFX_METAL;
		}

		public static Color GetColourFromEnum(EColour colour)
		{
			switch (colour)
			{
				case EColour.BLUE:		return Color.blue;
				case EColour.GREEN:		return Color.green;
				case EColour.YELLOW:	return Color.yellow;
				case EColour.RED:		return Color.red;
				case EColour.ORANGE:	return new Color(1f, 0.5f, 0f, 1f);
				case EColour.PURPLE:	return new Color(0.5f, 0f, 0.5f, 1f);
				default:				return Color.white;
			}
		}

		// the names used by the animation events; anything else is INVALID_OCCURRENCE
		public static EEffectSpawnOccurrence GetOccurrenceFromString(string name)
		{
			switch (name)
			{
				case "IN_CHAIN_ATTACK":	return EEffectSpawnOccurrence.IN_CHAIN_ATTACK;
				case "CHARGE_MOVE":		return EEffectSpawnOccurrence.CHARGE_MOVE;
				case "IN_AIR":			return EEffectSpawnOccurrence.IN_AIR;
				default:				return EEffectSpawnOccurrence.INVALID_OCCURRENCE;
			}
		}

		public static ESfxInstance GetSfxInstanceFromString(string name)
		{
			switch (name)
			{
				case "JUMP":			return ESfxInstance.JUMP;
				case "PUNCH":			return ESfxInstance.PUNCH;
				case "KICK":			return ESfxInstance.KICK;
				case "METAL_PUNCHED":	return ESfxInstance.METAL_PUNCHED;
				case "METAL_KICKED":	return ESfxInstance.METAL_KICKED;
				case "FLESH_PUNCHED":	return ESfxInstance.FLESH_PUNCHED;
				case "FLESH_KICKED":	return ESfxInstance.FLESH_KICKED;
				default:				return ESfxInstance.INVALID_INSTANCE;
			}
		}

		// weapon pick-ups carry the weapon of the same name; the others (the special bars) none
		public static EWeaponType GetWeaponTypeFromPickUpType(EPickupType pickUpType)
		{
			EWeaponType weapon;
			if (System.Enum.TryParse(pickUpType.ToString(), out weapon))
				return weapon;
			return EWeaponType.INVALID_WEAPON;
		}

		#endregion
	}
}
