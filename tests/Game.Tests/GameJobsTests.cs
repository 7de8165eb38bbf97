/*
 * Runs end-to-end game jobs: each test starts a dedicated server on a free port, points
 * development clients at it, feeds them tap and type commands, and asserts on the screen lines
 * they dump. The helpers chain in order. Enter signs a client in as a guest and waits for the
 * animal choice, ToFlocks picks the animal and skills and waits for the flock list, and MakeFlock
 * creates a flock and waits for the world. Screen lines read as a path, a text and optional
 * markers separated by " | ", which Slot and the assertions split on. The last two tests build
 * PlayerInfo objects in this process to check the levelling rules.
 */
using Rallaren;
using UnityEngine;
using Xunit;

namespace Game.Tests;

// The game jobs: a dedicated server per test and development clients pointed at it, driven by taps;
// then the rules under them, run in this process.
public class GameJobsTests
{
	// A later start with the first-play guide done.
	const string Later = "{\"ExecutionCount\": 1, \"GameGuide\": 1";
	/// <summary>
	/// Path prefixes for the skin choice, skill choice and flock-making screens, and for the first
	/// row of the flock list; commands and assertions append a child name to them.
	/// </summary>
	const string Skins = "Canvas/UiAnimalChoice/", Skills = "Canvas/UiSkillChoice/", Make = "Canvas/UiFlockMake/", ListItem = "Canvas/UiFlockChoice/Scroll/Content/UiFlockListItem/";

	/// <summary>
	/// Waits until some line starts with the prefix, or with shown false until none does. It then
	/// asserts that outcome, so a wait that times out after the given seconds fails the test
	/// instead of returning a stale screen. The last screen is returned for further checks.
	/// </summary>
	static List<string> ScreenUntil(GameProcess client, string line, bool shown = true, int seconds = 15)
	{
		var screen = client.ScreenUntil(s => s.Any(l => l.StartsWith(line)) == shown, seconds);
		Assert.Equal(shown, screen.Any(l => l.StartsWith(line)));
		return screen;
	}

	// A client signed in as a guest and connected: the animal choice is up.
	static GameProcess Enter(int port, string nick, string prefs = "")
	{
		// The prefs JSON is Later, then the extra fields, then a closing brace, so extras must
		// begin with a comma: an extra of ", \"LastLevel\": 12" gives {"ExecutionCount": 1,
		// "GameGuide": 1, "LastLevel": 12}.
		var client = GameProcess.ClientOfIn(port, GameProcess.NewPrefs(Later + prefs + "}"));
		// The taps follow the menu order: play, nickname, login, then confirming the guest prompt.
		// Waiting for the skin title afterwards makes a working connection to the server part of
		// what Enter guarantees.
		client.Send("wait 1", "tap Canvas/MainMenu/PlayButton", "type Canvas/UiLogin/NickName " + nick, "tap Canvas/UiLogin/LoginButton",
			"tap Canvas/UiMessageBox/CheckButton");
		ScreenUntil(client, Skins + "Title");
		return client;
	}

	// Animal, skin and skills chosen: the flock screens are up with the list of flocks.
	static List<string> ToFlocks(GameProcess client, string animal = "Wolf", params string[] skills)
	{
		client.Send("tap " + Skins + animal + "/Choice");
		// Each named skill is selected and then Next is tapped; a name that cannot be selected
		// just leaves its tap without effect, which the slot test relies on.
		client.Send(skills.Select(s => "tap " + Skills + "Scroll/Content/" + s + "/Select").Append("tap " + Skills + "NextButton").ToArray());
		ScreenUntil(client, "Canvas/UiFlockChoice/Title");
		// Both waits are needed: first the flock title must appear, then the progress overlay must
		// go, so the returned screen holds the loaded list.
		return ScreenUntil(client, "Canvas/UiProgress", false);
	}

	static List<string> MakeFlock(GameProcess client, string name, string password = null)
	{
		client.Send("type " + Make + "NameInput " + name);
		// A private flock needs the toggle on before the password field is typed; a null password
		// makes a public flock.
		if (password != null)
			client.Send("tap " + Make + "PrivateToggle", "type " + Make + "PasswordInput " + password);
		client.Send("tap " + Make + "MakeButton");
		// The member status line is the sign that the world has loaded with the maker in it.
		return ScreenUntil(client, "Canvas/MemberStatusGroup/Content/UiMemberStatus/Text");
	}

