/*
 * Runs the client program alone, without a server, feeding it tap, type, drag and wait commands
 * and checking its screen dump, its logged output and the prefs it saves on quit. Each test starts
 * from a fresh prefs folder built from a JSON snippet, or from an earlier client's folder to check
 * that settings survive a new process. Some tests also seed files under that folder, such as a
 * score list or a cloud save. The last two tests check how stored values drive the store and
 * options screens.
 */
using Xunit;

namespace Game.Tests;

// The client's menu jobs, run as a player runs them: the player program with taps on its input.
public class MenuJobsTests
{
	// A later start (not the first): nobody is signed in and the system language is not taken again.
	const string LaterRun = "{\"ExecutionCount\": 1";

	[Fact]
	public void MainMenuOpensInTheSystemLanguageWithATip()
	{
		// With no prefs this is a first run, so the Korean LANG replaces the English play label.
		using var client = GameProcess.Client("-development", "LANG=ko_KR.UTF-8");
		client.Send("wait 1");
		var screen = client.Screen();
		Assert.Contains(screen, l => l.StartsWith("Canvas/MainMenu/PlayButton/Text | ") && !l.EndsWith("Play"));
		// A first run opens on tip 1.
		Assert.Contains(screen, l => l.StartsWith("Canvas/UiTip/Count | 1/"));

		// A later run with the same LANG keeps the English label and shows the saved LastLevel as
		// the start level.
		using var later = GameProcess.ClientIn(GameProcess.NewPrefs(LaterRun + ", \"LastLevel\": 7}"), "-development", "LANG=ko_KR.UTF-8");
		later.Send("wait 1");
		screen = later.Screen();
		Assert.Contains("Canvas/MainMenu/PlayButton/Text | Play", screen);
		Assert.Contains("Canvas/MainMenu/StartLevel | Start level 7", screen);
	}

	[Fact]
	public void GuestNicknameIsCheckedThenConfirmedAndTheGameConnects()
	{
		using var client = GameProcess.ClientIn(GameProcess.NewPrefs(LaterRun + "}"));
		// An empty nickname is refused first, then a nickname with a banned word; each message box
		// is closed before the next attempt.
		client.Send("wait 1", "tap Canvas/MainMenu/PlayButton", "tap Canvas/UiLogin/LoginButton");
		Assert.Contains("Canvas/UiMessageBox/Text | Please enter a nickname.", client.Screen());
		client.Send("tap Canvas/UiMessageBox/CheckButton", "type Canvas/UiLogin/NickName big Fuck", "tap Canvas/UiLogin/LoginButton");
		Assert.Contains("Canvas/UiMessageBox/Text | This nickname contains words that are not allowed.", client.Screen());
		client.Send("tap Canvas/UiMessageBox/CheckButton", "type Canvas/UiLogin/NickName Tom", "tap Canvas/UiLogin/LoginButton");
		Assert.Contains("Canvas/UiMessageBox/Text | Start the game as a guest?", client.Screen());
		client.Send("tap Canvas/UiMessageBox/CheckButton");
		var screen = client.Screen();
		// Once the guest prompt is confirmed, the progress overlay replaces the login screen and
		// message box while the client connects.
		Assert.Contains(screen, l => l.StartsWith("Canvas/UiProgress"));
		Assert.DoesNotContain(screen, l => l.StartsWith("Canvas/UiLogin") || l.StartsWith("Canvas/UiMessageBox"));
		// No server listens: the connection fails and the menu scene is loaded again.
		screen = client.ScreenUntil(s => !s.Any(l => l.StartsWith("Canvas/UiProgress")));
		Assert.DoesNotContain(screen, l => l.StartsWith("Canvas/UiProgress"));
		Assert.Contains("Canvas/MainMenu/PlayButton | (button)", screen);
		Assert.Equal(3, (int)client.QuitAndReadPrefs()["ExecutionCount"]);
	}

	[Fact]
	public void OptionsAreSavedAndShownAgainInANewProcess()
	{
		using var first = GameProcess.Client();
		first.Send("wait 1", "tap Canvas/MainMenu/OptionsButton", "tap Canvas/UiOptions/Graphics/Low", "tap Canvas/UiOptions/Language/Korean",
			"tap Canvas/UiOptions/Joystick/Flexible", "tap Canvas/UiOptions/SoundEffect", "tap Canvas/UiOptions/Bgm", "tap Canvas/UiOptions/Guide",
			"drag Canvas/UiOptions/Volume/Slider 0 0", "tap Canvas/UiOptions/CloseButton");
		Assert.Equal(0f, (float)first.QuitAndReadPrefs()["SoundVolume"]);

		using var second = GameProcess.ClientIn(first.Prefs);
		second.Send("wait 1", "tap Canvas/MainMenu/OptionsButton");
		// Only the options marked on are kept, by path, in screen order. SoundEffect, Bgm and
		// Guide were each tapped once and now read as off in the new process.
		var on = second.Screen().Where(l => l.StartsWith("Canvas/UiOptions/") && l.Contains("[on]")).Select(l => l.Split(" | ")[0]);
		Assert.Equal(new[] { "Canvas/UiOptions/Language/Korean", "Canvas/UiOptions/Graphics/Low", "Canvas/UiOptions/Joystick/Flexible" }, on);
	}

