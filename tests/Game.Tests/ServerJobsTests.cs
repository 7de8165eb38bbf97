/*
 * Runs the real server, backend, release and development clients and bots as separate processes,
 * drives them with text commands and reads their logs and text screens. It then checks the server
 * rules in this process through reflection on private members. Process tests pick a free port, or
 * run in an isolated namespace where the fixed port 7777 is free. In-process tests build a
 * GameMode beside a NetworkManager singleton and attach players to Recorder connections that sit
 * in NetworkServer's own connection list. They then call private methods by name and capture
 * console output to see what was logged.
 */
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using Rallaren;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests;

// The server, fleet agent, connect, speed-hack and bot jobs, run as the operator and players run them, then the rules
// under them run in this process through the game's own classes.
public class ServerJobsTests
{
	/// <summary>
	/// Binding flags that reach private and static members, used for every reflective lookup here.
	/// </summary>
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	/// <summary>
	/// Polls the player's screen every half second until a line contains the text or the seconds
	/// run out. It then asserts the text is there, so a timeout fails the test, and returns the
	/// last screen read.
	/// </summary>
	static List<string> ScreenWith(GameProcess player, string text, int seconds = 20)
	{
		var end = DateTime.Now.AddSeconds(seconds);
		var screen = player.Screen();
		while (!screen.Any(l => l.Contains(text)) && DateTime.Now < end) {
			Thread.Sleep(500);
			screen = player.Screen();
		}
		Assert.Contains(screen, l => l.Contains(text));
		return screen;
	}

	// A backend settings file: one region "local" whose game server is the port.
	static string Settings(int httpPort, int port, string androidVersion = "1.0.0", string config = "\"isEnterableServer\": true")
	{
		// Each call writes into a new temporary folder, so tests never share a settings file.
		var path = Path.Combine(Directory.CreateTempSubdirectory("backend").FullName, "settings.json");
		// The config argument is spliced in raw between braces, so it must be bare JSON members;
		// the default gives {"isEnterableServer": true}.
		File.WriteAllText(path, "{\"Host\": \"127.0.0.1\", \"HttpPort\": " + httpPort + ", \"AndroidVersion\": \"" + androidVersion +
			"\", \"IOSVersion\": \"1.0.0\", \"Updating\": false, \"Config\": {" + config + "}, \"ReservationSeconds\": 60, \"Regions\": [" +
			"{\"Region\": \"local\", \"GameServer\": {\"IpAddress\": \"127.0.0.1\", \"Port\": " + port + ", \"MaxPlayers\": 200}}]}");
		return path;
	}

	// A release client (no -development) beside the backend and a server on the scenes' ports, in a namespace of its own.
	static GameProcess ReleaseClient(string settings) =>
		GameProcess.Isolated("dotnet $BACKEND '" + settings + "' & dotnet $PLAYER -server -port 7777 & exec dotnet $PLAYER -prefs $PREFS");

	[Fact]
	public void DedicatedServerRunsItsWorldForAPlayerAndEndsWhenLeftEmpty()
	{
		int port = GameProcess.FreePort();
		var log = Path.Combine(Directory.CreateTempSubdirectory("server").FullName, "server.log");
		// The server writes its log to a file of its own, so the copy it makes on ending can be
		// compared with it whole.
		using var server = GameProcess.Client("-server -port " + port + " -logFile " + log);
		// This line in the server's output is taken as the sign that it is up before the bot
		// connects.
		server.Expect("Purchasing");
		using var bot = GameProcess.Client("-bot -port " + port);
		bot.Expect("Analytics: StartGame");
		// The six-second wait lets a rank tick reach the bot before the leaderboard is held open.
		bot.Send("wait 6", "press Canvas/LeaderBoardButton");
		var screen = bot.Screen();
		Assert.Contains("Canvas/UiLeaderBoard/MyRank | #1", screen);
		Assert.Contains(screen, l => l.StartsWith("Canvas/UiLeaderBoard/WorldInfo | Players 1   Flocks 1"));
		// A herd marker on the minimap: the herds were built and their positions sent.
		bot.Send("release Canvas/Minimap/Map/NpcFlockMarkers/UiNpcFlockMarker", "release Canvas/None");
		// Only the second release names a missing object, so the first "no object: " reply ending
		// in Canvas/None proves the marker existed.
		Assert.EndsWith("Canvas/None", bot.Expect("no object: "));

		bot.Send("quit");
		// With its only player gone the server terminates its session, then copies its log.
		server.Expect("TerminateGameSession.");
		server.Expect("Log Copy");
		// The server's world runs on the server only: not in the bot, which quits cleanly.
		Assert.Throws<Xunit.Sdk.XunitException>(() => bot.Expect("Now =", 2));
		Assert.Throws<Xunit.Sdk.XunitException>(() => bot.Expect("Exception", 1));
		// The copy is named by the port and the time, in the working folder (the player's).
		var dir = Path.Combine(GameProcess.Root, "examples/Player/bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0");
		string copy = null;
		// Polls up to 50 times, 100 ms apart (about five seconds), for a file whose name starts
		// with the port and an underscore.
		for (int i = 0; i < 50 && copy == null; i++, Thread.Sleep(100))
			copy = Directory.GetFiles(dir, port + "_*.txt").FirstOrDefault();
		Assert.NotNull(copy);
		try {
			Assert.Equal(File.ReadAllText(log), File.ReadAllText(copy));
		}
		finally {
			// Deleted even when the contents differ, so a stale copy cannot match a later run on
			// the same port.
			File.Delete(copy);
		}
	}

