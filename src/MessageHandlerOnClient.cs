/*
 * Receives the server's game messages on a client. Bind registers each handler on a NetworkClient
 * and must run before those messages arrive. Each handler reads its message and passes it to scene
 * singletons such as GameScene, Minimap and MemberStatusGroup, which must exist by then. The
 * handlers share the local player's PlayerInfo and PlayerFlock, plus the cached localSync.
 */
using UnityEngine;
using UnityEngine.Networking;
using Rallaren;
using Smooth;

public class MessageHandlerOnClient
{
	// The local player's SmoothSync, found when the server first asks it to send its transform.
	public static SmoothSync localSync;

	public static void Bind(NetworkClient client)
	{
		client.RegisterHandler((short)GameMsgType.FlockList, OnFlockList);
		client.RegisterHandler((short)GameMsgType.GameStartFailed, OnGameStartFailed);
		client.RegisterHandler((short)GameMsgType.PingToClient, OnPing);
		client.RegisterHandler((short)GameMsgType.ForceSendTransformOnClientMessage, OnForceSendTransform);
		client.RegisterHandler(MessageID.RanksAndWorldInfo, OnRanksAndWorldInfo);
		client.RegisterHandler(MessageID.NpcFlockPosition, OnNpcFlockPosition);
		client.RegisterHandler(MessageID.MemberList, OnMemberList);
		client.RegisterHandler(MessageID.MemberDisconnected, OnMemberDisconnected);
		client.RegisterHandler(MessageID.ChangeScore, OnChangeScore);
		client.RegisterHandler(MessageID.KillLog, OnKillLog);
		client.RegisterHandler(MessageID.PlayerDeadInfo, OnPlayerDeadInfo);
		client.RegisterHandler((short)Protocols.RemoteAction.AttackLink, OnAttackLink);
		client.RegisterHandler(59, OnAnimationList);
		client.RegisterHandler(Smooth.MsgType.SmoothSyncFromServerToBatch, OnSmoothSyncBatch);
	}

	public static void OnFlockList(NetworkMessage netMsg)
	{
		var message = netMsg.ReadMessage<FlockListMessage>();
		// A bot client handles the list itself, and the flock choice screen is skipped.
		if (StartGameBot.isBot)
		{
			StartGameBot.OnFlockList(message);
			return;
		}
		FlockChoice.instance.SetFlockList(message);
	}

