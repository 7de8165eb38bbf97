/*
 * Drives development clients against a development server, started per test on a free port, by
 * sending taps, typed text, keys and waits. It reads the text screen, where each line is an object
 * path, optionally followed by " | " and its text or (button). The helpers build on one another:
 * ToFlocks signs in and picks an animal, Enter goes on to make or join a flock, and Until, Active
 * and Becomes poll the screen with timeouts. The last tests call game classes directly in this
 * process.
 */
using Rallaren;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests;

// The world jobs (flock members, ping, chat, leaderboard, minimap, kill log, level jump, level-down, cheats, growing
// up, analytics): a development server per test and development clients pointed at it, driven by taps and keys; then the
// rules under them, run in this process.
public class WorldJobsTests
{
	// A later start with the first-play guide done.
	const string Later = "{\"ExecutionCount\": 1, \"GameGuide\": 1";
	/// <summary>
	/// The join button of the first flock in the list.
	/// </summary>
	const string Join = "Canvas/UiFlockChoice/Scroll/Content/UiFlockListItem/JoinButton";
	/// <summary>
	/// Prefix of each member status line; MemberList strips it to leave entries such as Lv.10 Bob.
	/// </summary>
	const string Members = "Canvas/MemberStatusGroup/Content/UiMemberStatus/Text | ";

	/// <summary>
	/// Polls the client's screen until the predicate holds or the seconds pass.
	/// </summary>
	internal static List<string> Until(GameProcess client, Func<List<string>, bool> done, int seconds = 15) => client.ScreenUntil(done, seconds);

	/// <summary>
	/// Waits for a line starting with the text and asserts it arrived, so a timeout fails here.
	/// </summary>
	internal static List<string> Until(GameProcess client, string line, int seconds = 15)
	{
		var screen = Until(client, s => s.Any(l => l.StartsWith(line)), seconds);
		Assert.Contains(screen, l => l.StartsWith(line));
		return screen;
	}

	// Signed in as a guest (or, nick null, with the social sign-in), the animal and no skill chosen: the flock screens are up.
	internal static GameProcess ToFlocks(int port, string nick, string animal, string prefs = "")
	{
		// Later is left open, so extra prefs can be appended before the closing brace.
		var client = GameProcess.ClientOfIn(port, GameProcess.NewPrefs(Later + prefs + "}"));
		client.Send("wait 1", "tap Canvas/MainMenu/PlayButton");
		// Guest sign-in types the nick and then confirms the message box that follows.
		client.Send(nick == null ? new[] { "tap Canvas/UiLogin/SocialButton" }
			: new[] { "type Canvas/UiLogin/NickName " + nick, "tap Canvas/UiLogin/LoginButton", "tap Canvas/UiMessageBox/CheckButton" });
		Until(client, "Canvas/UiAnimalChoice/Title");
		client.Send("tap Canvas/UiAnimalChoice/" + animal + "/Choice", "tap Canvas/UiSkillChoice/NextButton");
		// The refresh button showing as a button means the flock screens have loaded.
		Until(client, "Canvas/UiFlockChoice/RefreshButton | (button)");
		return client;
	}

	// In the world: as the master of a new flock, or (flock null) as a member of the first flock listed.
	internal static GameProcess Enter(int port, string nick, string animal, string flock, string prefs = "")
	{
		var client = ToFlocks(port, nick, animal, prefs);
		if (flock == null) {
			// Waits for a listed flock before tapping its join button.
			Until(client, Join + " | (button)");
			client.Send("tap " + Join);
		}
		else
			client.Send("type Canvas/UiFlockMake/NameInput " + flock, "tap Canvas/UiFlockMake/MakeButton");
		// The attack button shows that the client is in the world.
		Until(client, "Canvas/GameController/AttackButton");
		return client;
	}

	// Whether the object is active, visible on the screen or not (an image): `type` answers for any object.
	internal static bool Active(GameProcess client, string path)
	{
		// Typing into any object answers with a line ending in ": path". An active object that is
		// not an input field answers "no input field", and anything else answers otherwise.
		client.Send("type " + path);
		return client.Expect(": " + path).StartsWith("no input field");
	}

	// Waits until the object is active (or, active false, gone); returns whether it came to be so.
	internal static bool Becomes(GameProcess client, string path, bool active = true, int seconds = 10)
	{
		var end = DateTime.Now.AddSeconds(seconds);
		// Polls every 200 ms until the state matches or the time runs out.
		while (Active(client, path) != active)
			if (DateTime.Now > end)
				return false;
			else
				Thread.Sleep(200);
		return true;
	}

