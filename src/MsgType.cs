/// <summary>
/// Extends UNet's built-in message ids, so callers get those ids plus a Ping id.
/// </summary>
public class MsgType : UnityEngine.Networking.MsgType
{
	public const short Ping = 51;
}
