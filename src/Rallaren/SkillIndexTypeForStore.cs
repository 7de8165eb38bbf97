/*
 * Numbers seven store skills 0 to 6, MaxValue being 7; these values differ from SkillType, where
 * Madness is 1.
 */
namespace Rallaren
{
	public enum SkillIndexTypeForStore
	{
		Madness = 0,
		Gluttony,
		Ambition,
		FastAttack,
		Bloodsucking,
		Violent,
		SuicideBomb,
		MaxValue
	}
}
