/// <summary>
/// Enumerates purchase kinds from zero: ad removal, three skins, a level jump and seven skills.
/// </summary>
public enum PurchaseType
{
	NoAds,
	TigerSkin,
	WolfSkin,
	BearSkin,
	LevelJump,
	Madness,
	Ambition,
	Gluttony,
	FastAttack,
	Bloodsucking,
	Violent,
	SuicideBomb
}
