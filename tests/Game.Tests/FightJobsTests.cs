using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using static Game.Tests.WorldJobsTests;

namespace Game.Tests;

// Dashing and the jobs of a fight and what follows it: a development server per test and development
// clients pointed at it, driven by keys, taps and the joystick. A member of a flock (start level 1) enters on a rabbit
// of a herd; the screen tells where each world-space HUD stands, so a test steers toward an NPC or the meat.
public class FightJobsTests
{
	const string GameOver = "Canvas/UiGameOver/";

	// A member standing on a rabbit, its flock's master elsewhere.
	static (GameProcess master, GameProcess member) OnARabbit(int port)
	{
		var master = Enter(port, "Ann", "Wolf", "Pack");
		return (master, Enter(port, "Bob", "Wolf", null));
	}

	// A development server of a build whose Game scene puts its four start positions on one (the first, or at): flock
	// makers meet there.
	static GameProcess ServerAtOneStart(int port, string at = "[400,0,320]")
	{
		var scene = Path.Combine(GameProcess.BuildFor(port), "Scenes/Game.json");
		File.WriteAllText(scene, Regex.Replace(File.ReadAllText(scene), @"\[[46]00,0,[36][28]0\]", at));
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

	// Holding Dash empties part of the stamina bar; let go, the bar fills again after the recovery delay.
	[Fact]
	public void DashingSpendsStaminaThatComesBack()
	{
		const string Bar = "PlayerWolf/Hud/PlayerHud/StaminaBar", Dash = "Canvas/GameController/DashButton";
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		using var ann = Enter(port, "Ann", "Wolf", "Pack");
		bool Spent(List<string> s) => s.Any(l => l.StartsWith(Bar + " | fill "));
		Assert.False(Spent(ann.Screen()));
		ann.Send("press " + Dash, "wait 3", "release " + Dash);
		Assert.True(Spent(Until(ann, Spent)));
		Assert.False(Spent(Until(ann, s => !Spent(s), 20)));
	}

	// The member walks (by the joystick, toward the nearest moose) into an attack herd and hits it: the herd chases it
	// and strikes back, taking its hp.
	[Fact]
	public void AnAttackHerdStrikesBackAtItsHitter()
	{
		const string Hp = "PlayerWolf/Hud/PlayerHud/Hp | ";
		int port = GameProcess.FreePort();
		using var server = ServerAtOneStart(port, "[650,0,170]");
		using var ann = AtStart(port, "Ann", "Wolf", "Pack");
		var screen = ann.Screen();
		string full = screen.Single(l => l.StartsWith(Hp));
		bool Struck(List<string> s) => !s.Contains(full);
		for (int i = 0; i < 300 && !Struck(screen); i++) {
			var me = Where(screen, "Ann");
			var (x, z) = screen.Where(l => l.StartsWith("Moose/Hud | at ")).Select(At)
				.Select(m => (x: m.x - me.x, z: m.z - me.z)).MinBy(d => d.x * d.x + d.z * d.z);
			if (x * x + z * z > 1.5f * 1.5f)
				Walk(ann, x, z);
			else
				Attack(ann);
			screen = ann.Screen();
		}
		Assert.True(Struck(screen));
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
			// The score comes in its own message after the meat's spawn.
			string score = "Canvas/Score | " + level * 3;
			Assert.Contains(score, Until(bob, s => s.Contains(score)));
		}
	}

	// Pushes the joystick for a moment toward (x, z) on the ground.
	static void Walk(GameProcess client, float x, float z, float seconds = 0.2f)
	{
		const string Joystick = "Canvas/GameController/Joystick";
		float d = MathF.Max(MathF.Sqrt(x * x + z * z), 0.01f);
		client.Send("drag " + Joystick + " " + (300 + 40 * x / d) + " " + (250 + 40 * z / d), "wait " + seconds, "release " + Joystick);
	}

	// Where a world-space canvas stands on the screen: (x, z).
	static (float x, float z) At(string line)
	{
		var at = line.Split(" | at ")[1].Split(' ').Select(float.Parse).ToArray();
		return (at[0], at[1]);
	}

	// Where the player of the nick stands: its HUD canvas comes just before its name.
	static (float x, float z) Where(List<string> screen, string nick)
	{
		int nameLine = screen.FindIndex(l => l.EndsWith("/Hud/PlayerHud/Name | " + nick));
		return At(screen.Take(nameLine).Last(l => l.Contains("/Hud | at ")));
	}

	// The player walks away from the meat of its kill, out of the Eat button's reach, then the joystick takes it back
	// until the button lights; eating raises the level.
	[Fact]
	public void TheJoystickWalksToTheMeatAndEatingRaisesTheLevel()
	{
		const string Eat = "Canvas/GameController/ActionButton";
		int port = GameProcess.FreePort();
		using var server = GameProcess.ServerWith(port, "-development");
		var (ann, bob) = OnARabbit(port);
		using (ann) using (bob) {
			Attack(bob, true);
			var screen = Until(bob, "Meat/Hud | at ");
			bool Grown(List<string> s) => s.Any(l => Regex.IsMatch(l, @"^PlayerWolf/Hud/PlayerHud/Level \| ([2-9]|\d\d)$"));
			Assert.False(Grown(screen));
			Thread.Sleep(2000); // the thrown meat lands
			screen = bob.Screen();
			var meat = At(screen.Single(l => l.StartsWith("Meat/Hud | at ")));
			var me = Where(screen, "Bob");
			Walk(bob, me.x - meat.x, me.z - meat.z, 1.5f);
			screen = Until(bob, s => !s.Contains(Eat + " | (button)"), 5);
			Assert.DoesNotContain(Eat + " | (button)", screen);
			for (int i = 0; i < 50 && !screen.Contains(Eat + " | (button)"); i++) {
				me = Where(screen, "Bob");
				Walk(bob, meat.x - me.x, meat.z - me.z);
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

	// An NPC whose target leaves in the middle of an attack (its end event then ignored) attacks again at its next target.
	[Fact]
	public void AnNpcAttacksAgainAfterItsTargetChangesMidAttack()
	{
		var npc = new GameObject("Moose");
		npc.AddComponent<NpcInfo>();
		var hit = npc.AddComponent<NpcHit>();
		hit.charController = npc.AddComponent<CharacterController>();
		var target = new GameObject("PlayerWolf");
		target.AddComponent<NetworkIdentity>();
		target.AddComponent<CharacterController>();
		var attacking = typeof(NpcHit).GetField("isAttacking", BindingFlags.NonPublic | BindingFlags.Instance);

		hit.OnTraceTargetChanged(target);
		attacking.SetValue(hit, true);
		hit.OnTraceTargetChanged(null);
		hit.OnAttackEnd();
		hit.OnTraceTargetChanged(target);

		Assert.False((bool)attacking.GetValue(hit));
	}
}
