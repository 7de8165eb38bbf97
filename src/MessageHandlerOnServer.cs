/*
 * Registers the server's handlers for client messages and implements them. They cover session
 * acceptance, flock listing, spawning a player as a new flock's master or as a member of an
 * existing flock, NPC hits, NPC triggers, pings and forced transform sends. Bind must run before
 * clients send these message types, because NetworkServer dispatches each message id to the method
 * registered for it here. Every handler reads its payload with ReadMessage and works on the shared
 * server game mode from Util.Get.GameModeOnServer, updating its session map, flock list and
 * players.
 */
using UnityEngine;
using UnityEngine.Networking;
using Rallaren;
using System;
using Smooth;

public class MessageHandlerOnServer
{
    /// <summary>
    /// Maps each message id to its handler; the three animation ids go to MyNetworkAnimator's
    /// static server handlers instead of methods of this class.
    /// </summary>
    public static void Bind()
    {
        NetworkServer.RegisterHandler((short)GameMsgType.GameConnected, OnGameConnected);

        NetworkServer.RegisterHandler((short)GameMsgType.GetFlockList, OnGetFlockList);
        NetworkServer.RegisterHandler((short)GameMsgType.StartFlockMaster, OnStartFlockMaster);
        NetworkServer.RegisterHandler((short)GameMsgType.StartFlockMember, OnStartFlockMember);
        NetworkServer.RegisterHandler((short)GameMsgType.NpcToPlayerHit, OnNpcToPlayerHit);
        NetworkServer.RegisterHandler((short)GameMsgType.NpcTriggerEvent, OnNpcTrigger);
        NetworkServer.RegisterHandler((short)GameMsgType.GetMemberList, OnGetMemberList);

        NetworkServer.RegisterHandler(MsgType.Ping, OnPing);
        NetworkServer.RegisterHandler((short)GameMsgType.ForceSendTransformMessage, OnForceSendTransform);
        NetworkServer.RegisterHandler(MsgType.Animation, MyNetworkAnimator.OnAnimationServerMessage);
        NetworkServer.RegisterHandler(MsgType.AnimationParameters, MyNetworkAnimator.OnAnimationParametersServerMessage);
        NetworkServer.RegisterHandler(MsgType.AnimationTrigger, MyNetworkAnimator.OnAnimationTriggerServerMessage);

    }

    public static void OnGameConnected(NetworkMessage netMsg)
    {
        var gameMode = Util.Get.GameModeOnServer();
        // A connection may record its player session id only once; a repeated GameConnected for
        // the same connectionId is logged and ignored, and the first session id stays in place.
        if (gameMode.playerSessionIds.ContainsKey(netMsg.conn.connectionId))
        {
            Debug.LogError("duplication connId = " + netMsg.conn.connectionId);
            return;
        }

        var connectedMsg = netMsg.ReadMessage<GameConnectedMessage>();
        gameMode.playerSessionIds.Add(netMsg.conn.connectionId, connectedMsg.playerSessionId);

        // Acceptance is reported to the GameLift pipe only when that client instance exists;
        // otherwise the id is only recorded.
        if (GameLiftPipeClient.instance != null)
        {
            GameLiftPipeClient.instance.AcceptPlayerSession(connectedMsg.playerSessionId);
        }
    }

    public static void OnGetFlockList(NetworkMessage netMsg)
    {
        var conn = netMsg.conn;
        // Invalid connections get no reply; the reply lists flocks filtered by the requested
        // animal type and goes only to the asking connection.
        if (Util.Check.IsValidConn(conn))
        {
            var getMsg = netMsg.ReadMessage<GetFlockList>();

            var sendMsg = new FlockListMessage();
            sendMsg.FillFromFlocks(Util.Get.GameModeOnServer().flockList.flocks, getMsg.animalType);
            NetworkServer.SendToClient(conn.connectionId, (short)GameMsgType.FlockList, sendMsg);
        }
    }