	[Fact]
	public void ServerReportsSessionsAndHealthToTheFleetAgent()
	{
		int port = GameProcess.FreePort();
		// The backend's only region points at the server's port, and its own HTTP port is another
		// free one.
		using var backend = GameProcess.Backend(Settings(GameProcess.FreePort(), port));
		backend.Expect("Backend: fleet agent pipe " + port);
		using var server = GameProcess.Server(port);
		// The server's first health report reaching the backend shows the agent pipe is connected
		// before a player joins.
		backend.Expect("Agent " + port + ": Health process ");
		using var bot = GameProcess.Client("-bot -port " + port);
		var accept = backend.Expect("Agent " + port + ": Accept ");
		// Token 3 of the space-split Accept line is the session id, which is reused to match the
		// Remove line.
		var session = accept.Split(' ')[3];
		Assert.Contains("[1 active: " + session, accept);
		bot.Expect("Analytics: StartGame");
		bot.Send("quit");
		var remove = backend.Expect("Agent " + port + ": Remove " + session);
		// Remove must name the session's player, not (unknown), and leave zero active.
		Assert.DoesNotContain("(unknown)", remove);
		Assert.Contains("[0 active", remove);
		// Terminate follows once the last session is gone.
		backend.Expect("Agent " + port + ": Terminate game session");
	}

	[Fact]
	public void DevelopmentClientGoesStraightToTheConfiguredServer()
	{
		// The server runs in the background and the development client is exec'd, so the client is
		// the process the test drives.
		using var client = GameProcess.Isolated("dotnet $PLAYER -server -port 7777 & exec dotnet $PLAYER -development -prefs $PREFS");
		// A development client skips the backend, so the animal choice appearing shows it reached
		// the server directly.
		client.Send("wait 3", "tap Canvas/MainMenu/PlayButton");
		ScreenWith(client, "Canvas/UiAnimalChoice/Title");
	}

	[Fact]
	public void ReleaseClientJoinsTheServerOfTheSessionTheBackendPlaced()
	{
		using var client = ReleaseClient(Settings(8750, 7777));
		client.Send("wait 3", "tap Canvas/MainMenu/PlayButton");
		// The client asks the backend over HTTP for a session in region local.
		client.Expect("Web POST /regions/local/session {");
		// The fleet agent must accept a placed session whose id starts with psess-.
		Assert.DoesNotContain("not placed", client.Expect("Agent 7777: Accept psess-"));
		ScreenWith(client, "Canvas/UiAnimalChoice/Title");
	}

	[Fact]
	public void ReleaseClientOfAnotherVersionGetsTheUpdateBox()
	{
		// An Android version in the settings other than the client's must block entry.
		using var client = ReleaseClient(Settings(8750, 7777, androidVersion: "9.9.9"));
		client.Send("wait 3", "tap Canvas/MainMenu/PlayButton");
		ScreenWith(client, "Canvas/UiUpdateBox");
		// After two more seconds the animal choice has still not appeared.
		client.Send("wait 2");
		Assert.DoesNotContain(client.Screen(), l => l.StartsWith("Canvas/UiAnimalChoice"));
	}

