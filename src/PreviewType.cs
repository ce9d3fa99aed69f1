/// <summary>
/// Kinds of content a preview can hold, from textures to asset bundles.
/// </summary>
public enum PreviewType
{
	TEXTURE,
	VIDEO,
	GAME_OBJECT,
	TEXT,
	AUDIO,
	ASSET_BUNDLE,
}