    public static void OnStartFlockMaster(NetworkMessage netMsg)
    {
        if (netMsg == null)
            return;

        StartFlockMasterMessage message = netMsg.ReadMessage<StartFlockMasterMessage>();
        if (message == null)
            return;
        NetworkConnection conn = netMsg.conn;
        if (conn == null)
        {
            Debug.LogError("conn is null.");
            return;
        }

        var playerControllers = conn.playerControllers;
        if (playerControllers == null)
            return;

        // A connection that already owns a player controller cannot start again, which stops one
        // client from spawning two players.
        if (playerControllers.Count > 0)
        {
            Debug.LogError("OnStartFlockMaster already created player. nickName = " + message.nickName);
            return;
        }

        var gameMode = Util.Get.GameModeOnServer();
        // The master spawns at a start position from the network manager, then creates its own
        // flock, joins it and runs the election, in that order, so the new player is a member when
        // ElectMaster runs.
        Transform startPosition = MyNetworkManager.instance.GetStartPosition();
        GameObject playerObject = gameMode.CreatePlayer(conn, message.animalType, message.nickName, message.skinIndex, startPosition.position, message.skillTypes);
        PlayerInfo playerInfo = playerObject.GetComponent<PlayerInfo>();

        var newFlock = gameMode.flockList.AddFlock(message.flockName, message.flockPassword, playerInfo);
        newFlock.AddMember(playerInfo);
        newFlock.ElectMaster();

        // Marks the game session as started once any flock master has spawned.
        gameMode.isGameSessionStarted = true;
    }

    public static void OnStartFlockMember(NetworkMessage netMsg)
    {
        if (netMsg == null)
            return;

        StartFlockMemberMessage message = netMsg.ReadMessage<StartFlockMemberMessage>();
        if (message == null)
            return;

        NetworkConnection conn = netMsg.conn;
        if (conn == null)
        {
            Debug.LogError("conn is null.");
            return;
        }

        var playerControllers = conn.playerControllers;
        if (playerControllers == null)
            return;

        if (playerControllers.Count > 0)
        {
            Debug.LogError("OnStartFlockMember already created player. nickName = " + message.nickName);
            return;
        }

        var gameMode = Util.Get.GameModeOnServer();
        PlayerInfo masterInfo = null;
        var failType = GameStartFailedMessage.FailType.None;
        // Checks run in order and the first failure wins: missing flock, wrong password, full
        // flock, then missing master; for example, a full flock with a wrong password reports
        // PasswordNotMatch.
        var flock = gameMode.flockList.FindFlock(message.selectedFlockSerial);
        if (flock == null)
        {
            failType = GameStartFailedMessage.FailType.NotExistFlock;
        }
        else if (flock.password != message.flockPassword)
        {
            failType = GameStartFailedMessage.FailType.PasswordNotMatch;
        }
        else if (flock.members.Count >= Constants.maxPlayerFlockMemberCount)
        {
            failType = GameStartFailedMessage.FailType.FullFlock;
        }
        else
        {
            int masterSerial = flock.GetMasterPlayerSerial();
            masterInfo = gameMode.players.Find(x => x.serial == masterSerial);
            // A master serial with no matching player, or a master whose transform is gone, leaves
            // no position to spawn the member beside.
            if (masterInfo == null || masterInfo.transform == null)
            {
                failType = GameStartFailedMessage.FailType.MasterNotFound;
            }
        }

        // On failure the client gets the reason and a refreshed flock list so it can pick again,
        // and no player is created; the list uses the flock's animal type when the flock exists
        // and the requested type otherwise.
        if (failType != GameStartFailedMessage.FailType.None)
        {
            var failedMsg = new GameStartFailedMessage();
            failedMsg.failType = failType;
            NetworkServer.SendToClient(conn.connectionId, (short)GameMsgType.GameStartFailed, failedMsg);

            var flockListMsg = new FlockListMessage();
            flockListMsg.FillFromFlocks(gameMode.flockList.flocks, flock != null ? flock.animalType : message.animalType);
            NetworkServer.SendToClient(conn.connectionId, (short)GameMsgType.FlockList, flockListMsg);
            return;
        }

        // Members normally spawn at the master's position, but a start position from the network
        // manager is used when the master is not hitable.
        Vector3 startPos = masterInfo.transform.position;
        if (masterInfo.unhitableType != UnhitableType.Hitable)
        {
            Transform startPosition = MyNetworkManager.instance.GetStartPosition();
            startPos = startPosition.position;
        }

        // NumOfType means no NPC flock is chosen; startLevel up to 10 picks Rabbit, 11 to 20 Deer,
        // 21 to 30 Fox, and above 30 none, so startLevel 15 gives Deer.
        NpcAnimalType npcAnimalType = NpcAnimalType.NumOfType;
        if (message.startLevel <= 10)
        {
            npcAnimalType = NpcAnimalType.Rabbit;
        }
        else if (message.startLevel <= 20)
        {
            npcAnimalType = NpcAnimalType.Deer;
        }
        else if (message.startLevel <= 30)
        {
            npcAnimalType = NpcAnimalType.Fox;
        }
        if (npcAnimalType != NpcAnimalType.NumOfType)
        {
            var npcFlockPos = gameMode.GetNpcFlockPosition(npcAnimalType);
            // The NPC flock position replaces the start position only when its x is positive;
            // otherwise the earlier position is kept.
            if (npcFlockPos.x > 0)
            {
                startPos = npcFlockPos;
            }                       
        }

        GameObject playerObject = gameMode.CreatePlayer(conn, message.animalType, message.nickName, message.skinIndex, startPos, message.skillTypes);
        // The member joins after spawning; unlike OnStartFlockMaster, no election runs and
        // isGameSessionStarted is left unchanged.
        flock.AddMember(playerObject.GetComponent<PlayerInfo>());
    }