	[Fact]
	public void ReleaseClientShowsTheNoticeOfAClosedServer()
	{
		// Closing the server through the config must show its notice text.
		using var client = ReleaseClient(Settings(8750, 7777, config: "\"isEnterableServer\": false, \"noticeMessage\": \"Closed for a test\""));
		client.Send("wait 3", "tap Canvas/MainMenu/PlayButton");
		ScreenWith(client, "| Closed for a test");
		Assert.DoesNotContain(client.Screen(), l => l.StartsWith("Canvas/UiAnimalChoice"));
	}

	/// <summary>
	/// Sends a signal by process id through the C library, used here to pause and resume the
	/// client.
	/// </summary>
	[DllImport("libc", SetLastError = true)]
	static extern int kill(int pid, int signal);

	[Fact]
	public void SpeedHackOnTheClientSendsItBackToTheMenu()
	{
		using var client = GameProcess.Isolated("dotnet $PLAYER -server -port 7777 & exec dotnet $PLAYER -development -prefs $PREFS");
		client.Send("wait 3", "tap Canvas/MainMenu/PlayButton");
		ScreenWith(client, "Canvas/UiAnimalChoice/Title");
		// The engine clock falls behind the system clock while the process is held (SIGSTOP, SIGCONT).
		// Each hold spans a check of the detector (every second of the system clock); each run between holds does not.
		for (int i = 0; i < 5; i++) {
			kill(client.Id, 19);
			Thread.Sleep(2000);
			kill(client.Id, 18);
			Thread.Sleep(500);
		}
		// The detector logs its finding, and the client returns to the main menu, where the play
		// button shows again.
		client.Expect("SpeedHackDetector: ");
		ScreenWith(client, "Canvas/MainMenu/PlayButton");
	}

	[Fact]
	public void BotJoinsAsAPlayerOthersSee()
	{
		// The bot waits two seconds for the server, gets its own prefs folder and has its output
		// discarded; the development client is the driven process.
		using var client = GameProcess.Isolated("dotnet $PLAYER -server -port 7777 & sleep 2; mkdir -p $PREFS/bot; dotnet $PLAYER -bot -port 7777 -prefs $PREFS/bot >/dev/null & exec dotnet $PLAYER -development -prefs $PREFS");
		client.Send("wait 3", "tap Canvas/MainMenu/PlayButton");
		ScreenWith(client, "Canvas/UiAnimalChoice/Title");
		// Waits for any line mentioning Player, then expects the bot's HUD name among the lines.
		var screen = ScreenWith(client, "Player");
		Assert.Contains(screen, l => l.Contains("/Hud/PlayerHud/Name | Bot"));
	}

	// --- rules, in this process ---

	// A connection that keeps what the server sends it, at its place in the server's list.
	sealed class Recorder : NetworkConnection
	{
		/// <summary>
		/// Every message the server sends to this connection, in order; tests read it by index.
		/// </summary>
		public readonly List<MessageBase> sent = new();

		public Recorder()
		{
			// NetworkServer's private static list of connections, where a connection's id is its
			// index.
			var list = (List<NetworkConnection>)typeof(NetworkServer).GetField("s_Connections", Any).GetValue(null);
			// Slot 0 is filled with null when the list is empty, so ids start at 1.
			if (list.Count == 0)
				list.Add(null);
			connectionId = list.Count;
			list.Add(this);
			// Marked ready so the server treats it as live; a cleared isReady is how tests see a
			// dropped player.
			isReady = true;
		}

		/// <summary>
		/// Records the message instead of sending it, and always reports success.
		/// </summary>
		public override bool SendByChannel(short msgType, MessageBase msg, int channelId)
		{
			sent.Add(msg);
			return true;
		}
	}

	static GameMode NewGameMode()
	{
		// The network manager is created only once, since it sets a static singleton; each call
		// still returns a new GameMode.
		if (NetworkManager.singleton == null)
			new GameObject("NetworkManager").AddComponent<MyNetworkManager>();
		return new GameObject("GameMode").AddComponent<GameMode>();
	}

	static PlayerInfo Player(GameMode mode, string name, PlayerAnimalType animal = PlayerAnimalType.Tiger, NetworkConnection conn = null)
	{
		var go = new GameObject(name);
		var iden = go.AddComponent<NetworkIdentity>();
		// connectionToClient is set by reflection; players given no connection leave it unset.
		if (conn != null)
			typeof(NetworkIdentity).GetProperty("connectionToClient").SetValue(iden, conn);
		var info = go.AddComponent<PlayerInfo>();
		// Serials come from the game's own generator, so they stay unique across tests.
		info.serial = Util.SerialGenerator.Get().Next();
		info.nickName = name;
		info.animalType = animal;
		info.level = 1;
		info.hp = 100;
		// Both times are set to now, so a fresh player is neither idle nor silent.
		info.lastActivityTime = info.lastNetworkCheckTime = DateTime.Now;
		mode.players.Add(info);
		return info;
	}

