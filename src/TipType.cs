/// <summary>
/// Enumerates the screens a tip can belong to, numbered 0 to 5.
/// </summary>
public enum TipType
{
	MainScene,
	AnimalChoice,
	SkillChoice,
	FlockScene,
	GameScene,
	GameOver
}
