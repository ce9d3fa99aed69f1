namespace GameDefines
{
	public enum EWeaponType
	{
		DRUMSTICK = 0,
		FISH,
		FLOWERS,
		FRYING_PAN,
		HAMMER,
		MALLET,
		UMBRELLA,
		SWORD_KITANA,
		TRIDENT,
		WALKIE_TALKIE,
		WRENCH,
		SHOOTER,
		SWORD_BROAD,
		HANDGUN,
		BOW,
		FREEZEGUN,
		AXE,
		SPEAR,
		STAFF,
		HAMMER_THOR,

		/// <summary>
		/// Equals 20, the weapon count, because DRUMSTICK starts at 0 and values are consecutive.
		/// </summary>
		NUM_WEAPONS,
		INVALID_WEAPON = NUM_WEAPONS, //engine defaults to nullptr 0, this overrides that to a safe value
	}
}
