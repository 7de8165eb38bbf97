/*
 * Enumerates four status kinds, numbered 0 to 3 in declared order.
 */
namespace Rallaren
{
	public enum StatusType
	{
		Hp,
		AttackPower,
		Stamina,
		BodyScale
	}
}
