// Stand-in for UNet's UnityEngine.Networking.NetworkConnection: one TCP connection; a background thread reads frames into the owner's queue.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	public class NetworkConnection
	{
		// Frames answered on the reading thread, so the round trip time leaves out the frame loop.
		internal const short PingRequest = 19;
		internal const short PingReply = 20;

		internal struct Incoming
		{
			public NetworkConnection conn;
			public byte[] data;
			public bool connected;
		}

		public int connectionId = -1;
		public bool isReady;
		readonly List<PlayerController> m_PlayerControllers = new List<PlayerController>();

		TcpClient tcp;
		NetworkStream stream;
		readonly object sendLock = new object();
		ConcurrentQueue<Incoming> inbox;
		volatile bool closed;
		internal bool closedHere;
		internal Dictionary<short, NetworkMessageDelegate> handlers;
		internal volatile int rttMs;

		public List<PlayerController> playerControllers { get { return m_PlayerControllers; } }

		public bool isConnected { get { return stream != null && !closed; } }

		internal void Attach(TcpClient client, ConcurrentQueue<Incoming> queue)
		{
			tcp = client;
			tcp.NoDelay = true;
			stream = client.GetStream();
			inbox = queue;
		}

		internal void StartReading()
		{
			var thread = new Thread(ReadLoop);
			thread.IsBackground = true;
			thread.Name = "UNet stand-in reader";
			thread.Start();
		}

		void ReadLoop()
		{
			var header = new byte[4];
			try
			{
				while (true)
				{
					stream.ReadExactly(header, 0, 4);
					int length = BitConverter.ToInt32(header, 0);
					var data = new byte[length];
					stream.ReadExactly(data, 0, length);
					short msgType = BitConverter.ToInt16(data, 0);
					if (msgType == PingRequest)
					{
						var reply = new NetworkWriter();
						reply.StartMessage(PingReply);
						reply.Write(data, 2, length - 2);
						reply.FinishMessage();
						SendWriter(reply, 0);
						continue;
					}
					if (msgType == PingReply)
					{
						long sent = BitConverter.ToInt64(data, 2);
						rttMs = (int)((Stopwatch.GetTimestamp() - sent) * 1000 / Stopwatch.Frequency);
						continue;
					}
					inbox.Enqueue(new Incoming { conn = this, data = data });
				}
			}
			catch (Exception)
			{
			}
			closed = true;
			inbox.Enqueue(new Incoming { conn = this });
		}

		internal void SendPing()
		{
			var w = new NetworkWriter();
			w.StartMessage(PingRequest);
			w.Write(Stopwatch.GetTimestamp());
			w.FinishMessage();
			SendWriter(w, 0);
		}

		public virtual bool Send(short msgType, MessageBase msg)
		{
			return SendByChannel(msgType, msg, 0);
		}

		public virtual bool SendByChannel(short msgType, MessageBase msg, int channelId)
		{
			var w = new NetworkWriter();
			w.StartMessage(msgType);
			msg.Serialize(w);
			w.FinishMessage();
			return SendWriter(w, channelId);
		}

		// The writer holds a whole frame: StartMessage, the message, FinishMessage.
		internal bool SendWriter(NetworkWriter writer, int channelId)
		{
			if (!isConnected)
				return false;
			try
			{
				// channelId is not used here: every frame goes down the one TCP stream, reliable
				// and in order, unlike UNet, where the channel's QoS decides delivery.
				lock (sendLock)
					stream.Write(writer.Buffer, 0, writer.Length);
			}
			catch (Exception)
			{
				return false;
			}
			NetworkTransport.CountOutgoing(writer.Length);
			return true;
		}

		public void Disconnect()
		{
			isReady = false;
			closedHere = true;
			closed = true;
			if (tcp != null)
				tcp.Close();
		}

		internal void Dispatch(byte[] data)
		{
			var reader = new NetworkReader(data, 2);
			short msgType = BitConverter.ToInt16(data, 0);
			NetworkMessageDelegate handler;
			if (handlers == null || !handlers.TryGetValue(msgType, out handler))
			{
				Debug.LogError("Unknown message ID " + msgType + " connId:" + connectionId);
				return;
			}
			InvokeHandler(handler, msgType, reader);
		}

		internal void InvokeHandler(NetworkMessageDelegate handler, short msgType, NetworkReader reader)
		{
			var msg = new NetworkMessage { msgType = msgType, conn = this, reader = reader ?? new NetworkReader() };
			try
			{
				handler(msg);
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}

		internal void InvokeHandlerNoData(short msgType)
		{
			NetworkMessageDelegate handler;
			if (handlers != null && handlers.TryGetValue(msgType, out handler))
				InvokeHandler(handler, msgType, null);
		}
	}
}
