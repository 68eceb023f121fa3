/*
 * Starts from the start page, checks its Play, More games and highscore buttons, clicks Play into
 * level 1, and checks that unknown commands and clip names are reported.
 */
using Xunit;

public class HostTests
{
	[Fact]
	public void StartPageShowsAndPlayLoadsLevelOne()
	{
		string output = Play.Run("frames 5\nscreen\nclick btPlaySP\nwait 3\nscreen\nbogus\nclick nothing\n");
		string[] screens = output.Split("screen: ");
		Assert.Contains("tfLabel \"Play\"", screens[1]);
		Assert.Contains("tfLabel \"More games\"", screens[1]);
		Assert.Contains("btHighscore", screens[1]);
		Assert.StartsWith("level_1", screens[2]);
		Assert.Contains("mcIngameClass", screens[2]);
		Assert.Contains("? unknown command: bogus", output);
		Assert.Contains("? no visible clip: nothing", output);
	}
}