	/// <summary>
	/// Invokes a parameterless method by name whatever its visibility; an exception inside surfaces
	/// wrapped in TargetInvocationException.
	/// </summary>
	static void Call(object target, string method) => target.GetType().GetMethod(method, Any).Invoke(target, null);

	/// <summary>
	/// Runs the action with console output redirected to a buffer and returns the text split into
	/// lines. The original writer is restored even if the action throws.
	/// </summary>
	static List<string> Logged(Action action)
	{
		var output = Console.Out;
		var text = new StringWriter();
		Console.SetOut(text);
		try {
			action();
		}
		finally {
			Console.SetOut(output);
		}
		return text.ToString().Split('\n').ToList();
	}

	[Fact]
	public void SpeedChecksCountThreeFastMovesInAMinuteOnceAndByTheAnimalsLimit()
	{
		var mode = NewGameMode();
		PlayerInfo tiger = Player(mode, "tiger"), wolf = Player(mode, "wolf", PlayerAnimalType.Wolf);
		// Moves both players by dx along x and runs one speed check, with output captured.
		void MoveAndCheck(float dx) => Logged(() => {
			tiger.transform.position += new Vector3(dx, 0, 0);
			wolf.transform.position += new Vector3(dx, 0, 0);
			Call(mode, "CheckSpeedHack");
		});

		// The first check, with no move, sets the positions the next check compares against.
		MoveAndCheck(0);
		// 45 units per check is within the tiger's limit.
		MoveAndCheck(45);
		Assert.Equal(0, tiger.hackCount);
		MoveAndCheck(50);
		MoveAndCheck(50);
		// Two 50-unit moves count two fast moves for the tiger; the wolf's limit is higher, so it
		// counts none.
		Assert.Equal(2, tiger.hackCount);
		Assert.Equal(0, wolf.hackCount);
		var third = Logged(() => { tiger.transform.position += new Vector3(50, 0, 0); Call(mode, "CheckSpeedHack"); });
		// The third fast move within the minute reports the player.
		Assert.Contains(third, l => l.Contains("found speed hack player. nick = tiger"));
		var fourth = Logged(() => { tiger.transform.position += new Vector3(50, 0, 0); Call(mode, "CheckSpeedHack"); });
		Assert.Equal(4, tiger.hackCount);
		// The fourth still counts but is not reported again.
		Assert.DoesNotContain(fourth, l => l.Contains("found speed hack player"));

		// Backdating the check start by 61 seconds closes the minute, so the next fast move starts
		// a new count at 1.
		tiger.hackCheckTime = DateTime.Now.AddSeconds(-61);
		MoveAndCheck(50);
		Assert.Equal(1, tiger.hackCount);
	}

	// With herds off (or no tagged areas) the golden rabbit's period passes with no area to pick, and the frame goes on.
	[Fact]
	public void GoldenRabbitPeriodPassesWithoutHerdAreas()
	{
		var mode = NewGameMode();
		// Setting the last spawn one tick past the term makes this Update reach the golden rabbit
		// step; the test passes if Update throws nothing.
		typeof(GameMode).GetField("lastGoldenRabbitGenTime", Any).SetValue(mode, DateTime.Now.AddTicks(-Constants.goldenRabbitGenTerm - 1));
		Logged(() => Call(mode, "Update"));
	}