	[Fact]
	public void StoreUnlocksASkinWithKillPointsWhileBillingDeclinesAndRestoreFindsNothing()
	{
		// The client has 600 kill points and runs as the iPhone platform. Unlocking the albino
		// tiger with points leaves 100 and removes its price line.
		using var client = GameProcess.ClientIn(GameProcess.NewPrefs(LaterRun + ", \"TotalKillPoint\": 600}"), "-development -platform IPhonePlayer");
		client.Send("wait 1", "tap Canvas/MainMenu/StoreButton", "tap Canvas/UiStore/Tiger/TigerAlbino/Button", "tap Canvas/UiMessageBox/OkButton",
			"tap Canvas/UiStore/Tiger/Buy");
		client.Expect("Purchasing: tiger_skins failed: PaymentDeclined");
		var screen = client.Screen();
		Assert.Contains("Canvas/UiStore/KillPoint | 100", screen);
		Assert.DoesNotContain("Canvas/UiStore/Tiger/TigerAlbino/Price | 500", screen);
		// The declined purchase still leaves the other tiger skin and Buy as buttons.
		Assert.Contains("Canvas/UiStore/Tiger/TigerRedOni/Button | (button)", screen);
		Assert.Contains("Canvas/UiStore/Tiger/Buy | (button)", screen);
		Assert.Contains("Canvas/UiMessageBox/Text | The purchase could not be completed.", screen);
		client.Send("tap Canvas/UiMessageBox/CheckButton", "tap Canvas/UiStore/CloseButton", "tap Canvas/MainMenu/RestoreButton");
		client.Expect("Purchasing: restore found no purchases");
		Assert.DoesNotContain(client.ScreenUntil(s => !s.Any(l => l.StartsWith("Canvas/UiProgress")), 5), l => l.StartsWith("Canvas/UiProgress"));
		// The saved list keeps the comma-terminated form of the seeded lists and holds one index
		// after the single point unlock.
		Assert.Equal("0,", (string)client.QuitAndReadPrefs()["UnlockSkins"]);
	}

	[Fact]
	public void AdsRewardGrantsTheTicketAfterTheAdAndSavesIt()
	{
		using var client = GameProcess.Client();
		client.Send("wait 1", "tap Canvas/MainMenu/AdsRewardButton", "tap Canvas/UiAdsReward/SkillTicket");
		client.Expect("Advertisement: shown");
		var screen = client.Screen();
		Assert.Contains("Canvas/UiAdsReward/SkillTicket/Apply/Text | Applied", screen);
		Assert.Contains("Canvas/UiAdsReward/SkinTicket/Apply/Text | Not applied", screen);
		var prefs = client.QuitAndReadPrefs();
		// Only the chosen reward is stored: SkillTicket becomes 1, and SkinTicket reads back as
		// null.
		Assert.Equal(1, (int)prefs["SkillTicket"]);
		Assert.Null(prefs["SkinTicket"]);
	}

	[Fact]
	public void RankingOpensTheSocialLeaderboard()
	{
		var prefs = GameProcess.NewPrefs(LaterRun + "}");
		Directory.CreateDirectory(Path.Combine(prefs, "Social"));
		// A tab-separated score line placed in the prefs folder's Social directory. The ranking
		// tap signs in and lists it as entry 1.
		File.WriteAllText(Path.Combine(prefs, "Social/scores.txt"), "score\tother\tAna\t900\t0\n");
		using var client = GameProcess.ClientIn(prefs);
		client.Send("wait 1", "tap Canvas/MainMenu/RankingButton");
		client.Expect("Social: signed in");
		client.Expect("Leaderboard score:");
		client.Expect("1. Ana 900");
	}

	[Fact]
	public void FirstRunOnAndroidRestoresProgressFromTheCloudSave()
	{
		// Empty prefs make this a first run. The cloud save file is named after the local user,
		// and on Android its values are restored at start.
		var prefs = GameProcess.NewPrefs("{}");
		Directory.CreateDirectory(Path.Combine(prefs, "CloudSave"));
		File.WriteAllText(Path.Combine(prefs, "CloudSave", "User_local-" + Environment.UserName + ".json"),
			"{\"LastLevel\": 23, \"TotalKillPoint\": 800, \"UnlockSkins\": \"1,\", \"UnlockSkills\": \"\", \"NeedLevelDown\": 0}");
		using var client = GameProcess.ClientIn(prefs, "-development -platform Android");
		client.Send("wait 1");
		var screen = client.Screen();
		Assert.Contains("Canvas/MainMenu/StartLevel | Start level 23", screen);
		Assert.Contains(screen, l => l.StartsWith("Canvas/UiMessageBox/Text | "));
		var saved = client.QuitAndReadPrefs();
		// The restored values are written to the local prefs, so they are still there after
		// quitting.
		Assert.Equal(800, (int)saved["TotalKillPoint"]);
		Assert.Equal("1,", (string)saved["UnlockSkins"]);
	}

