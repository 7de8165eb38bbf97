// Stand-in for UNet's UnityEngine.Networking.NetworkMessage and NetworkMessageDelegate.
namespace UnityEngine.Networking
{
	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	/// <summary>
	/// Lacks UNet's channelId field.
	/// </summary>
	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			var msg = new TMsg();
			msg.Deserialize(reader);
			return msg;
		}
	}
}