	/// <summary>
	/// Returns the text part of slot i's name line: "Canvas/UiSkillChoice/Slots/Slot0/Name |
	/// Escape" gives "Escape", and the tests expect "" for an empty slot. Single throws if the line
	/// is missing or appears twice.
	/// </summary>
	static string Slot(List<string> screen, int i) => screen.Single(l => l.StartsWith(Skills + "Slots/Slot" + i + "/Name")).Split(" | ")[1];

	[Fact]
	public void LockedSkinsOpenByKillPointsOrATicketWhileBillingDeclines()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.Server(port);
		// One client has 600 kill points and already owns the albino wolf through the UnlockSkins
		// list, where each index is followed by a comma. The other client has a single skin ticket
		// instead.
		using var points = Enter(port, "Tom", ", \"TotalKillPoint\": 600, \"UnlockSkins\": \"" + (int)SkinIndexType.WolfAlbino + ",\"");
		using var ticket = Enter(port, "Ann", ", \"SkinTicket\": 1");
		var screen = points.Screen();
		// Skin1 is the owned skin, so it carries the button marker; Skin2 and the tiger's skin are
		// off and have no button, meaning they are locked.
		Assert.Contains(Skins + "Wolf/Skins/Skin1 | [off] | (button)", screen);
		Assert.Contains(Skins + "Wolf/Skins/Skin2 | [off]", screen);
		Assert.Contains(Skins + "Tiger/Skins/Skin1 | [off]", screen);
		// Billing declines in these runs, so Buy fails and leaves a message box that must be
		// closed before any further tap.
		points.Send("tap " + Skins + "Wolf/Buy");
		points.Expect("failed: PaymentDeclined");
		points.Send("tap Canvas/UiMessageBox/CheckButton", "tap " + Skins + "Wolf/Skins/Skin2", "tap " + Skins + "Wolf/Skins/Skin1",
			"tap " + Skins + "Wolf/Choice", "tap " + Skills + "NextButton");
		// Tapping the locked Skin2 is refused, so the choice stays on Skin1; the StartGame
		// analytics line confirms this with skinIndex=1.
		points.Expect("not interactable: " + Skins + "Wolf/Skins/Skin2");
		MakeFlock(points, "Pack");
		points.Expect("Analytics: StartGame platform=Android device=vm language=en-US animal=Wolf skinIndex=1");