	[Fact]
	public void TipStepsBothWaysZoomsAndStaysOffInANewProcess()
	{
		using var first = GameProcess.Client();
		// Up steps back from tip 1 and wraps to 4/4. Down steps forward, so two Downs go 4 → 1 →
		// 2, wrapping the other way.
		first.Send("wait 1", "tap Canvas/UiTip/UpButton");
		var screen = first.Screen();
		Assert.Contains("Canvas/UiTip/Count | 4/4", screen);
		string fourth = screen.Single(l => l.StartsWith("Canvas/UiTip/Text | "));
		first.Send("tap Canvas/UiTip/DownButton", "tap Canvas/UiTip/DownButton", "tap Canvas/UiTip/Zoom");
		screen = first.Screen();
		Assert.Contains("Canvas/UiTip/Count | 2/4", screen);
		Assert.DoesNotContain(fourth, screen);
		Assert.Contains("Canvas/UiTip/Zoom | [on] | (button)", screen);
		first.Send("tap Canvas/UiTip/Toggle");
		// Turning tips off hides every tip line except the toggle.
		Assert.DoesNotContain(first.Screen(), l => l.StartsWith("Canvas/UiTip/") && !l.StartsWith("Canvas/UiTip/Toggle"));
		first.QuitAndReadPrefs();

		using var second = GameProcess.ClientIn(first.Prefs);
		second.Send("wait 1");
		screen = second.Screen();
		// The off state is saved: a new process starts with the toggle off and no tip count or
		// text.
		Assert.Contains("Canvas/UiTip/Toggle | [off] | (button)", screen);
		Assert.DoesNotContain(screen, l => l.StartsWith("Canvas/UiTip/Count") || l.StartsWith("Canvas/UiTip/Text"));
	}

	// The rules under the menu jobs that need the player's frames.

	[Fact]
	public void StoreShowsThePointUnlockListsAndKeepsSlotsLockedWithoutEnoughPoints()
	{
		// The expected balance of 400 is the 1900 total less 500 for each of the three unlocks.
		// That is below the 500 an unlock costs, so tapping Madness gives only the shortage
		// message.
		using var client = GameProcess.ClientIn(GameProcess.NewPrefs(LaterRun + ", \"TotalKillPoint\": 1900, \"UnlockSkins\": \"3,9,\", \"UnlockSkills\": \"2,\"}"));
		client.Send("wait 1", "tap Canvas/MainMenu/StoreButton", "tap Canvas/UiStore/Skills/Madness/Button");
		var screen = client.Screen();
		Assert.Contains("Canvas/UiStore/KillPoint | 400", screen);
		// Unlocked items show no price, while the locked albino tiger still shows 500.
		Assert.DoesNotContain("Canvas/UiStore/Wolf/WolfAlbino/Price | 500", screen);
		Assert.DoesNotContain("Canvas/UiStore/Tiger/TigerRedOni/Price | 500", screen);
		Assert.DoesNotContain("Canvas/UiStore/Skills/Ambition/Price | 500", screen);
		Assert.Contains("Canvas/UiStore/Skills/Madness/Button | (button)", screen);
		Assert.Contains("Canvas/UiStore/Tiger/TigerAlbino/Price | 500", screen);
		Assert.Contains("Canvas/UiMessageBox/Text | Not enough kill points.", screen);
		// With too few points the message box has only its check button and no OK to confirm an
		// unlock.
		Assert.DoesNotContain(screen, l => l.StartsWith("Canvas/UiMessageBox/OkButton"));
	}

	[Fact]
	public void OptionsReadEachSavedKeyAndTheGuideInverted()
	{
		// The stored values map to the options as follows. Language 2 shows Japanese,
		// GraphicsQuality 1 shows Medium, and SoundEffect 0 and BGM 1 show off and on.
		// IsFixedJoyStick 0 selects Flexible. GameGuide 0 shows Guide as on, the inverse of the
		// stored value, so one tap stores 1.
		using var client = GameProcess.ClientIn(GameProcess.NewPrefs(LaterRun
			+ ", \"GraphicsQuality\": 1, \"SoundEffect\": 0, \"BGM\": 1, \"GameGuide\": 0, \"Language\": 2, \"IsFixedJoyStick\": 0}"));
		client.Send("wait 1", "tap Canvas/MainMenu/OptionsButton");
		var on = client.Screen().Where(l => l.StartsWith("Canvas/UiOptions/") && l.Contains("[on]")).Select(l => l.Split(" | ")[0]);
		Assert.Equal(new[] { "Canvas/UiOptions/Language/Japanese", "Canvas/UiOptions/Graphics/Medium", "Canvas/UiOptions/Bgm",
			"Canvas/UiOptions/Guide", "Canvas/UiOptions/Joystick/Flexible" }, on);
		client.Send("tap Canvas/UiOptions/Guide");
		Assert.Equal(1, (int)client.QuitAndReadPrefs()["GameGuide"]);
	}
}
