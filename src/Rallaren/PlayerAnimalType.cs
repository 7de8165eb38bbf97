/*
 * Numbers the three playable animals 0 to 2; None takes the next value, 3.
 */
namespace Rallaren
{
	public enum PlayerAnimalType
	{
		Tiger = 0,
		Wolf = 1,
		Bear = 2,
		None
	}
}
