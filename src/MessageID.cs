/// <summary>
/// More message ids as short constants; GameStartFailed repeats the enum value, and the others
/// carry on from 1059.
/// </summary>
public class MessageID
{
	public const short GameStartFailed = (short)GameMsgType.GameStartFailed;
	public const short RanksAndWorldInfo = 1059;
	public const short NpcFlockPosition = 1060;
	public const short MemberDisconnected = 1061;
	public const short MemberList = 1062;
	public const short ChangeScore = 1063;
	public const short KillLog = 1064;
	public const short PlayerDeadInfo = 1065;
}