	static List<string> MemberList(List<string> screen) => screen.Where(l => l.StartsWith(Members)).Select(l => l.Substring(Members.Length)).ToList();

	[Fact]
	public void FlockMembersShowLevelsMasterFirstAndANewMasterIsElectedWhenTheMasterLeaves()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		var master = Enter(port, "Ann", "Wolf", "Pack");
		using var bob = Enter(port, "Bob", "Wolf", null);
		using var cid = Enter(port, "Cid", "Wolf", null);
		// Keypad2 is the cheat that sets Bob's level to 10.
		bob.Send("key Keypad2", "keyup Keypad2");
		// Waits until Cid sees all three members and Bob's new level.
		var screen = Until(cid, s => MemberList(s).Count == 3 && MemberList(s).Contains("Lv.10 Bob"));
		// The master is listed first, then the others in join order.
		Assert.Equal(new[] { "Lv.1 Ann", "Lv.10 Bob", "Lv.1 Cid" }, MemberList(screen));
		Assert.Contains("PlayerWolf/Hud/PlayerHud/Hp | 100", screen);

		// Ann leaving forces a new master, and Bob, the higher level, moves to the top.
		master.Dispose();
		screen = Until(cid, s => MemberList(s).Count == 2);
		Assert.Equal(new[] { "Lv.10 Bob", "Lv.1 Cid" }, MemberList(screen));
	}

	[Fact]
	public void APingReachesTheWholeFlockAndCoolsDownOnlyForItsSender()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		using var ann = Enter(port, "Ann", "Bear", "Pack");
		using var bob = Enter(port, "Bob", "Bear", null);
		// Before any ping, Bob sees no arrow.
		Assert.False(Active(bob, "Canvas/UiPingArrow"));
		ann.Send("tap Canvas/GameController/PingButton");
		// Ann's ping shows a circle marker on her screen and a square on her minimap.
		Assert.True(Active(ann, "Canvas/PingMarkers/UiCircleMarker"));
		Assert.True(Active(ann, "Canvas/Minimap/UiSquareMarker"));
		ann.Send("tap Canvas/PingMarkers/UiCircleMarker");
		Assert.False(Active(ann, "Canvas/PingMarkers/UiCircleMarker"));
		// Tapping the circle removes it, and no object of that name remains at the root either.
		Assert.False(Active(ann, "UiCircleMarker"));
		// The arrow reaches both members of the flock.
		Assert.True(Becomes(bob, "Canvas/UiPingArrow"));
		Assert.True(Becomes(ann, "Canvas/UiPingArrow"));
		// Within three seconds the ping button shows as a bare path, not a button, while it cools
		// down for Ann.
		var cool = Until(ann, s => s.Contains("Canvas/GameController/PingButton"), 3);
		Assert.True(cool.Contains("Canvas/GameController/PingButton"), string.Join("\n", cool.Where(l => l.Contains("Ping"))));
		// Bob, who did not ping, still has a usable button.
		Assert.Contains("Canvas/GameController/PingButton | (button)", bob.Screen());
	}

	[Fact]
	public void AQuickChatPhrasePopsUpOverThePlayerOnTheOtherPlayersScreen()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		using var ann = Enter(port, "Ann", "Wolf", "Pack");
		// Bob is in another flock, so the phrase reaches players outside the sender's flock.
		using var bob = Enter(port, "Bob", "Tiger", "Herd");
		ann.Send("tap Canvas/GameController/ChatButton");
		var buttons = Until(ann, "Canvas/UiChatButtons/Button0/Text");
		// The first phrase's text, taken from the screen after the separator.
		string phrase = buttons.Single(l => l.StartsWith("Canvas/UiChatButtons/Button0/Text | ")).Split(" | ")[1];
		ann.Send("tap Canvas/UiChatButtons/Button0");
		Until(bob, "PlayerWolf/Hud/PlayerHud/UiChat/Text | " + phrase);
	}

	[Fact]
	public void LeaderboardShowsTopFiveOwnRankWorldCountsAndLatencyWhileHeld()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		using var ann = Enter(port, "Ann", "Wolf", "Pack");
		using var bob = Enter(port, "Bob", "Tiger", "Herd");
		// Bob jumps to level 10, which gives a score of 9.
		bob.Send("key Keypad2", "keyup Keypad2");
		Until(bob, "Canvas/Score | 9");
		Thread.Sleep(5500); // the next rank tick
		// The leaderboard shows only while the button is held.
		ann.Send("press Canvas/LeaderBoardButton");
		var screen = Until(ann, "Canvas/UiLeaderBoard/MyRank | #2");
		// Bob leads with score 9 and Ann is second, the unused third row is blank, and the sixth
		// row repeats Ann's own entry.
		foreach (var line in new[] { "MyRank | #2", "Rank0/Animal | Tiger", "Rank0/Level | Lv.10", "Rank0/Name | Bob", "Rank0/Score | 9",
			"Rank1/Name | Ann", "Rank1/Score | 0", "Rank2/Name | ", "Rank5/Name | Ann" })
			Assert.Contains("Canvas/UiLeaderBoard/" + line, screen);
		// World info counts two players and two flocks and ends with the client's ping in
		// milliseconds.
		Assert.Matches(@"^Canvas/UiLeaderBoard/WorldInfo \| Players 2\s+Flocks 2\s+Ping \d+ms$", screen.Single(l => l.Contains("WorldInfo")));
		ann.Send("release Canvas/LeaderBoardButton");
		// Releasing the button hides the board within five seconds.
		Until(ann, s => !s.Any(l => l.StartsWith("Canvas/UiLeaderBoard")), 5);
		Assert.False(Active(ann, "Canvas/UiLeaderBoard"));
	}

	// Zoom swaps two images and scales the map, skulls reuse the herd marker, the golden rabbit comes every 10 minutes:
	// what the text screen shows of the minimap is the herd markers the server sends every 3 s.
	[Fact]
	public void MinimapGetsTheHerdMarkersFromTheServer()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		using var ann = ToFlocks(port, "Ann", "Wolf");
		// On the flock screens there is no herd marker yet.
		Assert.False(Active(ann, "Canvas/Minimap/Map/NpcFlockMarkers/UiNpcFlockMarker"));
		ann.Send("type Canvas/UiFlockMake/NameInput Pack", "tap Canvas/UiFlockMake/MakeButton");
		Until(ann, "Canvas/GameController/AttackButton");
		// After entering, the herd markers arrive from the server.
		Assert.True(Becomes(ann, "Canvas/Minimap/Map/NpcFlockMarkers/UiNpcFlockMarker"));
	}

	[Fact]
	public void LevelScorePopsUpAndTheKillLogAndKillPointShowOnTheCheatKey()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		using var ann = Enter(port, "Ann", "Wolf", "Pack");
		ann.Send("key Keypad2", "keyup Keypad2");
		var screen = Until(ann, "Canvas/Score | 9");
		// The level jump adds 9 to the score, shown as a popup under the score.
		Assert.Contains("Canvas/Score/UiScoreAddText | Level +9", screen);
		// Keypad1 adds a kill-log entry with fixed attacker and defender names, plus a kill point.
		ann.Send("key Keypad1", "keyup Keypad1");
		screen = Until(ann, "Canvas/UiKillLog/Attacker");
		Assert.Contains(screen, l => l.StartsWith("Canvas/UiKillLog/Attacker | ") && l.Contains("김아무개김김"));
		Assert.Contains(screen, l => l.StartsWith("Canvas/UiKillLog/Defender | ") && l.Contains("간장아무개간장"));
		Assert.Contains(screen, l => l.EndsWith(" | Kill Point +10"));
	}

	[Fact]
	public void TheUnpaidLevelJumpIsNotOfferedAndANewPlayerIsUnhitableForAMoment()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		using var ann = ToFlocks(port, "Ann", "Wolf");
		ann.Send("type Canvas/UiFlockMake/NameInput Pack", "tap Canvas/UiFlockMake/MakeButton");
		// Entering shows the unhitable mark, and no level jump box is offered, neither then nor
		// after.
		Assert.True(Becomes(ann, "PlayerWolf/Hud/PlayerHud/Unhitable"));
		Assert.False(Active(ann, "Canvas/UiLevelJump"));
		// The mark goes away within ten seconds.
		Assert.True(Becomes(ann, "PlayerWolf/Hud/PlayerHud/Unhitable", false));
		Assert.False(Active(ann, "Canvas/UiLevelJump"));
	}

	[Fact]
	public void AFirstTimePlayerTapsThroughTheGuideOnTheScreenAndIsUnhitableUntilItEnds()
	{
		// The guide's boxes sit under the game scene object, not the canvas.
		const string Box = "GameScene/UiMessageBox/";
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		var signIn = new[] { "wait 1", "tap Canvas/MainMenu/PlayButton", "type Canvas/UiLogin/NickName Ann", "tap Canvas/UiLogin/LoginButton",
			"tap Canvas/UiMessageBox/CheckButton" };
		// Prefs without a GameGuide key start the guide.
		using var ann = GameProcess.ClientOfIn(port, GameProcess.NewPrefs("{\"ExecutionCount\": 1}"));
		ann.Send(signIn);
		Until(ann, Box + "Text | Choose your animal and its skin.");
		ann.Send("tap " + Box + "CheckButton", "tap Canvas/UiAnimalChoice/Wolf/Choice", "tap Canvas/UiSkillChoice/NextButton");
		Until(ann, Box + "Text | Make your own flock: enter a name and tap Make.");
		ann.Send("tap " + Box + "CheckButton");
		Until(ann, Box + "Text | Or pick a flock from the list and join it.");
		ann.Send("tap " + Box + "CheckButton", "type Canvas/UiFlockMake/NameInput Pack", "tap Canvas/UiFlockMake/MakeButton");
		// Each of the three in-game steps needs a tap to move on.
		foreach (var step in new[] { "Move with the joystick.", "Hunt animals with the attack button.", "Eat the meat they drop to level up." }) {
			Until(ann, Box + "Text | " + step);
			ann.Send("tap " + Box + "CheckButton");
		}
		Until(ann, Box + "Text | Watch out for other flocks. Good luck!");
		// The player stays unhitable while the last box is open.
		Assert.True(Becomes(ann, "PlayerWolf/Hud/PlayerHud/Unhitable"));
		ann.Send("tap " + Box + "CheckButton");
		Assert.True(Becomes(ann, "PlayerWolf/Hud/PlayerHud/Unhitable", false));
		// A bot in the game keeps the server up (it ends when left empty) for the next start; started once the server's
		// world is up, as its messages would find no handler before.
		using var bot = GameProcess.Client("-bot -port " + port);
		bot.Expect("Analytics: StartGame");
		// Quitting stores the guide as done.
		Assert.Equal(1, (int)ann.QuitAndReadPrefs()["GameGuide"]);

		// Reusing the same prefs, the second start shows no guide box before the animal choice.
		using var again = GameProcess.ClientOfIn(port, ann.Prefs);
		again.Send(signIn);
		Assert.DoesNotContain(Until(again, "Canvas/UiAnimalChoice/Title"), l => l.StartsWith(Box));
	}

	[Fact]
	public void QuittingMidGameCostsTenLevelsAtTheNextStart()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		// Starts at level 25 with no drop pending.
		using var ann = Enter(port, "Ann", "Wolf", "Pack", ", \"LastLevel\": 25, \"NeedLevelDown\": 0");
		Until(ann, "PlayerWolf/Hud/PlayerHud/Level | 25");
		// Quitting in the world sets the drop flag and keeps the last level.
		var prefs = ann.QuitAndReadPrefs();
		Assert.Equal(1, (int)prefs["NeedLevelDown"]);
		Assert.Equal(25, (int)prefs["LastLevel"]);

		using var later = GameProcess.ClientIn(ann.Prefs);
		later.Send("wait 1");
		// The next start offers 25 - 10 = 15.
		Until(later, "Canvas/MainMenu/StartLevel | Start level 15");
	}

	[Fact]
	public void CheatKeysSetTheLevelInADevelopmentBuild()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		using var ann = Enter(port, "Ann", "Wolf", "Pack");
		// Keypad2 sets level 10, Keypad5 adds one, and Keypad3 resets the level to 1.
		ann.Send("key Keypad2", "keyup Keypad2");
		Until(ann, "PlayerWolf/Hud/PlayerHud/Level | 10");
		ann.Send("key Keypad5", "keyup Keypad5");
		Until(ann, "PlayerWolf/Hud/PlayerHud/Level | 11");
		ann.Send("key Keypad3", "keyup Keypad3");
		Until(ann, "PlayerWolf/Hud/PlayerHud/Level | 1");
	}

	[Fact]
	public void AnalyticsReportTheGameStartAndARefusedStart()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		using var eve = Enter(port, "Eve", "Tiger", "Stay"); // keeps the server up: it quits when its last player leaves
		var ann = Enter(port, "Ann", "Bear", "Pack");
		// The start event names the platform, device, language, animal and skin.
		ann.Expect("Analytics: StartGame platform=Android device=vm language=en-US animal=Bear skinIndex=0");
		using var bob = ToFlocks(port, "Bob", "Bear");
		Until(bob, Join + " | (button)");
		// Ann quitting empties Pack, and the wait gives the server time to act while Bob's list
		// still shows a join button.
		ann.Send("quit");
		Thread.Sleep(1500);
		bob.Send("tap " + Join);
		// The tapped flock is gone by then, so the refusal is logged as a start error with
		// NotExistFlock.
		Assert.Contains("error=NotExistFlock", bob.Expect("Analytics: StartGameError"));
		// Ann is disposed by hand because it was declared without using.
		ann.Dispose();
	}

	// The rules under the jobs, in this process.

	[Fact]
	public void CheatsAreOffAndRefusedOutsideADevelopmentBuild()
	{
		// The test process is not a debug build, so the cheats must refuse.
		Assert.False(Debug.isDebugBuild);
		var go = new GameObject("player");
		var info = go.AddComponent<PlayerInfo>();
		info.level = 5;
		var cheat = go.AddComponent<Cheat>();
		// Start is private, so it is invoked by reflection, and it disables the component.
		typeof(Cheat).GetMethod("Start", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(cheat, null);
		Assert.False(cheat.enabled);
		// Commands called directly still change nothing.
		cheat.CmdSetLevel(50);
		cheat.CmdAttackPowerUp();
		Assert.Equal(5, info.level);
		Assert.False(info.isOnAttackPowerUp);
	}

	[Fact]
	public void KillPointsAreATenthOfTheDefenderLevelAndAtLeastOne()
	{
		var scene = new GameObject("scene").AddComponent<GameScene>();
		PlayerPrefs.SetInt(StringConstants.TotalKillPoint, 100);
		// Each kill adds a tenth of the defender's level, rounded down but at least 1. Levels 5
		// and 10 give 1, 29 gives 2 and 100 gives 10, so the total goes 101, 102, 104, 114.
		foreach (var (level, total) in new[] { (5, 101), (10, 102), (29, 104), (100, 114) }) {
			scene.AddKillPoint(level);
			Assert.Equal(total, PlayerPrefs.GetInt(StringConstants.TotalKillPoint));
		}
	}

	[Fact]
	public void ScorePopUpsNameTheirKindAndGroupThousands()
	{
		var go = new GameObject("popup");
		var text = go.AddComponent<Text>();
		var popup = go.AddComponent<ScoreAddText>();
		// Each kind has its own label, and the amount is grouped by thousands with commas.
		foreach (var (type, delta, shown) in new[] { (ScoreType.Level, 9, "Level +9"), (ScoreType.Survival, 1000, "Survival +1,000"),
			(ScoreType.NpcKill, 12345, "Hunting +12,345"), (ScoreType.PlayerKill, 0, "Player Kill +0") }) {
			popup.SetText(type, delta);
			Assert.Equal(shown, text.text);
		}
	}

	[Fact]
	public void BonesGrowFromTheCubsToTheAdultsProportions()
	{
		// The scale tables are loaded before Get is used.
		HierarchyScaler.LoadXmls();
		var cub = new GameObject("Bones").transform;
		var adult = new GameObject("Bones").transform;
		// Both roots get the same three bones under Bip01 Pelvis.
		foreach (var root in new[] { cub, adult }) {
			var pelvis = new GameObject("Bip01 Pelvis").transform;
			pelvis.SetParent(root);
			new GameObject("Bip01 Spine").transform.SetParent(pelvis);
			new GameObject("Bip01 Tail").transform.SetParent(pelvis);
		}
		// Growth 0 scales the bones as a cub and 1 as an adult.
		HierarchyScaler.Get(PlayerAnimalType.Wolf).ApplyScale(cub, 0f);
		HierarchyScaler.Get(PlayerAnimalType.Wolf).ApplyScale(adult, 1f);
		// Every bone's local scale is joined into one string per tree, so the two trees can be
		// compared whole.
		var scales = new[] { cub, adult }.Select(r => string.Join(";", r.GetComponentsInChildren<Transform>().Select(t => t.localScale.ToString()))).ToArray();
		Assert.NotEqual(scales[0], scales[1]);
	}
}
