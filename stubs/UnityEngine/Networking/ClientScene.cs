// Stand-in for UNet's UnityEngine.Networking.ClientScene: the client's spawned objects, ready state and local players.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
	public class ClientScene
	{
		static readonly List<PlayerController> s_LocalPlayers = new List<PlayerController>();
		static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
		static List<PendingSpawn> s_SpawnBatch;

		public static List<PlayerController> localPlayers { get { return s_LocalPlayers; } }

		public static bool ready { get; private set; }

		public static NetworkConnection readyConnection { get; private set; }

		internal static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get { return s_Objects; } }

		internal static void RegisterHandlers(NetworkClient client)
		{
			client.RegisterHandler(MsgType.ObjectSpawn, OnObjectSpawn);
			client.RegisterHandler(MsgType.ObjectDestroy, OnObjectDestroy);
			client.RegisterHandler(MsgType.UpdateVars, OnUpdateVars);
			client.RegisterHandler(MsgType.Rpc, OnRpc);
			client.RegisterHandler(MsgType.SpawnFinished, OnSpawnFinished);
		}

		public static bool Ready(NetworkConnection conn)
		{
			if (ready)
			{
				Debug.LogError("A connection has already been set as ready. There can only be one.");
				return false;
			}
			// A null connection gives false with no log here, where UNet logs an error first.
			if (conn == null)
				return false;
			conn.isReady = true;
			ready = true;
			readyConnection = conn;
			conn.Send(MsgType.Ready, new ReadyMessage());
			return true;
		}

		public static bool AddPlayer(short playerControllerId)
		{
			return AddPlayer(readyConnection, playerControllerId);
		}

		/// <summary>
		/// Unlike UNet, playerControllerId is not range-checked and localPlayers gets no
		/// placeholder entries up to that id.
		/// </summary>
		public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
		{
			if (readyConn == null)
			{
				Debug.LogError("Must call AddPlayer() with a connection the first time to become ready.");
				return false;
			}
			if (!ready)
				Ready(readyConn);
			return readyConn.Send(MsgType.AddPlayer, new AddPlayerMessage { playerControllerId = playerControllerId });
		}

		internal static void HandleClientDisconnect(NetworkConnection conn)
		{
			if (readyConnection == conn && ready)
			{
				ready = false;
				readyConnection = null;
			}
		}

		internal static void DestroyAllClientObjects()
		{
			foreach (NetworkIdentity identity in s_Objects.Values.ToList())
			{
				if (identity == null)
					continue;
				if (identity.isSceneObject)
					identity.ResetState();
				else
					Object.Destroy(identity.gameObject);
			}
			s_Objects.Clear();
			s_LocalPlayers.Clear();
			s_SpawnBatch = null;
			ready = false;
			readyConnection = null;
		}

		static void OnObjectSpawn(NetworkMessage netMsg)
		{
			NetworkReader r = netMsg.reader;
			NetworkInstanceId netId = r.ReadNetworkId();
			bool isScene = r.ReadBoolean();
			string path = r.ReadString();
			bool isOwner = r.ReadBoolean();
			Vector3 position = r.ReadVector3();
			Quaternion rotation = r.ReadQuaternion();
			NetworkIdentity identity;
			if (s_Objects.TryGetValue(netId, out identity) && identity != null)
			{
				identity.ReadAll(r);
				return;
			}
			// Objects are matched by path here: scene objects by scenePath, others loaded with
			// Resources.Load; UNet uses the sceneId and the registered assetId.
			GameObject go;
			if (isScene)
			{
				go = GameObject.All.FirstOrDefault(g => g != null && g.scenePath == path && g.GetComponent<NetworkIdentity>() != null);
				if (go == null)
				{
					Debug.LogWarning("Spawn scene object not found for " + path);
					return;
				}
			}
			else
			{
				GameObject prefab = Resources.Load<GameObject>(path);
				if (prefab == null)
				{
					Debug.LogError("Failed to spawn server object, did you forget to add it to the NetworkManager? path=" + path);
					return;
				}
				go = Object.Instantiate(prefab, position, rotation);
			}
			identity = go.GetComponent<NetworkIdentity>();
			if (identity == null)
			{
				Debug.LogError("Client object spawned for " + path + " does not have a NetworkIdentity");
				return;
			}
			identity.isSceneObject = isScene;
			identity.netId = netId;
			identity.isClient = true;
			identity.connectionToServer = netMsg.conn;
			s_Objects[netId] = identity;
			if (s_SpawnBatch != null)
			{
				s_SpawnBatch.Add(new PendingSpawn { identity = identity, reader = r, isOwner = isOwner, conn = netMsg.conn });
				return;
			}
			identity.ReadAll(r);
			StartClient(identity, isOwner, netMsg.conn);
		}

		// The spawns sent when the client becomes ready: all are read, then all start, so they can refer to each other.
		static void OnSpawnFinished(NetworkMessage netMsg)
		{
			if (netMsg.reader.ReadUInt32() == 0)
			{
				s_SpawnBatch = new List<PendingSpawn>();
				return;
			}
			List<PendingSpawn> batch = s_SpawnBatch;
			s_SpawnBatch = null;
			if (batch == null)
				return;
			foreach (PendingSpawn spawn in batch)
				spawn.identity.ReadAll(spawn.reader);
			foreach (PendingSpawn spawn in batch)
			{
				if (spawn.identity != null)
					StartClient(spawn.identity, spawn.isOwner, spawn.conn);
			}
		}

		static void StartClient(NetworkIdentity identity, bool isOwner, NetworkConnection conn)
		{
			GameObject go = identity.gameObject;
			identity.StartClient();
			if (!isOwner)
				return;
			identity.isLocalPlayer = true;
			identity.hasAuthority = true;
			// The controller id is always 0 here; UNet takes it from the server's owner message.
			var controller = new PlayerController(go, 0);
			s_LocalPlayers.Add(controller);
			conn.playerControllers.Add(controller);
			identity.StartLocalPlayer();
		}

		static void OnObjectDestroy(NetworkMessage netMsg)
		{
			NetworkInstanceId netId = netMsg.reader.ReadNetworkId();
			NetworkIdentity identity;
			if (!s_Objects.TryGetValue(netId, out identity))
				return;
			s_Objects.Remove(netId);
			if (identity == null)
				return;
			s_LocalPlayers.RemoveAll(pc => pc.unetView == identity);
			netMsg.conn.playerControllers.RemoveAll(pc => pc.unetView == identity);
			if (identity.isSceneObject)
			{
				identity.ResetState();
				identity.gameObject.SetActive(false);
			}
			else
			{
				Object.Destroy(identity.gameObject);
			}
		}

		static void OnUpdateVars(NetworkMessage netMsg)
		{
			NetworkIdentity identity;
			if (s_Objects.TryGetValue(netMsg.reader.ReadNetworkId(), out identity) && identity != null)
				identity.ReadChanges(netMsg.reader);
		}

		static void OnRpc(NetworkMessage netMsg)
		{
			NetworkIdentity identity;
			if (s_Objects.TryGetValue(netMsg.reader.ReadNetworkId(), out identity) && identity != null)
				identity.InvokeCall(netMsg.reader);
		}

		struct PendingSpawn
		{
			public NetworkIdentity identity;
			public NetworkReader reader;
			public bool isOwner;
			public NetworkConnection conn;
		}

		internal class ReadyMessage : MessageBase
		{
		}

		internal class AddPlayerMessage : MessageBase
		{
			public short playerControllerId;
		}
	}
}
