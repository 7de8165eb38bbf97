// Stand-in for UNet's QosType and ConnectionAcksType enums (UnityEngine.Networking).
namespace UnityEngine.Networking
{
	public enum QosType
	{
		Unreliable = 0,
		UnreliableFragmented = 1,
		UnreliableSequenced = 2,
		Reliable = 3,
		ReliableFragmented = 4,
		ReliableSequenced = 5,
		StateUpdate = 6,
		ReliableStateUpdate = 7,
		AllCostDelivery = 8,
		UnreliableFragmentedSequenced = 9,
		ReliableFragmentedSequenced = 10
	}

	public enum ConnectionAcksType
	{
		Acks32 = 1,
		Acks64 = 2,
		Acks96 = 3,
		Acks128 = 4
	}
}