    public static void OnNpcToPlayerHit(NetworkMessage netMsg)
    {
        var hitMessage = netMsg.ReadMessage<NpcToPlayerHitMessage>();
        if (hitMessage.attacker == null || hitMessage.defender == null)
            return;

        // Only the client that owns the defender may report the defender being hit; reports about
        // other players are dropped.
        if (hitMessage.defender.GetComponent<NetworkIdentity>().connectionToClient != netMsg.conn)
            return;

        NpcInfo attackerInfo = hitMessage.attacker.GetComponent<NpcInfo>();
        PlayerInfo defenderInfo = hitMessage.defender.GetComponent<PlayerInfo>();

        // Dead attackers or defenders, and defenders that are not hitable, take no damage.
        if (attackerInfo.IsDead() || defenderInfo.IsDead())
            return;

        if (defenderInfo.unhitableType != UnhitableType.Hitable)
            return;

        // Magic NPCs hit as if they were Constants.magicNpcAttackPowerIncreaseLevel levels higher,
        // and the damage is the NPC attack power for that level.
        int attackerLevel = attackerInfo.level;
        if (attackerInfo.isMagicNpc)
        {
            attackerLevel += Constants.magicNpcAttackPowerIncreaseLevel;
        }

        int attackerDamage = Helper.GetNpcStatusByLevelAsInt(attackerInfo.animalType, StatusType.AttackPower, attackerLevel);
        int reduceDamage = 0;
        // The Ambition skill removes a share of the damage, truncated to int; with attack 100 and
        // a rate of 0.3, 30 is removed and 70 is dealt.
        if (Util.Check.IsContainSkill(defenderInfo, SkillType.Ambition))
        {
            reduceDamage += (int)(attackerDamage * Constants.ambitionNpcDamageReduceRate);
        }
        attackerDamage -= reduceDamage;

        defenderInfo.Damage(attackerDamage);

        // After a lethal hit, the attacking NPC's flock drops its trace target if that target was
        // this defender.
        if (defenderInfo.IsDead() && attackerInfo.flock != null && attackerInfo.flock.traceTarget == defenderInfo.gameObject)
        {
            attackerInfo.flock.traceTarget = null;
        }
    }

