/*
 * Enumerates the five ping kinds, numbered 0 to 4 in declared order.
 */
namespace Rallaren
{
	public enum PingType
	{
		Attack,
		Move,
		Help,
		Meat,
		Cave
	}
}
