/// <summary>
/// Nests a short-backed RemoteAction enum whose single member has an explicit code.
/// </summary>
public class Protocols
{
	public enum RemoteAction : short
	{
		AttackLink = 1066
	}
}
