/*
 * Numbers ten skills 0 to 9; NumOfSkill, 10, counts them.
 */
namespace Rallaren
{
	public enum SkillType
	{
		Resurrection = 0,
		Madness,
		Gluttony,
		Ambition,
		FastAttack,
		Bloodsucking,
		Violent,
		Escape,
		Penetration,
		SuicideBomb,
		NumOfSkill
	}
}
