// Stand-in for the account on Facebook's side that the sign-in stand-ins reach: a test user (as Facebook's test users
// are) with a few friends, given as the Graph API gives them (/me, /me/friends). The web page (FacebookWebPage) and
// the Prime31 plugin (Facebook) sign in with it.
using LitJson;

public static class FacebookTestUser
{
	public const string ID = "100000000000001";
	public const string NAME = "Sam Brick";
	public const string FIRST_NAME = "Sam";
	public const string LAST_NAME = "Brick";
	public const string EMAIL = "sam_brick@tfbnw.net";

	// Friends' IDs and names.
	public static readonly string[,] FRIENDS =
	{
		{ "100000000000002", "Ada Stud" },
		{ "100000000000003", "Max Plate" },
		{ "100000000000004", "Kim Tile" },
	};

	// GET /me
	public static JsonData Me()
	{
		JsonData me = new JsonData();
		me["id"] = new JsonData(ID);
		me["name"] = new JsonData(NAME);
		me["first_name"] = new JsonData(FIRST_NAME);
		me["last_name"] = new JsonData(LAST_NAME);
		me["email"] = new JsonData(EMAIL);
		return me;
	}

	// GET /me/friends
	public static JsonData Friends()
	{
		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		for (int i = 0; i < FRIENDS.GetLength(0); i++)
			list.Add(Friend(i));
		JsonData friends = new JsonData();
		friends["data"] = list;
		return friends;
	}

	// GET /{friend's id}
	public static JsonData Friend(int index)
	{
		JsonData friend = new JsonData();
		friend["id"] = new JsonData(FRIENDS[index, 0]);
		friend["name"] = new JsonData(FRIENDS[index, 1]);
		return friend;
	}
}
