/*
 * One flock member as the client sees it: its player object and an index into
 * Constants.flockMemberColors.
 */
using UnityEngine;

public class MemberInfo
{
	public GameObject player;
	public int colorIndex;
}
