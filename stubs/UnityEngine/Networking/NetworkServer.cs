// Stand-in for UNet's UnityEngine.Networking.NetworkServer: a TCP listener; every ready connection observes every spawned object.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	public sealed class NetworkServer
	{
		static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
		static readonly ReadOnlyCollection<NetworkConnection> s_ReadOnlyConnections = new ReadOnlyCollection<NetworkConnection>(s_Connections);
		static readonly Dictionary<short, NetworkMessageDelegate> s_Handlers = new Dictionary<short, NetworkMessageDelegate>();
		static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
		internal static readonly ConcurrentQueue<NetworkConnection.Incoming> incoming = new ConcurrentQueue<NetworkConnection.Incoming>();
		static TcpListener s_Listener;
		static uint s_NextNetId = 1;
		static int s_MsgsIn, s_BytesIn, s_MsgsOut;

		NetworkServer()
		{
		}

		public static bool active { get; private set; }

		public static ReadOnlyCollection<NetworkConnection> connections { get { return s_ReadOnlyConnections; } }

		internal static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get { return s_Objects; } }

		public static float maxDelay { get; set; } = 0.1f;

		public static bool Listen(int serverPort)
		{
			try
			{
				s_Listener = TcpListener.Create(serverPort);
				s_Listener.Start();
			}
			catch (Exception e)
			{
				Debug.LogError("NetworkServer could not listen on port " + serverPort + ": " + e.Message);
				s_Listener = null;
				return false;
			}
			s_Connections.Clear();
			s_Connections.Add(null);
			RegisterHandler(MsgType.Ready, OnClientReadyMessage);
			RegisterHandler(MsgType.Command, OnCommandMessage);
			active = true;
			NetworkLoop.Ensure();
			TcpListener listener = s_Listener;
			var thread = new Thread(() => AcceptLoop(listener));
			thread.IsBackground = true;
			thread.Name = "UNet stand-in listener";
			thread.Start();
			return true;
		}

		static void AcceptLoop(TcpListener listener)
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					var conn = new NetworkConnection();
					conn.handlers = s_Handlers;
					conn.Attach(client, incoming);
					incoming.Enqueue(new NetworkConnection.Incoming { conn = conn, connected = true });
					conn.StartReading();
				}
			}
			catch (Exception)
			{
			}
		}

		public static void Shutdown()
		{
			if (s_Listener != null)
				s_Listener.Stop();
			s_Listener = null;
			foreach (NetworkConnection conn in s_Connections.ToArray())
			{
				if (conn != null)
					conn.Disconnect();
			}
			s_Connections.Clear();
			s_Objects.Clear();
			s_Handlers.Clear();
			active = false;
		}

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
		{
			s_Handlers[msgType] = handler;
		}

		internal static void Update()
		{
			NetworkConnection.Incoming item;
			while (active && incoming.TryDequeue(out item))
			{
				NetworkConnection conn = item.conn;
				if (item.connected)
				{
					conn.connectionId = s_Connections.Count;
					s_Connections.Add(conn);
					conn.InvokeHandlerNoData(MsgType.Connect);
				}
				else if (item.data == null)
				{
					if (conn.closedHere)
					{
						RemoveConnection(conn);
						continue;
					}
					conn.InvokeHandlerNoData(MsgType.Disconnect);
					RemoveConnection(conn);
					conn.Disconnect();
				}
				else if (!conn.closedHere)
				{
					s_MsgsIn++;
					s_BytesIn += item.data.Length;
					conn.Dispatch(item.data);
				}
			}
		}

		internal static void RemoveConnection(NetworkConnection conn)
		{
			if (conn.connectionId > 0 && conn.connectionId < s_Connections.Count && s_Connections[conn.connectionId] == conn)
				s_Connections[conn.connectionId] = null;
		}

		internal static IEnumerable<NetworkConnection> ReadyConnections()
		{
			return s_Connections.Where(c => c != null && c.isReady && c.isConnected).ToList();
		}

		static bool SendTo(NetworkConnection conn, short msgType, MessageBase msg, int channelId)
		{
			s_MsgsOut++;
			return conn.SendByChannel(msgType, msg, channelId);
		}

		public static bool SendToClient(int connectionId, short msgType, MessageBase msg)
		{
			if (connectionId >= 0 && connectionId < s_Connections.Count && s_Connections[connectionId] != null)
				return SendTo(s_Connections[connectionId], msgType, msg, 0);
			Debug.LogError("Failed to send message to connection ID '" + connectionId + ", not found in connection list");
			return false;
		}

		internal static void SendWriterToReady(NetworkWriter writer)
		{
			foreach (NetworkConnection conn in ReadyConnections())
			{
				s_MsgsOut++;
				conn.SendWriter(writer, 0);
			}
		}

		public static void GetStatsIn(out int numMsgs, out int numBytes)
		{
			numMsgs = s_MsgsIn;
			numBytes = s_BytesIn;
		}

		/// <summary>
		/// The buffered counts are always 0 in this stub, unlike UNet, which reports messages it
		/// actually buffered.
		/// </summary>
		public static void GetStatsOut(out int numMsgs, out int numBufferedMsgs, out int numBytes, out int lastBufferedPerSecond)
		{
			numMsgs = s_MsgsOut;
			numBufferedMsgs = 0;
			numBytes = NetworkTransport.GetOutgoingFullBytesCount();
			lastBufferedPerSecond = 0;
		}

		// Gives netIds to the loaded scene's objects that have a NetworkIdentity (matched on clients by scenePath).
		internal static void SpawnObjects()
		{
			if (!active)
				return;
			foreach (GameObject go in GameObject.All.ToList())
			{
				if (go == null || string.IsNullOrEmpty(go.scenePath))
					continue;
				NetworkIdentity identity = go.GetComponent<NetworkIdentity>();
				if (identity != null && identity.netId.IsEmpty())
				{
					identity.isSceneObject = true;
					SpawnObject(identity);
				}
			}
		}

		public static void Spawn(GameObject obj)
		{
			if (!active)
			{
				Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
				return;
			}
			NetworkIdentity identity = obj == null ? null : obj.GetComponent<NetworkIdentity>();
			if (identity == null)
			{
				Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
				return;
			}
			if (!identity.netId.IsEmpty() && s_Objects.ContainsKey(identity.netId))
				return;
			SpawnObject(identity);
		}

		static void SpawnObject(NetworkIdentity identity)
		{
			identity.netId = new NetworkInstanceId(s_NextNetId++);
			identity.isServer = true;
			identity.hasAuthority = identity.connectionToClient == null;
			s_Objects[identity.netId] = identity;
			foreach (NetworkBehaviour behaviour in identity.behaviours)
			{
				try
				{
					behaviour.OnStartServer();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
				}
			}
			identity.TakeSnapshot();
			foreach (NetworkConnection conn in ReadyConnections())
				SendSpawnMessage(identity, conn);
		}

		static void SendSpawnMessage(NetworkIdentity identity, NetworkConnection conn)
		{
			if (identity.serverOnly)
				return;
			GameObject go = identity.gameObject;
			var w = new NetworkWriter();
			w.StartMessage(MsgType.ObjectSpawn);
			w.Write(identity.netId);
			w.Write(identity.isSceneObject);
			w.Write(identity.isSceneObject ? go.scenePath : go.resourcePath);
			w.Write(identity.connectionToClient == conn);
			w.Write(go.transform.position);
			w.Write(go.transform.rotation);
			identity.WriteSnapshot(w);
			w.FinishMessage();
			s_MsgsOut++;
			conn.SendWriter(w, 0);
		}

		public static void UnSpawn(GameObject obj)
		{
			DestroyObject(obj, false);
		}

		public static void Destroy(GameObject obj)
		{
			DestroyObject(obj, true);
		}

		static void DestroyObject(GameObject obj, bool destroyServerObject)
		{
			NetworkIdentity identity = obj == null ? null : obj.GetComponent<NetworkIdentity>();
			if (identity == null || identity.netId.IsEmpty())
				return;
			UnSpawnIdentity(identity);
			if (destroyServerObject)
				Object.Destroy(obj);
		}

		internal static void UnSpawnIdentity(NetworkIdentity identity)
		{
			if (!active)
				return;
			s_Objects.Remove(identity.netId);
			SendDestroyMessage(identity.netId);
			NetworkConnection owner = identity.connectionToClient;
			if (owner != null)
				owner.playerControllers.RemoveAll(pc => pc.unetView == identity);
			identity.ResetState();
		}

		static void SendDestroyMessage(NetworkInstanceId netId)
		{
			var w = new NetworkWriter();
			w.StartMessage(MsgType.ObjectDestroy);
			w.Write(netId);
			w.FinishMessage();
			SendWriterToReady(w);
		}

		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			NetworkIdentity identity = player == null ? null : player.GetComponent<NetworkIdentity>();
			if (identity == null)
			{
				Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player);
				return false;
			}
			if (conn.playerControllers.Any(pc => pc.playerControllerId == playerControllerId && pc.gameObject != null))
			{
				Debug.LogError("AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
				return false;
			}
			identity.connectionToClient = conn;
			conn.playerControllers.Add(new PlayerController(player, playerControllerId));
			if (identity.netId.IsEmpty())
				Spawn(player);
			return true;
		}

		public static void SetClientReady(NetworkConnection conn)
		{
			if (conn.isReady)
				return;
			conn.isReady = true;
			conn.Send(MsgType.SpawnFinished, new SpawnFinishedMessage { state = 0 });
			foreach (NetworkIdentity identity in s_Objects.Values.OrderBy(i => i.netId.Value).ToList())
			{
				if (identity != null)
					SendSpawnMessage(identity, conn);
			}
			conn.Send(MsgType.SpawnFinished, new SpawnFinishedMessage { state = 1 });
		}

		public static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (PlayerController pc in conn.playerControllers.ToList())
			{
				if (pc.gameObject != null)
					Destroy(pc.gameObject);
			}
			conn.playerControllers.Clear();
		}

		static void OnClientReadyMessage(NetworkMessage netMsg)
		{
			NetworkManager manager = NetworkManager.singleton;
			if (manager != null)
				manager.OnServerReady(netMsg.conn);
			else
				SetClientReady(netMsg.conn);
		}

		static void OnCommandMessage(NetworkMessage netMsg)
		{
			NetworkIdentity identity;
			NetworkInstanceId netId = netMsg.reader.ReadNetworkId();
			if (!s_Objects.TryGetValue(netId, out identity) || identity == null)
				return;
			if (identity.connectionToClient != netMsg.conn)
			{
				Debug.LogWarning("Command for object without authority [netId=" + netId + "]");
				return;
			}
			identity.InvokeCall(netMsg.reader);
		}

		internal class SpawnFinishedMessage : MessageBase
		{
			public uint state;
		}

		internal static void SendSyncVarChanges()
		{
			if (!active)
				return;
			foreach (KeyValuePair<NetworkInstanceId, NetworkIdentity> pair in s_Objects.ToList())
			{
				if (pair.Value == null)
				{
					s_Objects.Remove(pair.Key);
					SendDestroyMessage(pair.Key);
					continue;
				}
				try
				{
					NetworkWriter changes = pair.Value.WriteChanges();
					if (changes != null)
						SendWriterToReady(changes);
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
				}
			}
		}
	}
}
