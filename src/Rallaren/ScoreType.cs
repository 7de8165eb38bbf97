/*
 * Enumerates the four score categories, numbered 0 to 3 in declared order.
 */
namespace Rallaren
{
	public enum ScoreType
	{
		Level,
		Survival,
		NpcKill,
		PlayerKill
	}
}
