/*
 * Numbers five NPC animals 0 to 4; MaxValue and NumOfType both equal 5, the count.
 */
namespace Rallaren
{
	public enum NpcAnimalType
	{
		Rabbit = 0,
		Deer = 1,
		Fox = 2,
		Moose = 3,
		Boar = 4,
		MaxValue,
		NumOfType = MaxValue
	}
}
