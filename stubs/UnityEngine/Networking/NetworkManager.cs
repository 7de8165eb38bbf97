// Stand-in for UNet's UnityEngine.Networking.NetworkManager: starts the server or the client, loads the online/offline scenes, and has UNet's default callbacks.
using System.Collections.Generic;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;
		static readonly List<Transform> s_StartPositions = new List<Transform>();

		public string networkAddress = "localhost";
		public int networkPort = 7777;
		public string offlineScene = "";
		public string onlineScene = "";
		public GameObject playerPrefab;
		public bool autoCreatePlayer = true;

		public NetworkClient client;

		string m_PendingServerScene;
		string m_PendingClientScene;
		NetworkConnection m_ClientReadyConnection;
		bool m_ClientLoadedScene;

		// As Unity's: the first manager survives scene loads; a copy in a reloaded scene is destroyed.
		protected virtual void Awake()
		{
			if (singleton != null && singleton != this)
			{
				Destroy(gameObject);
				return;
			}
			DontDestroyOnLoad(gameObject);
			singleton = this;
		}

		internal static void RegisterStartPosition(Transform start)
		{
			s_StartPositions.Add(start);
		}

		internal static void UnRegisterStartPosition(Transform start)
		{
			s_StartPositions.Remove(start);
		}

		static string ActiveSceneName()
		{
			return SceneManager.GetActiveScene().name;
		}

		public bool StartServer(ConnectionConfig config, int maxConnections)
		{
			singleton = this;
			// config and maxConnections are not used here, unlike UNet, and the server only
			// listens on networkPort.
			if (!NetworkServer.Listen(networkPort))
				return false;
			NetworkServer.RegisterHandler(MsgType.Disconnect, OnServerDisconnectInternal);
			NetworkServer.RegisterHandler(MsgType.AddPlayer, OnServerAddPlayerInternal);
			if (!string.IsNullOrEmpty(onlineScene) && onlineScene != offlineScene && onlineScene != ActiveSceneName())
				ServerChangeScene(onlineScene);
			else
				NetworkServer.SpawnObjects();
			return true;
		}

		void ServerChangeScene(string newSceneName)
		{
			m_PendingServerScene = newSceneName;
			// Unlike UNet, the scene loads through LoadScene rather than asynchronously, and no
			// Scene message goes to clients; CheckSceneLoaded spawns once the scene is active.
			SceneManager.LoadScene(newSceneName);
		}

		public NetworkClient StartClient(MatchInfo info, ConnectionConfig config)
		{
			singleton = this;
			// info and config are not used here, so there is no match relay, only a plain connect
			// to networkAddress.
			client = new NetworkClient();
			client.RegisterHandler(MsgType.Connect, OnClientConnectInternal);
			client.RegisterHandler(MsgType.Disconnect, OnClientDisconnectInternal);
			client.Connect(networkAddress, networkPort);
			return client;
		}

		public void StopClient()
		{
			if (client != null)
			{
				client.Disconnect();
				client.Shutdown();
				client = null;
			}
			ClientScene.DestroyAllClientObjects();
			m_PendingClientScene = null;
			m_ClientReadyConnection = null;
			if (!string.IsNullOrEmpty(offlineScene))
				SceneManager.LoadScene(offlineScene);
		}

		// Called every frame by the stand-in's loop: finishes a scene change once the scene is there.
		internal void CheckSceneLoaded()
		{
			if (m_PendingServerScene != null && ActiveSceneName() == m_PendingServerScene)
			{
				m_PendingServerScene = null;
				NetworkServer.SpawnObjects();
			}
			if (m_PendingClientScene != null && ActiveSceneName() == m_PendingClientScene)
			{
				m_PendingClientScene = null;
				NetworkConnection conn = m_ClientReadyConnection;
				m_ClientReadyConnection = null;
				m_ClientLoadedScene = true;
				OnClientConnect(conn);
				if (client != null)
					OnClientSceneChanged(client.connection);
			}
		}

		public Transform GetStartPosition()
		{
			s_StartPositions.RemoveAll(t => t == null);
			if (s_StartPositions.Count == 0)
				return null;
			// The pick is always random, and UNet's round-robin playerSpawnMethod is not offered.
			return s_StartPositions[Random.Range(0, s_StartPositions.Count)];
		}

		void OnServerDisconnectInternal(NetworkMessage netMsg)
		{
			OnServerDisconnect(netMsg.conn);
		}

		void OnServerAddPlayerInternal(NetworkMessage netMsg)
		{
			var msg = netMsg.ReadMessage<ClientScene.AddPlayerMessage>();
			OnServerAddPlayer(netMsg.conn, msg.playerControllerId);
		}

		void OnClientConnectInternal(NetworkMessage netMsg)
		{
			if (string.IsNullOrEmpty(onlineScene) || onlineScene == offlineScene || ActiveSceneName() == onlineScene)
			{
				m_ClientLoadedScene = false;
				OnClientConnect(netMsg.conn);
				return;
			}
			// Unlike UNet, where the client waits for the server's Scene message, the client loads
			// onlineScene itself and finishes in CheckSceneLoaded.
			m_ClientReadyConnection = netMsg.conn;
			m_PendingClientScene = onlineScene;
			SceneManager.LoadScene(onlineScene);
		}

		void OnClientDisconnectInternal(NetworkMessage netMsg)
		{
			OnClientDisconnect(netMsg.conn);
		}

		public virtual void OnServerDisconnect(NetworkConnection conn)
		{
			NetworkServer.DestroyPlayersForConnection(conn);
		}

		public virtual void OnServerReady(NetworkConnection conn)
		{
			NetworkServer.SetClientReady(conn);
		}

		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			if (playerPrefab == null)
			{
				Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
				return;
			}
			Transform start = GetStartPosition();
			GameObject player = start != null
				? Instantiate(playerPrefab, start.position, start.rotation)
				: Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
			NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
		}

		public virtual void OnClientConnect(NetworkConnection conn)
		{
			if (m_ClientLoadedScene)
				return;
			ClientScene.Ready(conn);
			if (autoCreatePlayer)
				ClientScene.AddPlayer(0);
		}

		public virtual void OnClientDisconnect(NetworkConnection conn)
		{
			StopClient();
		}

		public virtual void OnClientSceneChanged(NetworkConnection conn)
		{
			ClientScene.Ready(conn);
			if (autoCreatePlayer && ClientScene.localPlayers.Count == 0)
				ClientScene.AddPlayer(0);
		}
	}
}
