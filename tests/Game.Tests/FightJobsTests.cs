using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.WorldJobsTests;

namespace Game.Tests;

// The jobs of a fight and what follows it (11, 12, 19): a development server per test and development clients
// pointed at it, driven by keys and taps. A member of a flock (start level 1) enters on a rabbit of a herd; the clients
// show every NPC but no position, so what a player reaches is told by hp, meat and buttons.
public class FightJobsTests
{
	const string GameOver = "Canvas/UiGameOver/";

	// A member standing on a rabbit, its flock's master elsewhere.
	static (GameProcess master, GameProcess member) OnARabbit(int port)
	{
		var master = Enter(port, "Ann", "Wolf", "Pack");
		return (master, Enter(port, "Bob", "Wolf", null));
	}

	// A development server of a build whose Game scene puts its four start positions on the first: flock makers meet there.
	static GameProcess ServerAtOneStart(int port)
	{
		var scene = Path.Combine(GameProcess.BuildFor(port), "Scenes/Game.json");
		File.WriteAllText(scene, Regex.Replace(File.ReadAllText(scene), @"\[[46]00,0,[36][28]0\]", "[400,0,320]"));
		return GameProcess.ClientOfIn(port, GameProcess.NewPrefs("{}"), "-server -port " + port + " -development");
	}

	// In the world at the one start, hitable (the spawn protection over).
	static GameProcess AtStart(int port, string nick, string animal, string flock)
	{
		var client = Enter(port, nick, animal, flock);
		Assert.True(Becomes(client, "Player" + animal + "/Hud/PlayerHud/Unhitable", false));
		return client;
	}

	static void Attack(GameProcess client, bool kills = false)
	{
		if (kills)
			client.Send("key Keypad1", "keyup Keypad1", "wait 0.3");
		client.Send("key Space", "keyup Space");
	}

	[Fact]
	public void AnAttackTakesANpcsHpWithFloatingDamageAndDeathEndsTheGame()
	{
		int port = GameProcess.FreePort();
		using (var server = GameProcess.ServerWith(port, "-development")) {
			var (ann, bob) = OnARabbit(port);
			using (ann) using (bob) {
				Attack(bob);
				var screen = Until(bob, s => s.Any(l => Regex.IsMatch(l, @"^UltimateTextDamageManager/.* \| \d+$")), 5);
				var hit = screen.Single(l => Regex.IsMatch(l, @"^Rabbit/Hud/NpcHud/Hp \| \d+/\d+$")).Split(" | ")[1].Split('/').Select(int.Parse).ToArray();
				Assert.Contains(screen, l => Regex.IsMatch(l, @"^UltimateTextDamageManager/.* \| " + (hit[1] - hit[0]) + "$"));
			}
		}

		port = GameProcess.FreePort();
		using var oneStart = ServerAtOneStart(port);
		using var eve = AtStart(port, "Eve", "Wolf", "Prey");
		using var kim = AtStart(port, "Kim", "Tiger", "Claw");
		Assert.DoesNotContain(eve.Screen(), l => l.StartsWith(GameOver));
		Attack(kim, true);
		var over = Until(eve, GameOver + "Title | Game Over");
		Assert.DoesNotContain(over, l => l.StartsWith("Canvas/GameController/"));
	}

	[Fact]
	public void AKillDropsMeatOfTheNpcsLevel()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		var (ann, bob) = OnARabbit(port);
		using (ann) using (bob) {
			Assert.DoesNotContain(bob.Screen(), l => l.StartsWith("Meat/"));
			Attack(bob, true);
			var screen = Until(bob, "Meat/Hud/NpcHud/Name");
			int level = int.Parse(screen.Single(l => l.StartsWith("Meat/Hud/NpcHud/Level | ")).Split(" | ")[1]);
			Assert.Contains("Meat/Hud/NpcHud/Name | " + (level < 10 ? level * 100 + "g" : "1.0kg"), screen);
			Assert.Contains("Canvas/Score | " + level * 3, screen);
		}
	}

	// The meat lands 1.5 to 3 units from the kill, maybe out of the Eat button's reach: short pushes of the joystick walk the
	// player round the kill in a growing square until the button lights (or small meat goes at once); eating raises the level.
	[Fact]
	public void TheJoystickWalksToTheMeatAndEatingRaisesTheLevel()
	{
		const string Joystick = "Canvas/GameController/Joystick", Eat = "Canvas/GameController/ActionButton";
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		var (ann, bob) = OnARabbit(port);
		using (ann) using (bob) {
			Attack(bob, true);
			var screen = Until(bob, "Meat/Hud/NpcHud/Name");
			bool Grown(List<string> s) => s.Any(l => Regex.IsMatch(l, @"^PlayerWolf/Hud/PlayerHud/Level \| ([2-9]|\d\d)$"));
			Assert.False(Grown(screen));
			Thread.Sleep(2000); // the thrown meat lands
			screen = bob.Screen();
			var steps = new[] { (40, 0), (0, 40), (-40, 0), (0, -40) };
			for (int leg = 0, turn = 1; leg < 24 && !screen.Contains(Eat + " | (button)") && !Grown(screen); leg++, turn = leg / 2 + 1)
				for (int i = 0; i < turn && !screen.Contains(Eat + " | (button)") && !Grown(screen); i++) {
					var (x, y) = steps[leg % 4];
					bob.Send("drag " + Joystick + " " + (300 + x) + " " + (250 + y), "wait 0.15", "release " + Joystick, "wait 0.1");
					screen = bob.Screen();
				}
			bob.Send("press " + Eat);
			screen = Until(bob, Grown, 30);
			bob.Send("release " + Eat);
			Assert.True(Grown(screen), string.Join("\n", screen.Where(l => l.Contains("PlayerHud") || l.Contains("Action") || l.StartsWith("Meat/"))));
		}
	}

	[Fact]
	public void GameOverCountsKillsScoresAfterTheAdAndTheMenuReportsTheScore()
	{
		int port = GameProcess.FreePort();
		using var server = ServerAtOneStart(port);
		using var ann = AtStart(port, null, "Wolf", "Prey");
		var kim = AtStart(port, "Kim", "Tiger", "Claw");
		Attack(ann, true);
		Until(kim, GameOver + "Title");
		kim.Dispose();
		using var lee = AtStart(port, "Lee", "Bear", "Fang");
		Attack(lee, true);
		var over = Until(ann, GameOver + "ExitButton | (button)");
		ann.Expect("Advertisement: shown");
		foreach (var line in new[] { "Kills/Tiger |  X 1", "Kills/Wolf |  X 0", "Scores/PlayerKill | 5", "Scores/Level | 0", "Scores/Total | 5" })
			Assert.Contains(GameOver + line, over);
		ann.Send("tap " + GameOver + "ExitButton");
		Until(ann, "Canvas/MainMenu/PlayButton");
		ann.Expect("Social: reported 5 to ");
	}
}
