/*
 * The local player's flock members on the client, reached through the static local while that
 * player exists.
 */
using System.Collections.Generic;

public class PlayerFlock
{
	public static PlayerFlock local;

	public List<MemberInfo> members = new List<MemberInfo>();
}