    public static void OnNpcTrigger(NetworkMessage netMsg)
    {
        var triggerMessage = netMsg.ReadMessage<NpcOnTriggerMessage>();
        if (triggerMessage.npc == null)
            return;

        // The trigger is set on the server's Animator first and then sent on through the NpcHit
        // RPC call.
        triggerMessage.npc.GetComponent<Animator>().SetTrigger(triggerMessage.hash);
        triggerMessage.npc.GetComponent<NpcHit>().CallRpcOnTrigger(triggerMessage.hash);
    }

    public static void OnGetMemberList(NetworkMessage netMsg)
    {
        // The connection's first player controller is taken as the requester, and the game mode
        // sends the member list for that player.
        var controllers = netMsg.conn.playerControllers;
        if (controllers.Count <= 0)
        {
            Debug.LogError("netMsg.conn.playerControllers.Count is zero");
            return;
        }

        var playerObj = controllers[0].gameObject;
        if (playerObj == null)
        {
            Debug.LogError("gameObject is null.");
            return;
        }
        Util.Get.GameModeOnServer().SendMemberList(playerObj.GetComponent<PlayerInfo>());
    }

    public static void OnPing(NetworkMessage netMsg)
    {
        PingMessage message = netMsg.ReadMessage<PingMessage>();
        if (message.sendPlayer == null)
        {
            Debug.LogError("message.player is null.");
            return;
        }
        // The ping is relayed unchanged to every member of the sender's flock that has a valid
        // connection, the sender included.
        int flockSerial = message.sendPlayer.GetComponent<PlayerInfo>().flockSerial;
        var flock = Util.Get.GameModeOnServer().flockList.FindFlock(flockSerial);
        if (flock == null)
        {
            Debug.LogError("flock is null.");
            return;
        }

        var members = flock.members;
        int memberCount = members.Count;
        for (int i = 0; i < memberCount; i++)
        {
            var mem = members[i];
            // Members without playerInfo are logged and skipped so that the rest still receive the
            // ping.
            if (mem.playerInfo == null)
            {
                Debug.LogError("member.playerInfo is null.");
                continue;
            }

            var conn = mem.playerInfo.iden.connectionToClient;
            if (Util.Check.IsValidConn(conn))
            {
                NetworkServer.SendToClient(conn.connectionId, (short)GameMsgType.PingToClient, message);

                // For each member that received the ping, the pinged target is registered with
                // that member's proximity checker through AddFixedObserverForPing.
                if (message.target != null)
                {
                    mem.playerInfo.GetComponent<PlayerNetworkProximityChecker>().AddFixedObserverForPing(message.target);
                }
            }
        }
    }

    public static void OnForceSendTransform(NetworkMessage netMsg)
    {
        ForceSendTransformMessage message = netMsg.ReadMessage<ForceSendTransformMessage>();
        if (message.animal == null)
        {
            return;
        }

        // If the animal has a valid client connection, that client is told to send its transform;
        // otherwise the server's own SmoothSync, when present, is flagged to send its state.
        var conn = message.animal.GetComponent<NetworkIdentity>().connectionToClient;
        if (Util.Check.IsValidConn(conn))
        {
            ForceSendTransformOnClientMessage sendMessage = new ForceSendTransformOnClientMessage();
            NetworkServer.SendToClient(conn.connectionId, (short)GameMsgType.ForceSendTransformOnClientMessage, sendMessage);
        }
        else 
        {
            var smoothSync = message.animal.GetComponent<SmoothSync>();
            if (smoothSync != null)
            {
                smoothSync.forceStateSend = true;
            }
        }
    }
}
