/// <summary>
/// Where the game reaches its facades (services): one instance of each, made the first time it is asked for.
/// </summary>
public static class Facades<T> where T : class, new()
{
	private static T _instance;

	public static T Instance
	{
		get { return _instance ?? (_instance = new T()); }
	}
}
