using UnityEngine;

/// <summary>
/// Gives the screens the picture of a fighter (by its EFighters name), loaded from Resources/Characters.
/// </summary>
public class CharacterLoader
{
	private const string PATH_CHARACTERS = "Characters/";

	public Texture2D GetCharacterTexture(string fighterId)
	{
		return Resources.Load(PATH_CHARACTERS + fighterId, typeof(Texture2D)) as Texture2D;
	}
}
