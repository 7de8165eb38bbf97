// Stand-in for UNet's UnityEngine.Networking.NetworkClient: a TCP connection to the server; messages are handled on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class NetworkClient
	{
		const int ConnectTimeoutMs = 10000;
		const long PingIntervalMs = 1000;

		static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();

		readonly Dictionary<short, NetworkMessageDelegate> m_Handlers = new Dictionary<short, NetworkMessageDelegate>();
		readonly ConcurrentQueue<NetworkConnection.Incoming> m_Incoming = new ConcurrentQueue<NetworkConnection.Incoming>();
		NetworkConnection m_Connection;
		bool m_Connected;
		long m_LastPing;

		public NetworkClient()
		{
			s_Clients.Add(this);
			ClientScene.RegisterHandlers(this);
		}

		internal static List<NetworkClient> allClients { get { return s_Clients; } }

		public NetworkConnection connection { get { return m_Connection; } }

		public bool isConnected { get { return m_Connected && m_Connection != null && m_Connection.isConnected; } }

		public void Connect(string serverIp, int serverPort)
		{
			var conn = new NetworkConnection { connectionId = 1, handlers = m_Handlers };
			m_Connection = conn;
			NetworkLoop.Ensure();
			var thread = new Thread(() =>
			{
				var tcp = new TcpClient();
				try
				{
					Task connect = tcp.ConnectAsync(serverIp, serverPort);
					// The connect timeout is fixed at ten seconds here, whereas UNet takes its
					// connect timing from the ConnectionConfig, which StartClient ignores.
					if (!connect.Wait(ConnectTimeoutMs))
						throw new TimeoutException();
					conn.Attach(tcp, m_Incoming);
				}
				catch (Exception)
				{
					tcp.Close();
					m_Incoming.Enqueue(new NetworkConnection.Incoming { conn = conn });
					return;
				}
				m_Incoming.Enqueue(new NetworkConnection.Incoming { conn = conn, connected = true });
				conn.StartReading();
			});
			thread.IsBackground = true;
			thread.Name = "UNet stand-in connect";
			thread.Start();
		}

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
		{
			m_Handlers[msgType] = handler;
		}

		public bool Send(short msgType, MessageBase msg)
		{
			return SendByChannel(msgType, msg, 0);
		}

		public bool SendByChannel(short msgType, MessageBase msg, int channelId)
		{
			if (!isConnected)
			{
				Debug.LogError("NetworkClient Send when not connected to a server");
				return false;
			}
			return m_Connection.SendByChannel(msgType, msg, channelId);
		}

		// Round trip time in milliseconds, measured by the stand-in's own ping every second.
		public int GetRTT()
		{
			return m_Connection == null ? 0 : m_Connection.rttMs;
		}

		public void Disconnect()
		{
			m_Connected = false;
			if (m_Connection == null)
				return;
			m_Connection.Disconnect();
			ClientScene.HandleClientDisconnect(m_Connection);
		}

		public void Shutdown()
		{
			Disconnect();
			s_Clients.Remove(this);
		}

		internal void Update()
		{
			NetworkConnection.Incoming item;
			while (s_Clients.Contains(this) && m_Incoming.TryDequeue(out item))
			{
				NetworkConnection conn = item.conn;
				if (conn != m_Connection || conn.closedHere)
					continue;
				if (item.connected)
				{
					m_Connected = true;
					conn.InvokeHandlerNoData(MsgType.Connect);
				}
				else if (item.data == null)
				{
					m_Connected = false;
					conn.isReady = false;
					ClientScene.HandleClientDisconnect(conn);
					conn.InvokeHandlerNoData(MsgType.Disconnect);
				}
				else
				{
					conn.Dispatch(item.data);
				}
			}
			long now = Stopwatch.GetTimestamp() * 1000 / Stopwatch.Frequency;
			if (isConnected && now - m_LastPing >= PingIntervalMs)
			{
				m_LastPing = now;
				m_Connection.SendPing();
			}
		}
	}
}
