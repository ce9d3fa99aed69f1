// How an attack hits (the damage type that ManagerHitbox hands on)
public enum ENMHITTYPE
{
	Type_Melee = 0,
}
