/*
 * Indexes five flock member colors 0 to 4; MaxValue, 5, counts them.
 */
namespace Rallaren
{
	public enum FlockMemberColorIndex
	{
		Magenta,
		Yellow,
		Green,
		Cyan,
		Gray,
		MaxValue
	}
}