	public static void OnGameStartFailed(NetworkMessage netMsg)
	{
		var message = netMsg.ReadMessage<GameStartFailedMessage>();
		// The fail type's enum name serves both as the analytics label and as the key of the
		// message shown to the user.
		string failType = message.failType.ToString();
		// Speed hack failures are shown to the user but not reported to analytics.
		if (message.failType != GameStartFailedMessage.FailType.SpeedHack)
		{
			Util.Analytics.StartGameError(failType);
		}

		Util.UI.DetachProgress();
		Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString(failType));
	}

	public static void OnPing(NetworkMessage netMsg)
	{
		GameScene.instance.OnPing(netMsg.ReadMessage<PingMessage>());
	}

	public static void OnForceSendTransform(NetworkMessage netMsg)
	{
		// If there is no local player yet, the request is dropped, and the next request tries the
		// lookup again.
		if (localSync == null)
		{
			GameObject localPlayer = Util.Get.LocalPlayer();
			if (localPlayer == null)
			{
				return;
			}
			localSync = localPlayer.GetComponent<SmoothSync>();
		}
		localSync.forceStateSend = true;
	}

	public static void OnRanksAndWorldInfo(NetworkMessage netMsg)
	{
		GameScene.instance.ranksMessage = netMsg.ReadMessage<RanksAndWorldInfoMessage>();
	}

	public static void OnNpcFlockPosition(NetworkMessage netMsg)
	{
		Minimap.instance.OnNpcFlockPosition(netMsg.ReadMessage<NpcFlockPositionMessage>());
	}

	public static void OnMemberList(NetworkMessage netMsg)
	{
		var message = netMsg.ReadMessage<MemberListMessage>();

		// The local member list is replaced as a whole, not merged.
		var members = PlayerFlock.local.members;
		members.Clear();
		members.AddRange(message.members);

		MemberStatusGroup.instance.OnMemberList(message.members);

		for (int i = 0; i < message.members.Length; i++)
		{
			MemberInfo info = message.members[i];
			// Entries whose player this client has not spawned arrive as null and get no arrow;
			// the local player gets no arrow either.
			if (info.player == null || info.player == PlayerInfo.local.gameObject)
			{
				continue;
			}
			int serial = info.player.GetComponent<PlayerInfo>().serial;
			Minimap.instance.CreateArrow(serial, Constants.flockMemberColors[info.colorIndex], info.player.transform.position);
		}
	}

	public static void OnMemberDisconnected(NetworkMessage netMsg)
	{
		var message = netMsg.ReadMessage<MemberDisconnectedMessage>();
		if (message.member == null)
		{
			return;
		}

		// Removes every entry for that player, so any duplicates go as well.
		PlayerFlock.local.members.RemoveAll(member => member.player == message.member);

		int serial = message.member.GetComponent<PlayerInfo>().serial;
		MemberStatusGroup.instance.OnMemberDead(serial);
		Minimap.instance.OnMemberDead(serial);
	}

	// The server sends the new total of the score's kind; the screen shows what it gained.
	public static void OnChangeScore(NetworkMessage netMsg)
	{
		var message = netMsg.ReadMessage<ChangeScoreMessage>();
		ScoreInfo scoreInfo = PlayerInfo.local.scoreInfo;
		int delta = 0;
		// Example: a stored level score of 20 and a message of 30 give a delta of 10 and store 30.
		// A score type not listed here leaves scoreInfo alone and reports a delta of 0.
		switch (message.type)
		{
		case ScoreType.Level:
			delta = message.score - scoreInfo.level;
			scoreInfo.level = message.score;
			break;
		case ScoreType.Survival:
			delta = message.score - scoreInfo.survival;
			scoreInfo.survival = message.score;
			break;
		case ScoreType.NpcKill:
			delta = message.score - scoreInfo.npcKill;
			scoreInfo.npcKill = message.score;
			break;
		case ScoreType.PlayerKill:
			delta = message.score - scoreInfo.playerKill;
			scoreInfo.playerKill = message.score;
			break;
		}
		GameScene.instance.OnChangedScore(message.type, delta);
	}

	public static void OnKillLog(NetworkMessage netMsg)
	{
		var message = netMsg.ReadMessage<KillLogMessage>();
		GameScene.instance.OnKillLog(message);

		// The kill log shows for everyone, but kill points go only to the local player, and only
		// when it made the kill.
		if (PlayerInfo.local != null && PlayerInfo.local.serial == message.attackerSerial)
		{
			GameScene.instance.AddKillPoint(message.defenderLevel);
		}
	}

	// Comes before the RPC of the death, which opens the game-over screen with this kill info.
	public static void OnPlayerDeadInfo(NetworkMessage netMsg)
	{
		var message = netMsg.ReadMessage<PlayerDeadInfoMessage>();
		PlayerInfo.local.killInfo = message.killInfo;
	}

	public static void OnAttackLink(NetworkMessage netMsg)
	{
		GameScene.instance.AddAttackLink(netMsg.ReadMessage<AttackLinkMessage>());
	}

	public static void OnAnimationList(NetworkMessage netMsg)
	{
		var message = netMsg.ReadMessage<AnimationListMessage>();

		// State changes are applied before parameters, and parameters before triggers; each loop
		// skips animals this client has not spawned.
		for (int i = 0; i < message.animations.Length; i++)
		{
			var animation = message.animations[i];
			if (animation.animal != null)
			{
				animation.animal.GetComponent<MyNetworkAnimator>().HandleAnimMsg(animation);
			}
		}

		for (int i = 0; i < message.parameters.Length; i++)
		{
			var parameters = message.parameters[i];
			if (parameters.animal != null)
			{
				parameters.animal.GetComponent<MyNetworkAnimator>().HandleAnimParamsMsg(parameters);
			}
		}

		for (int i = 0; i < message.triggers.Length; i++)
		{
			var trigger = message.triggers[i];
			if (trigger.animal != null)
			{
				trigger.animal.GetComponent<MyNetworkAnimator>().HandleAnimTriggerMsg(trigger);
			}
		}
	}

	public static void OnSmoothSyncBatch(NetworkMessage netMsg)
	{
		var message = netMsg.ReadMessage<NetworkStateList>();
		if (message.states == null)
		{
			return;
		}

		// Entries of objects this client does not have yet are null.
		for (int i = 0; i < message.states.Length; i++)
		{
			NetworkState state = message.states[i];
			// Objects this client has authority over are skipped, because it drives and sends
			// their state itself.
			if (state != null && !state.smoothSync.hasAuthority)
			{
				state.smoothSync.addState(state.state);
			}
		}
	}
}
