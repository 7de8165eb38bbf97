// Stand-in for UNet's UnityEngine.Networking.NetworkTransport: a millisecond timestamp and plain traffic counters.
using System;
using System.Threading;

namespace UnityEngine.Networking
{
	public sealed class NetworkTransport
	{
		internal static int outgoingMessages;
		internal static int outgoingUserBytes;
		internal static int outgoingSystemBytes;

		NetworkTransport()
		{
		}

		internal static void CountOutgoing(int frameBytes)
		{
			Interlocked.Increment(ref outgoingMessages);
			Interlocked.Add(ref outgoingUserBytes, frameBytes - 4);
			Interlocked.Add(ref outgoingSystemBytes, 4);
		}

		public static int GetNetworkTimestamp()
		{
			return Environment.TickCount;
		}

		public static int GetIncomingMessageQueueSize(int hostId, out byte error)
		{
			error = 0;
			return NetworkServer.incoming.Count;
		}

		/// <summary>
		/// Always 0 with no error, whatever hostId is given, unlike UNet, which reports the queue
		/// of the given host.
		/// </summary>
		public static int GetOutgoingMessageQueueSize(int hostId, out byte error)
		{
			error = 0;
			return 0;
		}

		public static int GetOutgoingFullBytesCount()
		{
			return outgoingUserBytes + outgoingSystemBytes;
		}

		public static int GetOutgoingMessageCount()
		{
			return outgoingMessages;
		}

		/// <summary>
		/// Returns the message count, since this stub has no separate packets.
		/// </summary>
		public static int GetOutgoingPacketCount()
		{
			return outgoingMessages;
		}

		public static int GetOutgoingSystemBytesCount()
		{
			return outgoingSystemBytes;
		}

		public static int GetOutgoingUserBytesCount()
		{
			return outgoingUserBytes;
		}
	}
}