	[Fact]
	public void RankTickDropsPlayersDeadIdleOrSilentTooLong()
	{
		var mode = NewGameMode();
		var now = DateTime.Now;
		// One recorder per player, so each drop shows in its own isReady.
		Recorder fresh = new(), dead = new(), newlyDead = new(), idle = new(), dashing = new(), silent = new();
		Player(mode, "fresh", conn: fresh);
		var d = Player(mode, "dead", conn: dead);
		d.hp = 0;
		// Dead for the full term plus a second, so dropped.
		d.deadTime = now.AddTicks(-Constants.disconnectionTermAfterDead - TimeSpan.TicksPerSecond);
		var n = Player(mode, "newlyDead", conn: newlyDead);
		n.hp = 0;
		// Just died, so kept.
		n.deadTime = now;
		// Inactive for more than diveTimeoutTerm, so dropped.
		Player(mode, "idle", conn: idle).lastActivityTime = now.AddTicks(-Constants.diveTimeoutTerm - TimeSpan.TicksPerSecond);
		var dasher = Player(mode, "dashing", conn: dashing);
		dasher.lastActivityTime = now.AddTicks(-Constants.diveTimeoutTerm - TimeSpan.TicksPerSecond);
		// Same inactivity, but a dash ending now keeps the player.
		dasher.gameObject.AddComponent<PlayerInput>().lastDashEndTime = now;
		// No network check within networkCheckTimeoutTerm, so dropped.
		Player(mode, "silent", conn: silent).lastNetworkCheckTime = now.AddTicks(-Constants.networkCheckTimeoutTerm - TimeSpan.TicksPerSecond);

		Logged(() => Call(mode, "SendRankInfoToAll"));

		Assert.True(fresh.isReady && newlyDead.isReady && dashing.isReady);
		Assert.False(dead.isReady || idle.isReady || silent.isReady);
	}

	[Fact]
	public void RanksGoByScoreThenLevelAndClearTheEmptySlots()
	{
		var mode = NewGameMode();
		PlayerInfo low = Player(mode, "low"), high = Player(mode, "high"), tie = Player(mode, "tie");
		// low and tie score the same, and tie's level 7 puts it above low's level 1.
		low.scoreInfo.npcKill = 10;
		high.scoreInfo.npcKill = 30;
		tie.scoreInfo.npcKill = 10;
		tie.level = 7;

		Call(mode, "SendRankInfoToAll");

		// The players list itself is sorted in place.
		Assert.Equal(new[] { "high", "tie", "low" }, mode.players.Select(p => p.nickName));
		// The rank message is a static field, read from the type rather than from this instance.
		var message = (RanksAndWorldInfoMessage)typeof(GameMode).GetField("ranksMessage", Any).GetValue(null);
		// The top five always has five entries, and unused ones have an empty name and rank 0.
		Assert.Equal(new[] { "high", "tie", "low", "", "" }, message.top5Ranks.Select(r => r.name));
		Assert.Equal(new[] { 1, 2, 3, 0, 0 }, message.top5Ranks.Select(r => r.rank));
		Assert.Equal(3, message.playerCount);
	}

	[Fact]
	public void FlockJoinIsRefusedWhenTheFlockIsGoneFullWithoutItsMasterOrThePasswordIsWrong()
	{
		var mode = NewGameMode();
		// Sends one join request as a new connection through the real serializer and handler, then
		// returns the failure type. Every refusal adds no player and sends a failure message
		// followed by a flock list.
		GameStartFailedMessage.FailType Join(int flockSerial, out FlockListMessage list, string password = "")
		{
			var conn = new Recorder();
			var writer = new NetworkWriter();
			new StartFlockMemberMessage { animalType = PlayerAnimalType.Wolf, nickName = "joiner", selectedFlockSerial = flockSerial, startLevel = 1, flockPassword = password }.Serialize(writer);
			Logged(() => MessageHandlerOnServer.OnStartFlockMember(new NetworkMessage { conn = conn, reader = new NetworkReader(writer) }));
			Assert.Empty(conn.playerControllers);
			list = (FlockListMessage)conn.sent[1];
			return ((GameStartFailedMessage)conn.sent[0]).failType;
		}

		var full = mode.flockList.AddFlock("full", "", Player(mode, "master", PlayerAnimalType.Bear));
		// Adds the first player maxPlayerFlockMemberCount times, so the flock counts as full.
		for (int i = 0; i < Constants.maxPlayerFlockMemberCount; i++)
			full.AddMember(mode.players[0]);
		full.ElectMaster();
		var masterless = mode.flockList.AddFlock("masterless", "", Player(mode, "gone", PlayerAnimalType.Wolf));
		masterless.AddMember(mode.players[1]);
		masterless.ElectMaster();
		// Removing its master from the game leaves the masterless flock with no master present.
		mode.players.RemoveAt(1);

		// Serial -1 names no flock.
		Assert.Equal(GameStartFailedMessage.FailType.NotExistFlock, Join(-1, out var list));
		Assert.Equal(new[] { "masterless" }, list.flockInfos.Select(f => f.name));
		Assert.Equal(GameStartFailedMessage.FailType.FullFlock, Join(full.serial, out list));
		Assert.Equal(new[] { "full" }, list.flockInfos.Select(f => f.name));
		// A flock whose master is not in the game refuses joins.
		Assert.Equal(GameStartFailedMessage.FailType.MasterNotFound, Join(masterless.serial, out _));

		var locked = mode.flockList.AddFlock("locked", "pw", Player(mode, "keeper", PlayerAnimalType.Wolf));
		locked.AddMember(mode.players[^1]);
		locked.ElectMaster();
		// A wrong password is refused, and the returned list marks the passworded flock private.
		Assert.Equal(GameStartFailedMessage.FailType.PasswordNotMatch, Join(locked.serial, out list, "bad"));
		Assert.Equal(new[] { false, true }, list.flockInfos.Select(f => f.isPrivate));
	}

