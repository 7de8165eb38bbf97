using UnityEngine;
using UnityEngine.Networking;

public class MyNetworkManager : NetworkManager
{
	// The manager that NetworkManager keeps across scenes; a copy in a reloaded menu scene is not it.
	public static MyNetworkManager instance
	{
		get { return (MyNetworkManager)singleton; }
	}

	public string nickName;
	public string playerSessionId;

	public override void OnServerDisconnect(NetworkConnection conn)
	{
		var gameMode = Util.Get.GameModeOnServer();

		// The session is removed first: destroying the last player terminates the game session.
		string sessionId;
		if (gameMode.playerSessionIds.TryGetValue(conn.connectionId, out sessionId))
		{
			if (GameLiftPipeClient.instance != null)
			{
				GameLiftPipeClient.instance.RemovePlayerSession(sessionId);
			}
			gameMode.playerSessionIds.Remove(conn.connectionId);
		}

		var controllers = conn.playerControllers;
		if (controllers.Count > 0 && controllers[0].gameObject != null)
		{
			gameMode.OnPlayerDestroyed(controllers[0].gameObject);
		}

		// Destroys the player's objects, so a second call for the same connection finds nothing.
		base.OnServerDisconnect(conn);
	}

	public override void OnClientConnect(NetworkConnection conn)
	{
		base.OnClientConnect(conn);

		MessageHandlerOnClient.Bind(client);

		var message = new GameConnectedMessage() { playerSessionId = playerSessionId };
		client.Send((short)GameMsgType.GameConnected, message);
	}
}
