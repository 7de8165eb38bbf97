/*
 * Runs the authoritative server side of a match: it creates and removes players, spawns NPC flocks
 * and meat drops, and sends ranking, NPC positions, score, kill and flock-member messages to
 * clients. OnStartServer binds message handlers, builds the NPC flocks from tagged areas and turns
 * off client-only scene objects. After that, Update drives timed jobs from System.DateTime ticks:
 * rank broadcast and idle checks, NPC flock positions, speed-hack checks, golden rabbit spawning
 * and the batch sender. The players list is the shared state most of these methods read.
 * SendRankInfoToAll re-sorts it in place, and players are added to it by OnPlayerCreated and
 * removed by OnPlayerDestroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Lean.Pool;
using Norritec.UltimateTextDamage;

public partial class GameMode : NetworkBehaviour
{
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened GameMode.
	/// </summary>
	public static GameMode instance;

	/// <summary>
	/// Built once on first use and then reused for every rank broadcast, with its fields
	/// overwritten each time.
	/// </summary>
	private static RanksAndWorldInfoMessage ranksMessage;

	private static WaitForSeconds meatWait = new WaitForSeconds (Rallaren.Constants.meatDropTerm);
	private static WaitForSeconds goldenMeatWait = new WaitForSeconds (0.1f);

	/// <summary>
	/// Built on the first NPC broadcast, with its array sized to the NPC flock count at that
	/// moment.
	/// </summary>
	private static NpcFlockPositionMessage npcFlockMessage;

	public Dictionary<int, string> playerSessionIds = new Dictionary<int, string> ();
	public List<PlayerInfo> players = new List<PlayerInfo> ();
	public FlockList flockList = new FlockList ();
	private List<NpcFlock> npcFlocks = new List<NpcFlock> ();
	private NpcFlock goldenRabbitFlock;
	private GameObject[] defenceAreas;
	private GameObject[] attackAreas;
	/// <summary>
	/// Counts consecutive 5-second rank ticks with zero players after the session has started;
	/// Update quits once it reaches 50, which is about 250 seconds.
	/// </summary>
	private int playerZeroContinueCount;
	public bool isGameSessionStarted;
	private System.DateTime lastRankUpdateTime = System.DateTime.Now;
	private System.DateTime npcFlockSendTime = System.DateTime.Now;
	private System.DateTime speedHackCheckTime = System.DateTime.Now;
	public bool isMakeNpc = true;
	private System.DateTime lastGoldenRabbitGenTime = System.DateTime.Now;

	private WaitForSeconds speedHackOutWait = new WaitForSeconds(10f);
	/// <summary>
	/// Squared 2D distance allowed between two one-second speed checks; comparing squares avoids a
	/// square root.
	/// </summary>
	private float tigerLimitSqrSpeed = 2360f;
	private float wolfLimitSqrSpeed = 2820f;
	private float bearLimitSqrSpeed = 1890f;

	private void Awake ()
	{
		instance = this;
	}

	public override void OnStartServer ()
	{
		MessageHandlerOnServer.Bind ();
		if (isMakeNpc)
		{
			MakeNpcFlocks ();
		}
		GameObjectCache.instance.mainCanvas.SetActive (false);
		UltimateTextDamageManager.instance.gameObject.SetActive (false);
		GameObjectCache.instance.mainCamera.SetActive (false);
		GameObject.FindGameObjectWithTag ("TerrainProps").SetActive (false);
		GameObject.FindGameObjectWithTag ("Light").SetActive (false);
		GameObject.FindGameObjectWithTag ("EventSystem").SetActive (false);

		Application.targetFrameRate = 60;

		BatchSender.instance.isActive = true;
		NetworkServer.maxDelay = 0.01f;

		gameObject.AddComponent<GameLiftPipeClient> ();
	}

	private void OnApplicationQuit ()
	{
		Debug.Log ("Log Copy");
		string path = Util.Get.LogFilePath ();
		string fileName = Util.Get.PortFromCommandLineArgs ().ToString () + "_" + System.DateTime.Now.ToString ("yyyyMMdd_HHmmss") + ".txt";
		System.IO.File.Copy (path, fileName);
	}

	/// <summary>
	/// DateTime ticks are 100 ns, so 50,000,000 is 5 s, 30,000,000 is 3 s and 10,000,000 is 1 s.
	/// Each timer restarts from the time it last fired, not from a fixed schedule.
	/// </summary>
	private void Update ()
	{
		long ticks = System.DateTime.Now.Ticks;
		if (ticks - lastRankUpdateTime.Ticks > 50000000L)
		{
			SendRankInfoToAll ();
			lastRankUpdateTime = System.DateTime.Now;
			if (players.Count == 0)
			{
				if (isGameSessionStarted)
				{
					playerZeroContinueCount++;
				}
			}
			else
			{
				playerZeroContinueCount = 0;
			}
			// This test runs even when players are present, but the counter was reset to 0 just
			// above, so it can only pass after 50 empty ticks in a row.
			if (playerZeroContinueCount >= 50)
			{
				if (GameLiftPipeClient.instance != null)
				{
					GameLiftPipeClient.instance.TerminateGameSession ();
				}
				Debug.Log ("TerminateGameSession. player is zero state.");
				Application.Quit ();
			}
			Debug.Log ("Now = " + System.DateTime.Now.ToString ());
		}
		if (ticks - npcFlockSendTime.Ticks > 30000000L)
		{
			SendNpcFlockPositionToAll ();
			npcFlockSendTime = System.DateTime.Now;
		}
		if (ticks - speedHackCheckTime.Ticks > 10000000L)
		{
			CheckSpeedHack ();
			speedHackCheckTime = System.DateTime.Now;
		}
		
		// defenceAreas stays null until MakeNpcFlocks has run, so no golden rabbits spawn when
		// isMakeNpc was false at server start.
		if(defenceAreas != null && defenceAreas.Length + attackAreas.Length > 0 && ticks - lastGoldenRabbitGenTime.Ticks > Rallaren.Constants.goldenRabbitGenTerm)
		{
			int totalAreaCount = defenceAreas.Length + attackAreas.Length;
			// Picks one area out of both arrays together. For example, with 3 defence areas and 2
			// attack areas, 0..2 selects a defence area, and 3 maps to attackAreas[0].
			int random = Random.Range(0,totalAreaCount);
			GameObject area = null;
			if(random < defenceAreas.Length)
			{
				area = defenceAreas[random];
			}
			else
			{
				area = attackAreas[random - defenceAreas.Length];
			}

			// Random.Range with int arguments excludes its upper bound, so the +1 makes
			// goldenRabbitCountRange.y a possible count.
			Rallaren.NpcFlockInfo[] goldenRabbitFlockInfos = {new Rallaren.NpcFlockInfo{animalType = Rallaren.NpcAnimalType.Rabbit, areaRadius = 30f, levelRange = Rallaren.Constants.goldenRabbitLevelRange, maxNpcCount = Random.Range(Rallaren.Constants.goldenRabbitCountRange.x, Rallaren.Constants.goldenRabbitCountRange.y + 1)}};
			// The new flock replaces the one in goldenRabbitFlock, whose position
			// SendNpcFlockPositionToAll reports.
			goldenRabbitFlock = MakeNpcFlock(area, goldenRabbitFlockInfos, NpcFlockType.Defence, true);
			lastGoldenRabbitGenTime = System.DateTime.Now;
		}
		
		if (BatchSender.instance.isActive) 
		{
			BatchSender.instance.Update ();
		}

	}

	/// <summary>
	/// Called about once a second from Update. It measures how far each player moved on the XZ
	/// plane since the last check.
	/// </summary>
	private void CheckSpeedHack ()
	{
		for(int i = 0, iMax = players.Count; i < iMax; ++i)
		{
			PlayerInfo playerInfo = players[i];

			Vector3 pos = playerInfo.trans.position;
			Vector2 position2d = new Vector2 (pos.x, pos.z);
			if (playerInfo.lastPosition2dForHackCheck.x > 1900) // 1900은 나비의 시작 포지션 값이다.
			{
				playerInfo.lastPosition2dForHackCheck = position2d;
				continue;
			}

			// Example: moving 40 on x and 30 on z gives 2500. That is at or above the tiger limit
			// of 2360, so it counts as a violation, but it is under the wolf limit of 2820.
			float distCompare = (position2d - playerInfo.lastPosition2dForHackCheck).sqrMagnitude;
			switch (playerInfo.animalType)
			{
			case Rallaren.PlayerAnimalType.Tiger:
				if (distCompare < tigerLimitSqrSpeed)
				{
					playerInfo.lastPosition2dForHackCheck = position2d;
					continue;
				}
				break;
			case Rallaren.PlayerAnimalType.Wolf:
				if (distCompare < wolfLimitSqrSpeed)
				{
					playerInfo.lastPosition2dForHackCheck = position2d;
					continue;
				}
				break;
			case Rallaren.PlayerAnimalType.Bear:
				if (distCompare < bearLimitSqrSpeed)
				{
					playerInfo.lastPosition2dForHackCheck = position2d;
					continue;
				}
				break;
			// Animal types with no case here skip the limit test and fall through to the violation
			// counting below.
			default:
				break;
			}
			
			playerInfo.lastPosition2dForHackCheck = position2d;

			// MinValue means no earlier violation. Otherwise violations more than 60 s apart
			// restart the count at 1. For example, violations at 0 s, 20 s and 50 s reach a count
			// of 3, while violations at 0 s and 70 s leave the count at 1.
			if (playerInfo.hackCheckTime == System.DateTime.MinValue)
			{
				playerInfo.hackCount = 1;
			}
			else
			{
				System.TimeSpan diff = System.DateTime.Now - playerInfo.hackCheckTime;
				if (diff.TotalSeconds > 60)
				{
					playerInfo.hackCount = 1;
				}
				else
				{
					playerInfo.hackCount++;
				}
			}
			playerInfo.hackCheckTime = System.DateTime.Now;
			
			// Equality rather than >= means the punishment coroutine starts only when the count
			// steps onto 3.
			if(playerInfo.hackCount == 3)
			{
				StartCoroutine(PunishHackUser(playerInfo));
			}
		}
	}

	/// <summary>
	/// Tells the client it was removed for speed hacking, waits 10 seconds, then disconnects it
	/// through the network manager and then the connection.
	/// </summary>
	private IEnumerator PunishHackUser(PlayerInfo playerInfo)
	{
		if(playerInfo == null)
		{
			yield break;
		}

		NetworkConnection conn = playerInfo.GetComponent<NetworkIdentity>().connectionToClient;
		if (Util.Check.IsValidConn (conn))
		{
			GameStartFailedMessage message = new GameStartFailedMessage() { failType = GameStartFailedMessage.FailType.SpeedHack };
			NetworkServer.SendToClient(conn.connectionId, MessageID.GameStartFailed, message);
		}

		Debug.LogError("found speed hack player. nick = " + playerInfo.nickName + ", level = " + playerInfo.level + ", flockName = " + playerInfo.flockName);

		yield return speedHackOutWait;

		if (conn == null)
		{
			yield break;
		}
		MyNetworkManager.instance.OnServerDisconnect(conn);
		conn.Disconnect();
	}

	/// <summary>
	/// Runs every 5 seconds. It sorts players by total score, then level, both descending, with
	/// nulls placed last. It sends each player the top five plus that player's own rank, then
	/// disconnects players who are idle or timed out.
	/// </summary>
	private void SendRankInfoToAll ()
	{
		if (players.Count <= 0)
		{
			return;
		}

		players.Sort (delegate (PlayerInfo x, PlayerInfo y)
		{
			if (x == null && y == null)
			{
				return 0;
			}
			else if (x == null)
			{
				return 1;
			}
			else if (y == null)
			{
				return -1;
			}

			int xScore = x.scoreInfo.GetTotal ();
			int yScore = y.scoreInfo.GetTotal ();

			if (xScore < yScore)
			{
				return 1;
			}
			else if (xScore > yScore)
			{
				return -1;
			}

			if (x.level < y.level)
			{
				return 1;
			}
			else if (x.level > y.level)
			{
				return -1;
			}

			return 0;
		});

		if (ranksMessage == null)
		{
			ranksMessage = new RanksAndWorldInfoMessage () { top5Ranks = new RankInfo[5], myRank = new RankInfo () };
			for (int i = 0; i < 5; ++i)
			{
				ranksMessage.top5Ranks [i] = new RankInfo ();
			}
		}

		for (int i = 0; i < 5; ++i)
		{
			int rank = i + 1;
			// With fewer than five players, the unused slots are cleared so old entries are not
			// resent.
			if (rank > this.players.Count)
			{
				ranksMessage.top5Ranks [i].Clear ();
			}
			else
			{
				ranksMessage.top5Ranks [i].Set (rank, this.players [i]);
			}
		}

		ranksMessage.playerCount = this.players.Count;
		ranksMessage.flockCount = flockList.flocks.Count;

		System.DateTime now = System.DateTime.Now;
		List<NetworkConnection> disconnectTargets = new List<NetworkConnection> ();
		for (int i = 0, iMax = this.players.Count; i < iMax; ++i)
		{
			int rank = i + 1;
			PlayerInfo player = this.players [i];

			// The shared myRank entry is overwritten for each player just before that player's
			// send.
			ranksMessage.myRank.Set (rank, player);

			NetworkConnection conn = player.iden.connectionToClient;
			if (Util.Check.IsValidConn (conn))
			{
				NetworkServer.SendToClient (conn.connectionId, MessageID.RanksAndWorldInfo, ranksMessage);
			}
			
			if (conn != null)
			{
				long ticks = now.Ticks;
				// The else-if chain records at most one reason per player. In order, these are:
				// dead too long, inactive too long, or no network check within the timeout.
				if (player.IsDead () && ticks - player.deadTime.Ticks > Rallaren.Constants.disconnectionTermAfterDead)
				{
					disconnectTargets.Add (conn);
				}
				else if (ticks - player.lastActivityTime.Ticks > Rallaren.Constants.diveTimeoutTerm)
				{
					PlayerInput playerInput = player.GetComponent<PlayerInput> ();
					// A player with no recent score activity is still kept if a dash ended within
					// the same term. A player with no PlayerInput is dropped.
					if (playerInput == null || ticks - playerInput.lastDashEndTime.Ticks > Rallaren.Constants.diveTimeoutTerm)
					{
						disconnectTargets.Add (conn);
					}
				}
				else if (ticks - player.lastNetworkCheckTime.Ticks > Rallaren.Constants.networkCheckTimeoutTerm)
				{
					Debug.LogError ("found network stop player. nick = " + player.nickName + ", level = " + player.level + ", flockName = " + player.flockName);
					disconnectTargets.Add (conn);
				}
			}
		}

		// Connections are collected first and disconnected only after the loop has finished
		// walking the sorted list.
		for (int i = 0; i < disconnectTargets.Count; ++i)
		{
			NetworkConnection conn = disconnectTargets [i];
			MyNetworkManager.instance.OnServerDisconnect (conn);
			conn.Disconnect ();
		}
	}

	/// <summary>
	/// Runs every 3 seconds. It sends every player the average position of each NPC flock and of
	/// the current golden rabbit flock.
	/// </summary>
	private void SendNpcFlockPositionToAll ()
	{
		if (players.Count <= 0)
		{
			return;
		}

		int npcFlockCount = npcFlocks.Count;
		// Animal types are written only on creation. Later calls refresh just the positions, for
		// the first npcFlockCount entries.
		if (npcFlockMessage == null)
		{
			npcFlockMessage = new NpcFlockPositionMessage ();
			npcFlockMessage.flockInfos = new NpcFlockInfo[npcFlockCount];
			for (int i = 0; i < npcFlockCount; ++i)
			{
				NpcFlockInfo npcFlockInfo = new NpcFlockInfo ();
				npcFlockInfo.animalType = npcFlocks [i].npcAnimalType;
				npcFlockMessage.flockInfos [i] = npcFlockInfo;
			}
		}

		for (int i = 0; i < npcFlockCount; ++i)
		{
			npcFlockMessage.flockInfos [i].flockPosition = npcFlocks [i].GetNpcsAvgPosition ();
		}

		if (goldenRabbitFlock == null)
		{
			// Vector3.zero stands for "no golden rabbit flock" in the message.
			npcFlockMessage.goldenRabbitFlockPosition = Vector3.zero;
		}
		else
		{
			npcFlockMessage.goldenRabbitFlockPosition = goldenRabbitFlock.GetNpcsAvgPosition();
		}
			
		for (int i = 0, iMax = players.Count; i < iMax; ++i)
		{
			PlayerInfo player = players [i];
			NetworkConnection conn = player.iden.connectionToClient;
			if (Util.Check.IsValidConn (conn))
			{
				NetworkServer.SendToClient (conn.connectionId, MessageID.NpcFlockPosition, npcFlockMessage);
			}
		}
	}

	/// <summary>
	/// Animal types without a prefab case leave playerPrefab null when it is passed to Instantiate.
	/// </summary>
	public GameObject CreatePlayer (NetworkConnection conn, Rallaren.PlayerAnimalType animalType, string nickName, int skinIndex, Vector3 pos, int[] skillTypes)
	{
		GameObject playerPrefab = null;
		switch (animalType)
		{
		case Rallaren.PlayerAnimalType.Tiger:
			playerPrefab = GameObjectSpawner.instance.playerTiger;
			break;
		case Rallaren.PlayerAnimalType.Wolf:
			playerPrefab = GameObjectSpawner.instance.playerWolf;
			break;
		case Rallaren.PlayerAnimalType.Bear:
			playerPrefab = GameObjectSpawner.instance.playerBear;
			break;
		default:
			break;
		}
			
		GameObject player = Instantiate (playerPrefab, pos, Quaternion.identity);

		PlayerInfo info = player.GetComponent<PlayerInfo> ();
		info.InitOnServer (animalType, nickName, skinIndex, skillTypes);

		// Controller id 0 is used for every player. The player must be registered with the
		// connection before OnPlayerCreated announces it by RPC.
		NetworkServer.AddPlayerForConnection (conn, player, 0);

		OnPlayerCreated (info);

		return player;
	}

	public void OnPlayerCreated (PlayerInfo player)
	{
		this.players.Add (player);

		player.CallRpcOnPlayerCreated ();
	}

	/// <summary>
	/// A player who leaves while alive drops meat scaled by level at their position. The rest of
	/// the player's flock is told about the departure before the player leaves the flock and the
	/// players list.
	/// </summary>
	public void OnPlayerDestroyed (GameObject player)
	{
		PlayerInfo info = player.GetComponent<PlayerInfo> ();

		if (!info.IsDead ())
		{
			Util.Get.GameModeOnServer ().OnAnimalDead (info.transform.position, (int)(info.level * Rallaren.Constants.playerBounsMeatDropRate));
		}

		Flock flock = flockList.FindFlock (info.flockSerial);
		if (flock != null)
		{
			MemberDisconnectedMessage message = new MemberDisconnectedMessage () { member = player };
			for (int i = 0, iMax = flock.members.Count; i < iMax; ++i)
			{
				FlockMember member = flock.members [i];
				if (member.playerSerial == info.serial)
				{
					// 나는 보내지 않는다.
					continue;
				}

				NetworkConnection conn = member.playerInfo.iden.connectionToClient;
				if (!Util.Check.IsValidConn (conn))
				{
					continue;
				}

				NetworkServer.SendToClient (conn.connectionId, MessageID.MemberDisconnected, message);
			}
		}

		flockList.ExitPlayer (info);

		this.players.Remove (info);

		// The match ends and the process quits as soon as the last player is removed.
		if (players.Count <= 0)
		{
			if (GameLiftPipeClient.instance != null)
			{
				GameLiftPipeClient.instance.TerminateGameSession ();
			}
			Debug.Log ("TerminateGameSession.");
			Application.Quit ();
		}
	}

	/// <summary>
	/// Sends the flock's member list to every member with a valid connection, including the given
	/// player. Nothing is sent if the player is null or its flockSerial matches no flock.
	/// </summary>
	public void SendMemberList (PlayerInfo player)
	{
		if (player == null)
		{
			return;
		}
		Flock flock = null;
		if (!flockList.flocks.TryGetValue (player.flockSerial, out flock))
		{
			return;
		}

		MemberListMessage message = new MemberListMessage ();
		message.FillFromFlock (flock);

		for (int i = 0, iMax = flock.members.Count; i < iMax; ++i)
		{
			NetworkConnection conn = flock.members [i].playerInfo.iden.connectionToClient;
			if (!Util.Check.IsValidConn (conn))
			{
				continue;
			}

			NetworkServer.SendToClient (conn.connectionId, MessageID.MemberList, message);
		}
	}

	public void OnAnimalDead (Vector3 deadPosition, int animalLevel, bool isGoldenRabbit = false)
	{
		Vector3 pos = deadPosition;
		// Raises the drop point by one unit above the death position.
		pos.y++;

		if(isGoldenRabbit)
		{		
			// The golden meat size grows with the player count: 1 under 30 players, 2 under 60,
			// and 3 otherwise.
			int size = 0;
			if(players.Count < 30)
			{
				size = 1;
			}
			else if(players.Count < 60)
			{
				size = 2;
			}
			else
			{
				size = 3;
			}
			StartCoroutine(DropGoldenMeatsUseDelay(pos, size));
		}
		else
		{
			// Level 1 drops exactly meatBasicDropCount, and each extra level adds
			// meatBasicDropCount * meatDropIncreaseFactor, truncated to an int.
			int totalMeatDrop = Rallaren.Constants.meatBasicDropCount + (int)(Rallaren.Constants.meatBasicDropCount * Rallaren.Constants.meatDropIncreaseFactor * (animalLevel - 1));
			List<int> meatSizeList = new List<int>();
			// Splits the total into pieces of at most 100. For example, 250 becomes [100, 100,
			// 50], and a total of 0 or less gives no pieces.
			while(totalMeatDrop > 0)
			{
				int size = Mathf.Min(totalMeatDrop, 100);
				meatSizeList.Add(size);
				totalMeatDrop -= size;
			}

			StartCoroutine(DropMeatsUseDelay(pos, meatSizeList));
		}
	}

	/// <summary>
	/// Spawns one meat per size, waiting meatDropTerm between spawns.
	/// </summary>
	IEnumerator DropMeatsUseDelay(Vector3 dropPosition, List<int> meatSizes)
	{
		int n = meatSizes.Count;
		for(int i = 0; i < n; ++i)
		{
			DropMeat(dropPosition, meatSizes[i]);
			yield return meatWait;
		}
	}

	/// <summary>
	/// Takes a pooled meat, sets its size and spawns it on clients. It then throws the meat with a
	/// random yaw, a tilt between the two reference directions and a speed between 3 and 6.
	/// </summary>
	public void DropMeat(Vector3 position, int meatSize)
	{
		GameObject meatInstance = LeanPool.Spawn (GameObjectSpawner.instance.meat, position, Quaternion.identity);
		meatInstance.GetComponent<Meat> ().InitOnServer (meatSize);

		NetworkServer.Spawn (meatInstance);

		Quaternion rotation = Quaternion.Euler (0, Random.Range (0f, 360f), 0f);

		Vector3 lower = rotation * meatLowerDirection;
		Vector3 upper = rotation * meatUpperDirection;

		Vector3 direction = Vector3.Slerp (lower, upper, Random.Range (0f, 1f));
		Vector3 force = direction * Random.Range (3f, 6f);

		meatInstance.GetComponent<Throwable> ().StartToThrow (force);
	}

	/// <summary>
	/// Vector3.up tilted 70 degrees about the x axis. meatUpperDirection below uses 50 degrees, so
	/// DropMeat throws land between those tilts from vertical.
	/// </summary>
	static readonly Vector3 meatLowerDirection = Quaternion.Euler(70, 0, 0) * Vector3.up;

	static readonly Vector3 meatUpperDirection = Quaternion.Euler(50, 0, 0) * Vector3.up;

	/// <summary>
	/// Angles 0, 45, ... 315 give eight golden meats in a ring, spawned 0.1 s apart.
	/// </summary>
	IEnumerator DropGoldenMeatsUseDelay(Vector3 dropPosition, int goldenMeatSize)
	{
		for(int angle = 0; angle < 360; angle += 45)
		{
			DropGoldenMeat(dropPosition, goldenMeatSize, angle);
			yield return goldenMeatWait;
		}
	}

	public void DropGoldenMeat (Vector3 position, int meatSize, float yAngle)
	{
		GameObject meatInstance = LeanPool.Spawn(GameObjectSpawner.instance.meat, position, Quaternion.identity);
		Meat meat = meatInstance.GetComponent<Meat>();
		// Set before InitOnServer and Spawn so the flag is in place when the object is initialised
		// and spawned.
		meat.NetworkisGoldenMeat = true;
		meat.InitOnServer(meatSize);
		NetworkServer.Spawn(meatInstance);

		Quaternion rotation = Quaternion.Euler(0f, yAngle, 0f);

		Vector3 lower = rotation * meatLowerDirection;
		// Unlike DropMeat, the tilt and the force of 10 are fixed here, so the ring spreads
		// evenly.
		Vector3 force = lower * 10f;

		meatInstance.GetComponent<Throwable>().StartToThrow(force);
	}

	/// <summary>
	/// Stores the tagged areas for later golden rabbit spawns and creates one flock per entry of
	/// the matching storage list in every area.
	/// </summary>
	public void MakeNpcFlocks ()
	{
		defenceAreas = GameObject.FindGameObjectsWithTag (StringConstants.DefenceFlockArea);
		for (int index = 0; index < defenceAreas.Length; ++index)
		{
			MakeNpcFlock (defenceAreas [index], Rallaren.Storage.Get ().defenceNpcFlockInfoList, NpcFlockType.Defence);
		}

		attackAreas = GameObject.FindGameObjectsWithTag(StringConstants.AttackFlockArea);
		for(int index = 0; index < attackAreas.Length; ++index)
		{
			MakeNpcFlock(attackAreas[index], Rallaren.Storage.Get().attackNpcFlockInfoList, NpcFlockType.Attack);
		}
	}

	/// <summary>
	/// Non-golden flocks go into npcFlocks, and null is returned after the loop. For golden
	/// rabbits, the first flock created is returned right away and is not added to npcFlocks.
	/// </summary>
	NpcFlock MakeNpcFlock(GameObject area, Rallaren.NpcFlockInfo[] npcFlockInfos, NpcFlockType flockType, bool isGoldenRabbit = false)
	{
		BoxCollider box = area.GetComponent<BoxCollider>();
		GameObject packPrefab = (GameObject)Resources.Load(StringConstants.NpcFlock);
		float stepX = box.bounds.max.x - box.bounds.min.x;
		float stepZ = box.bounds.max.z - box.bounds.min.z;
		for (int i = 0; i < npcFlockInfos.Length; ++i)
		{
			Rallaren.NpcFlockInfo info = npcFlockInfos[i];
			
			float posX = 0;
			float posZ = 0;
			if(!isGoldenRabbit)
			{
				// Lays flocks out in rows of five: x at 10, 30, 50, 70 or 90 percent of the box
				// width, and z at 30 percent for the first five and 70 percent after that. For
				// example, i = 7 gives 50 percent of the width and 70 percent of the depth.
				posX = box.bounds.min.x + stepX * (0.1f + 0.2f * (i % 5));
				posZ = box.bounds.min.z + (i < 5 ? stepZ * 0.3f : (stepZ * 0.7f)); 
			}
			else
			{
				posX = Random.Range(box.bounds.min.x, box.bounds.max.x);
				posZ = Random.Range(box.bounds.min.z, box.bounds.max.z);
			}
			
			// Spawned 100 units up; the flock's own InitOnServer is handed IsCrossFlockPosition to
			// test overlap with other flocks.
			GameObject gameObj = Instantiate(packPrefab, new Vector3(posX, 100f, posZ), Quaternion.identity);
			
			NpcFlock flock = gameObj.GetComponent<NpcFlock>();
			flock.isGoldenRabbit = isGoldenRabbit;
			flock.InitOnServer(info.animalType, info.levelRange, info.maxNpcCount, flockType, area, info.areaRadius, IsCrossFlockPosition);
			NetworkServer.Spawn(gameObj);
			
            if(flock.isGoldenRabbit)
            {
                return flock;
            }
            else
            {
                npcFlocks.Add(flock);
            }
		}

		return null;
	}

	public void OnChangedScore (PlayerInfo playerInfo, Rallaren.ScoreType type, int score)
	{
		if (playerInfo == null || !Util.Check.IsValidConn (playerInfo.iden.connectionToClient))
		{
			return;
		}

		ChangeScoreMessage message = new ChangeScoreMessage () { type = type, score = score };
		NetworkServer.SendToClient (playerInfo.iden.connectionToClient.connectionId, MessageID.ChangeScore, message);

		// Updating lastActivityTime here is what keeps SendRankInfoToAll from dropping an active
		// player for inactivity.
		playerInfo.lastActivityTime = System.DateTime.Now;
	}

	public void OnPlayerKill (PlayerInfo attacker, PlayerInfo defender)
	{
		if (attacker == null || defender == null)
		{
			return;
		}

		KillLogMessage message = new KillLogMessage ()
		{
			attackerSerial = attacker.serial,
			attackerLevel = attacker.level,
			attackerName = attacker.nickName,
			defenderLevel = defender.level,
			defenderName = defender.nickName,
			defenderPosition = defender.transform.position
		};

		ReadOnlyCollection<NetworkConnection> connections = NetworkServer.connections;
		for (int i = 0, iMax = connections.Count; i < iMax; ++i)
		{
			NetworkConnection conn = connections [i];
			if (Util.Check.IsValidConn (conn))
			{
				// The kill log goes to every valid connection on channel 1, not only to players in
				// the players list.
				conn.SendByChannel (MessageID.KillLog, message, 1);
			}
		}
	}

	/// <summary>
	/// Sends the stored killInfo only to the dead player's own connection.
	/// </summary>
	public void OnPlayerDead(PlayerInfo playerInfo)
	{
		if (playerInfo == null || !Util.Check.IsValidConn (playerInfo.iden.connectionToClient))
		{
			return;
		}

		PlayerDeadInfoMessage message = new PlayerDeadInfoMessage () { killInfo = playerInfo.killInfo };

		NetworkServer.SendToClient (playerInfo.iden.connectionToClient.connectionId, MessageID.PlayerDeadInfo, message);
	}

	/// <summary>
	/// Collects one position per non-golden flock of the given type, using its first NPC's position
	/// or else the flock's own transform. It returns one of them at random with y set to 3, or
	/// Vector3.zero if none match.
	/// </summary>
	public Vector3 GetNpcFlockPosition (Rallaren.NpcAnimalType animalType)
	{
		List<Vector3> positions = new List<Vector3> ();

		for (int i = 0, iMax = npcFlocks.Count; i < iMax; ++i)
		{
			NpcFlock npcFlock = npcFlocks [i];

			if (npcFlock != null && !npcFlock.isGoldenRabbit)
			{
				if(npcFlock.npcAnimalType == animalType)
				{
					bool isSuccess = false;
					if(npcFlock.npcs.Count > 0)
					{
						NpcComponents compo = npcFlock.npcs[0];
						if(compo != null && compo.trans != null)
						{
							positions.Add(compo.trans.position);
							isSuccess = true;
						}
					}

					if(!isSuccess)
					{
						positions.Add(npcFlock.transform.position);
					}
				}
			}
		}

		if(positions.Count <= 0)
		{
			return Vector3.zero;
		}

		Vector3 ret = positions[Random.Range(0, positions.Count)];
		ret.y = 3.0f;
		return ret;
	}

	/// <summary>
	/// Returns true when any other flock in npcFlocks is closer than the squared threshold below. A
	/// null flock is never counted as crossing.
	/// </summary>
	public bool IsCrossFlockPosition (NpcFlock my)
	{
		if (my == null)
		{
			return false;
		}

		Vector3 myPosition = my.transform.position;
		float compareDist = 11289.0625f;
		for (int i = 0, iMax = npcFlocks.Count; i < iMax; ++i)
		{
			NpcFlock target = npcFlocks [i];
			if(target.Equals(my))
			{
				continue;
			}
			float sqrDist = (target.transform.position - myPosition).sqrMagnitude;
			if (sqrDist < compareDist)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Collects the UNet server and transport message and byte counters and writes them to the log
	/// as one line.
	/// </summary>
	private void OutputNetworkStateLog ()
	{
		int inboundMsgCount;
		int inboundNumBytes;
		NetworkServer.GetStatsIn (out inboundMsgCount, out inboundNumBytes);

		int outboundMsgCount;
		int outboundBufferedMsgCount;
		int outboundNumBytes;
		int lastBufferedPerSecond;
		NetworkServer.GetStatsOut (out outboundMsgCount, out outboundBufferedMsgCount, out outboundNumBytes, out lastBufferedPerSecond);

		float maxDelay = NetworkServer.maxDelay;

		byte error = 0;
		// Host id 0 is queried, and the error byte is overwritten by each call without being
		// checked.
		int incomingQueueSize = NetworkTransport.GetIncomingMessageQueueSize (0, out error);
		int outgoingFullBytes = NetworkTransport.GetOutgoingFullBytesCount ();
		int outgoingMsgCount = NetworkTransport.GetOutgoingMessageCount ();
		int outgoingQueueSize = NetworkTransport.GetOutgoingMessageQueueSize (0, out error);
		int outgoingPacketCount = NetworkTransport.GetOutgoingPacketCount ();
		int outgoingSystemBytes = NetworkTransport.GetOutgoingSystemBytesCount ();
		int outgoingUserBytes = NetworkTransport.GetOutgoingUserBytesCount ();

		System.Text.StringBuilder buffer = new System.Text.StringBuilder ();
		buffer.Append ("inboundMsgCount = ").Append (inboundMsgCount);
		buffer.Append (", inboundNumBytes = ").Append (inboundNumBytes);
		buffer.Append (", outboundMsgCount = ").Append (outboundMsgCount);
		buffer.Append (", outboundBufferedMsgCount = ").Append (outboundBufferedMsgCount);
		buffer.Append (", outboundNumBytes = ").Append (outboundNumBytes);
		buffer.Append (", lastBufferedPerSecond = ").Append (lastBufferedPerSecond);
		buffer.Append (", maxDelay = ").Append (maxDelay);
		buffer.Append (", incomingQueueSize = ").Append (incomingQueueSize);
		buffer.Append (", outgoingFullBytes = ").Append (outgoingFullBytes);
		buffer.Append (", outgoingMsgCount = ").Append (outgoingMsgCount);
		buffer.Append (", outgoingQueueSize = ").Append (outgoingQueueSize);
		buffer.Append (", outgoingPacketCount = ").Append (outgoingPacketCount);
		buffer.Append (", outgoingSystemBytes = ").Append (outgoingSystemBytes);
		buffer.Append (", outgoingUserBytes = ").Append (outgoingUserBytes);
		Debug.Log (buffer.ToString ());
	}
}
