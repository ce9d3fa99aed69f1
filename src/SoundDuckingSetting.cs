/// <summary>
/// Choices for which audio is ducked: none, effects only, music only, or all.
/// </summary>
public enum SoundDuckingSetting
{
	DoNotDuck,
	OnlyDuckSFX,
	OnlyDuckMusic,
	DuckAll,
};
