// Stand-in for UNet's UnityEngine.Networking.ConnectionConfig: holds the settings; the TCP stand-in does not use them.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class ConnectionConfig
	{
		readonly List<QosType> channels = new List<QosType>();

		public ushort PacketSize { get; set; } = 1440;
		public ushort FragmentSize { get; set; } = 500;
		public uint MinUpdateTimeout { get; set; } = 10;
		public uint ConnectTimeout { get; set; } = 2000;
		public uint DisconnectTimeout { get; set; } = 2000;
		public uint PingTimeout { get; set; } = 500;
		public uint SendDelay { get; set; } = 10;
		public uint AckDelay { get; set; } = 33;
		public uint InitialBandwidth { get; set; }
		public byte NetworkDropThreshold { get; set; } = 5;
		public byte OverflowDropThreshold { get; set; } = 5;
		public ushort MaxSentMessageQueueSize { get; set; } = 128;
		public ConnectionAcksType AcksType { get; set; } = ConnectionAcksType.Acks32;

		/// <summary>
		/// UNet rejects an undefined QosType or too many channels; this stub adds any value
		/// unchecked.
		/// </summary>
		public byte AddChannel(QosType value)
		{
			channels.Add(value);
			return (byte)(channels.Count - 1);
		}
	}
}
