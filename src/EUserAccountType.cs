/// <summary>
/// Single account type a user account can have, a LEGOID account.
/// </summary>
public enum EUserAccountType
{
	LEGOID
}