		screen = ticket.Screen();
		// A ticket makes locked skins of every animal selectable, here the bear's third skin and
		// the tiger's second.
		Assert.Contains(Skins + "Bear/Skins/Skin3 | [off] | (button)", screen);
		Assert.Contains(Skins + "Tiger/Skins/Skin2 | [off] | (button)", screen);
	}

	[Fact]
	public void OneSkillSlotOrThreeWithARareSkinFromFreePointAndTicketSkillsAndTheChoiceIsRemembered()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.Server(port);
		using var client = Enter(port, "Tom", ", \"UnlockSkins\": \"" + (int)SkinIndexType.WolfAlbino + ",\", \"UnlockSkills\": \"" + (int)SkillIndexTypeForStore.Madness + ",\"");
		using var ticket = Enter(port, "Ann", ", \"SkillTicket\": 1");
		// With the plain skin only one slot is open. Escape fills it, and the owned Madness finds
		// no free slot, leaving slots 1 and 2 empty.
		client.Send("tap " + Skins + "Wolf/Choice", "tap " + Skills + "Scroll/Content/Escape/Select", "tap " + Skills + "Scroll/Content/Madness/Select");
		var screen = client.Screen();
		Assert.Equal(new[] { "Escape", "", "" }, new[] { Slot(screen, 0), Slot(screen, 1), Slot(screen, 2) });
		// Gluttony is neither owned nor free, so it offers only Buy, which billing declines.
		Assert.DoesNotContain(Skills + "Scroll/Content/Gluttony/Select | (button)", screen);
		client.Send("tap " + Skills + "Scroll/Content/Gluttony/Buy");
		client.Expect("failed: PaymentDeclined");

		// Choosing Skin1, the owned albino, opens three slots for ToFlocks to fill. Gluttony is
		// still locked, so its select tap does nothing.
		client.Send("tap Canvas/UiMessageBox/CheckButton", "tap " + Skills + "CloseButton", "tap " + Skins + "Wolf/Skins/Skin1", "tap " + Skins + "Wolf/Choice");
		ToFlocks(client, "Wolf", "Escape", "Madness", "Gluttony", "Penetration");
		client.Send("tap Canvas/UiFlockChoice/CloseButton");
		screen = ScreenUntil(client, Skills + "Slots/Slot0/Name");
		// Closing the flock list returns to the skill screen with the slots kept. The Penetration
		// entry shows its name as Piercing.
		Assert.Equal(new[] { "Escape", "Madness", "Piercing" }, new[] { Slot(screen, 0), Slot(screen, 1), Slot(screen, 2) });
		// Remove leaves slot 1 empty.
		client.Send("tap " + Skills + "Slots/Slot1/Remove");
		Assert.Equal("", Slot(client.Screen(), 1));

		// The skill ticket makes the locked Gluttony selectable, and it takes the first slot.
		ticket.Send("tap " + Skins + "Wolf/Choice", "tap " + Skills + "Scroll/Content/Gluttony/Select");
		Assert.Equal("Gluttony", Slot(ticket.Screen(), 0));
	}

	[Fact]
	public void AFlockNeedsAGoodNameAndAPasswordWhenPrivateAndItsMakerEntersTheWorld()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.Server(port);
		using var client = Enter(port, "Tom");
		ToFlocks(client);
		// A case with empty input sends no type command, so the name field is empty. The private
		// toggle is turned on before the last case, so that case lacks only the password. After
		// each refusal no GameController line may appear, meaning the world was not entered, and
		// the message box is closed.
		foreach (var (input, message) in new[] { ("", "Please enter a flock name."), ("Fuck pack", "This flock name contains words that are not allowed."), ("Pack", "Please enter a password.") }) {
			if (input.Length > 0)
				client.Send("type " + Make + "NameInput " + input);
			if (input == "Pack")
				client.Send("tap " + Make + "PrivateToggle");
			client.Send("tap " + Make + "MakeButton");
			var screen = client.Screen();
			Assert.Contains("Canvas/UiMessageBox/Text | " + message, screen);
			Assert.DoesNotContain(screen, l => l.StartsWith("Canvas/GameController"));
			client.Send("tap Canvas/UiMessageBox/CheckButton");
		}
		// The toggle from the last case is still on, and MakeFlock retypes the same name without a
		// password, so the flock it makes is private with this password.
		client.Send("type " + Make + "PasswordInput pw");
		var world = MakeFlock(client, "Pack");
		// In the world the flock screens are gone, and the wolf's HUD shows the nickname and
		// flock, with level 1 from the default prefs.
		Assert.DoesNotContain(world, l => l.StartsWith(Make) || l.StartsWith("Canvas/UiFlockChoice"));
		Assert.Contains("PlayerWolf/Hud/PlayerHud/Name | Tom", world);
		Assert.Contains("PlayerWolf/Hud/PlayerHud/FlockName | Pack", world);
		Assert.Contains("Canvas/MemberStatusGroup/Content/UiMemberStatus/Text | Lv.1 Tom", world);
	}

	[Fact]
	public void JoinListsFlocksOfTheSameAnimalChecksThePasswordAndRefusesAGoneFlockWithAFreshList()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.Server(port);
		// Four clients share the server: the maker of a private wolf flock, the maker of a public
		// tiger flock, a wolf joiner and a tiger latecomer.
		using var master = Enter(port, "Tom");
		using var other = Enter(port, "Eve");
		using var joiner = Enter(port, "Ann");
		using var late = Enter(port, "Bob");
		ToFlocks(master);
		MakeFlock(master, "Pack", "pw");
		ToFlocks(other, "Tiger");
		MakeFlock(other, "Gone");
		var list = ToFlocks(joiner);
		Assert.Contains(ListItem + "Name | Pack", list);
		Assert.Contains(ListItem + "Member0/Speech/Level | Lv 1", list);
		// The joiner picked a wolf, so the list holds the wolf flock and not the tiger one.
		Assert.DoesNotContain(ListItem + "Name | Gone", list);

		// The server checks the password and refuses a wrong one with a fresh list.
		joiner.Send("tap " + ListItem + "JoinButton", "type Canvas/UiPasswordChecker/PasswordInput bad", "tap Canvas/UiPasswordChecker/JoinButton");
		ScreenUntil(joiner, "Canvas/UiMessageBox/Text | Wrong password.");
		joiner.Send("tap Canvas/UiMessageBox/CheckButton", "tap " + ListItem + "JoinButton", "type Canvas/UiPasswordChecker/PasswordInput pw", "tap Canvas/UiPasswordChecker/JoinButton");
		var world = ScreenUntil(joiner, "Canvas/MemberStatusGroup/Content/UiMemberStatus/Text | Lv.1 Ann");
		Assert.Contains("Canvas/MemberStatusGroup/Content/UiMemberStatus/Text | Lv.1 Tom", world);
		Assert.Contains("Canvas/MemberStatusGroup/Content/UiMemberStatus/Text | Lv.1 Ann", world);

		// Bob's tiger flock goes before he joins it: refused, with a fresh list.
		Assert.Contains(ListItem + "Name | Gone", ToFlocks(late, "Tiger"));
		other.Send("quit");
		// The pause lets the server drop the quitting client and its flock before the stale row's
		// join reaches it.
		Thread.Sleep(1500);
		late.Send("tap " + ListItem + "JoinButton");
		late.Expect("NotExistFlock");
		// After NotExistFlock the list is refreshed to its empty state, with a message box and no
		// world.
		var refused = ScreenUntil(late, "Canvas/UiFlockChoice/Nothing");
		Assert.Contains(refused, l => l.StartsWith("Canvas/UiMessageBox/Text | "));
		Assert.DoesNotContain(refused, l => l.StartsWith("Canvas/GameController"));
	}

	// The HUD's texts (its bars are checked where they move: stamina by dashing, hp by a fight).
	[Fact]
	public void TheHudShowsNameFlockStartLevelAndHp()
	{
		int port = GameProcess.FreePort();
		using var server = GameProcess.Server(port);
		// LastLevel 12 makes the player start at level 12, so the HUD's hp must equal the bear's
		// hp at that level as Helper computes it.
		using var client = Enter(port, "Tom", ", \"LastLevel\": 12");
		ToFlocks(client, "Bear");
		MakeFlock(client, "Pack");
		var hud = ScreenUntil(client, "Canvas/MemberStatusGroup/Content/UiMemberStatus/Text | Lv.12 Tom");
		Assert.Contains("PlayerBear/Hud/PlayerHud/Name | Tom", hud);
		Assert.Contains("PlayerBear/Hud/PlayerHud/FlockName | Pack", hud);
		Assert.Contains("PlayerBear/Hud/PlayerHud/Level | 12", hud);
		Assert.Contains("PlayerBear/Hud/PlayerHud/Hp | " + Helper.GetPlayerStatusByLevelAsInt(PlayerAnimalType.Bear, StatusType.Hp, 12), hud);
	}

	/// <summary>
	/// Builds a PlayerInfo without any server. A NetworkIdentity is added before PlayerInfo, and hp
	/// starts at the maxHp of the given level.
	/// </summary>
	static PlayerInfo Player(PlayerAnimalType type, int level)
	{
		// Tests in this process share GameMode.instance, so only the first call creates one.
		if (GameMode.instance == null)
			new GameObject("GameMode").AddComponent<GameMode>();
		var player = new GameObject("player");
		player.AddComponent<UnityEngine.Networking.NetworkIdentity>();
		var info = player.AddComponent<PlayerInfo>();
		info.animalType = type;
		info.SetLevel(level);
		info.hp = info.maxHp;
		return info;
	}

	[Fact]
	public void ExperienceRaisesLevelsUpToTheMaximumAndALevelUpKeepsTheHpLost()
	{
		var info = Player(PlayerAnimalType.Wolf, 1);
		info.hp -= 30;
		// The amount is the exp for level 2 plus the exp for level 3, minus one. The first part
		// raises the player to level 2, and the rest stays as exp one short of level 3, so exp
		// counts from zero after each level-up.
		info.AddExp(Helper.GetTotalExpByLevel(2) + Helper.GetTotalExpByLevel(3) - 1);
		Assert.Equal(2, info.level);
		Assert.Equal(Helper.GetTotalExpByLevel(3) - 1, info.exp);
		// A level-up raises maxHp but does not refill the 30 hp that were lost.
		Assert.Equal(info.maxHp - 30, info.hp);
		info.AddExp(1);
		Assert.Equal(3, info.level);
		Assert.Equal(0, info.exp);
		// A huge gain stops at Constants.maxPlayerLevel.
		info.AddExp(int.MaxValue / 2);
		Assert.Equal(Constants.maxPlayerLevel, info.level);
		// A level below 1 is raised to 1.
		info.SetLevel(0);
		Assert.Equal(1, info.level);
	}
}
