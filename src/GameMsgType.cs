/// <summary>
/// Custom UNet message ids, short-backed and numbered upward from 1047; MessageID carries on the
/// range from 1059.
/// </summary>
public enum GameMsgType : short
{
	GameConnected = 1047,
	GetFlockList = 1048,
	StartFlockMaster = 1049,
	StartFlockMember = 1050,
	NpcToPlayerHit = 1051,
	NpcTriggerEvent = 1052,
	GetMemberList = 1053,
	PingToClient = 1054,
	ForceSendTransformMessage = 1055,
	ForceSendTransformOnClientMessage = 1056,
	FlockList = 1057,
	GameStartFailed = 1058
}