	[Fact]
	public void HitManagerCountsAPairOnceWhicheverSideHitsAndForgetsOldPairs()
	{
		var manager = new Util.HitManager();
		var pairs = (System.Collections.IList)typeof(Util.HitManager).GetField("hitList", Any).GetValue(manager);
		CharacterController Animal(int serial)
		{
			var go = new GameObject("animal" + serial);
			go.AddComponent<PlayerInfo>().serial = serial;
			return go.AddComponent<CharacterController>();
		}
		CharacterController a = Animal(5), b = Animal(9), nobody = new GameObject("none").AddComponent<CharacterController>();

		// The first hit of a pair is recorded.
		manager.DetectHit(b, a);
		Assert.Equal(1, pairs.Count);
		// The same pair hit from the other side removes the entry instead of adding one.
		manager.DetectHit(a, b);
		Assert.Equal(0, pairs.Count);
		manager.DetectHit(a, b);
		Assert.Equal(1, pairs.Count);
		// A collider without a PlayerInfo is logged and ignored.
		Logged(() => manager.DetectHit(nobody, a));
		Assert.Equal(1, pairs.Count);

		manager.GarbageCheck(9.9f);
		manager.DetectHit(b, Animal(12));
		// Ages the a-b pair to 11 seconds.
		pairs[0] = Tuple.Create(a.gameObject, b.gameObject, DateTime.Now.AddSeconds(-11));
		// After the 9.9 and 0.2 calls, the aged pair is gone and only the fresh b pair remains.
		manager.GarbageCheck(0.2f);
		Assert.Equal(1, pairs.Count);
		Assert.Equal(b.gameObject, ((Tuple<GameObject, GameObject, DateTime>)pairs[0]).Item1);
	}

	[Fact]
	public void ClientAsksTheRegionWithTheFastestPingForASession()
	{
		int port = GameProcess.FreePort();
		// Stands in for the regions' client API; every region's URL points here, with the region
		// name as the path.
		using var api = new HttpListener();
		api.Prefixes.Add("http://127.0.0.1:" + port + "/");
		api.Start();
		var start = new GameObject("MainMenuScene").AddComponent<StartGameClient>();
		var regions = new JArray();
		var pings = new Dictionary<int, KeyValuePair<string, string>>();
		foreach (var (name, ms) in new[] { ("slow", 30), ("fast", 5), ("middle", 12) }) {
			regions.Add(new JObject { ["Region"] = name, ["EndPoint"] = "127.0.0.1", ["ClientAPI"] = "http://127.0.0.1:" + port + "/" + name });
			// Pings are keyed by milliseconds, and 5 ms belongs to fast.
			pings[ms] = new KeyValuePair<string, string>(name, "127.0.0.1");
		}
		typeof(StartGameClient).GetField("regions", Any).SetValue(start, regions);
		typeof(StartGameClient).GetField("pingTimes", Any).SetValue(start, pings);

		// With all pings known, the client posts a session request to the region with the smallest
		// time.
		Call(start, "OnAllPingTestDone");

		var asked = api.GetContextAsync();
		// Fails if no request arrives within ten seconds.
		Assert.True(asked.Wait(10000));
		Assert.Equal("/fast", asked.Result.Request.Url.AbsolutePath);
		Assert.Equal("fast", (string)JObject.Parse(new StreamReader(asked.Result.Request.InputStream).ReadToEnd())["Region"]);
		// Aborting leaves the client with no answer; the test needs only the request.
		asked.Result.Response.Abort();
	}
}
