using Xunit;

namespace Game.Tests;

// The client's menu jobs, run as a player runs them: the player program with taps on its input.
public class MenuJobsTests
{
	[Fact]
	public void MainMenuOpensInTheSystemLanguageWithATip()
	{
		using var client = GameProcess.Client("-development", "LANG=ko_KR.UTF-8");
		client.Send("wait 1");
		var screen = client.Screen();
		Assert.Contains(screen, l => l.StartsWith("Canvas/MainMenu/PlayButton/Text | ") && !l.EndsWith("Play"));
		Assert.Contains(screen, l => l.StartsWith("Canvas/UiTip/Count | 1/"));
	}
}
