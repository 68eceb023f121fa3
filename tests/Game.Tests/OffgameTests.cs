/*
 * Drives the start page through Play.Run with typed clicks and checks what each step printed. The
 * output is split on "screen: ", so part 0 holds the startup output and part i holds everything
 * from the i-th screen dump up to the next one. PrefsFile makes a prefs path per test, either
 * missing for a new user or holding saved progress, and the test reads it back afterwards to see
 * what the game saved. The last two tests skip the script, call Engine.Reset themselves, and test
 * the persistent data and localization objects directly.
 */
using System.IO;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using Xunit;

// [offgame]: the start page run through the host as a new user would, and the rules under it.
public class OffgameTests
{
	/// <summary>
	/// Prefix of every tracking request line the host prints under [www]; a test appends the event
	/// part, such as "en_version_only/".
	/// </summary>
	const string Ping = "[www] http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/zerogravity_";

	/// <summary>
	/// Always returns a fresh temp path. With null text the file is deleted, so the game finds no
	/// save at all; otherwise the text is the saved state.
	/// </summary>
	static string PrefsFile(string text)
	{
		string file = Path.GetTempFileName();
		if (text == null)
		{
			File.Delete(file);
		}
		else
		{
			File.WriteAllText(file, text);
		}
		return file;
	}

	static ZG_Interface.PlayerPersistentData Saved()
	{
		return Play.Interface().PlayerData;
	}

	[Fact]
	public void FreshStartShowsTheStartPageAndPlayLoadsLevelOne()
	{
		// No prefs file at all, as for a new user.
		string prefs = PrefsFile(null);
		// Gives four parts: the startup output, the start page, the loading screen after Play, and
		// level 1 two seconds later.
		string output = Play.Run("frames 5\nscreen\nclick btPlaySP\nscreen\nwait 2\nscreen\n", "--prefs", prefs);
		string[] screens = output.Split("screen: ");
		Assert.Contains("[sound] interface_music", screens[0]);
		Assert.Contains(Ping + "en_version_only/", screens[0]);
		Assert.Contains("tfLabel \"Play\"", screens[1]);
		Assert.DoesNotContain("btContinueSP", screens[1]);
		Assert.DoesNotContain("mcLanguageSelectorModule", screens[1]);
		Assert.Contains("tfLoadingLabel \"Loading\"", screens[2]);
		Assert.Contains("tfLoading \"10%\"", screens[2]);
		Assert.StartsWith("level_1", screens[3]);
		Assert.Contains("mcIngameClass", screens[3]);
		// Even a fresh start writes a save, with level 0 and both scores 0.
		Assert.Equal(new[] { "cl=0", "ts=0", "bs=0" }, File.ReadAllLines(prefs));
	}

	[Fact]
	public void SavedProgressContinuesAndPlayAsksBeforeErasingIt()
	{
		// With cl=2 saved, Continue loads level_3, and the saved total score of 5000 shows in
		// game.
		string output = Play.Run("frames 5\nscreen\nclick btContinueSP\nwait 2\nscreen\n", "--prefs", PrefsFile("cl=2\nts=5000\nbs=7000\n"));
		string[] screens = output.Split("screen: ");
		Assert.Contains("tfLabel \"Continue\"", screens[1]);
		Assert.StartsWith("level_3", screens[2]);
		Assert.Contains("tfScore \"5000\"", screens[2]);

		string prefs = PrefsFile("cl=2\nts=5000\nbs=7000\n");
		// With progress saved, Play asks first. No closes the popup and stays on main, while Play
		// followed by Yes starts level 1 at score 0.
		output = Play.Run("frames 5\nclick btPlaySP\nscreen\nclick btNo\nscreen\nclick btPlaySP\nclick btYes\nwait 2\nscreen\n", "--prefs", prefs);
		screens = output.Split("screen: ");
		Assert.Contains("tfPopup \"Start a new game? Your progress will be lost.\"", screens[1]);
		Assert.DoesNotContain("mcSPPopupClass", screens[2]);
		Assert.StartsWith("main", screens[2]);
		Assert.StartsWith("level_1", screens[3]);
		Assert.Contains("tfScore \"0\"", screens[3]);
		// A new game clears the level and the total score but keeps the best score of 7000.
		Assert.Equal(new[] { "cl=0", "ts=0", "bs=7000" }, File.ReadAllLines(prefs));
	}

	[Fact]
	public void TheFlagSwitchesEveryLabelBetweenThePageLanguageAndEnglish()
	{
		// The page URL sets Italian. The flag is clicked five times in all, ending in English.
		string output = Play.Run("frames 5\nscreen\nclick mcLangFlags\nscreen\nclick mcLangFlags\nscreen\nclick mcLangFlags\nclick mcLangFlags\nclick mcLangFlags\n",
			"--prefs", PrefsFile(null), "--url", "http://localhost/game/index.html?lang=it");
		string[] screens = output.Split("screen: ");
		// The flag shows the language a click switches to: EN (frame 3) while the labels are
		// Italian, and IT (frame 2) once they are English.
		Assert.Contains("mcLangFlags [3 EN]", screens[1]);
		Assert.Contains("tfLabel \"Gioca\"", screens[1]);
		Assert.Contains("tfLabel \"Altri giochi\"", screens[1]);
		Assert.Contains("mcLangFlags [2 IT]", screens[2]);
		Assert.Contains("tfLabel \"Play\"", screens[2]);
		Assert.Contains("tfLabel \"More games\"", screens[2]);
		Assert.Contains("tfLabel \"Gioca\"", screens[3]);

		// Each ping once, in the order the code counts them.
		string[] pings = System.Array.FindAll(output.Split('\n'), l => l.StartsWith(Ping));
		// Each line is cut from the end of the prefix through the first slash after it, e.g.
		// "…non_en/…" gives "non_en/". Five clicks yield only these three.
		Assert.Equal(new[] { "non_en/", "click_en_flag/", "return_to_original_language/" },
			System.Array.ConvertAll(pings, l => l.Substring(Ping.Length, l.IndexOf('/', Ping.Length) - Ping.Length + 1)));

		// Ending in English: the play button's label is laid out again for "Play" (4 glyphs of 10 + 16).
		Assert.Equal(56f, ((TextField)Play.Find((MovieClip)Play.Find("btPlaySP"), "tfLabel")).width);
	}

	[Fact]
	public void HelpOpensTranslatedAndBackClosesIt()
	{
		// Help is opened, closed with Back, then opened again, all under the Italian page
		// language.
		string output = Play.Run("frames 5\nclick btHelp\nscreen\nclick btBack\nscreen\nclick btHelp\nscreen\n",
			"--prefs", PrefsFile(null), "--url", "http://localhost/game/index.html?lang=it");
		string[] screens = output.Split("screen: ");
		Assert.Contains("mcPopupOffgame [2 help]", screens[1]);
		Assert.Contains("tfHelp1 \"Muovi il mouse", screens[1]);
		Assert.Contains("tfLabel \"SPAZIO\"", screens[1]);
		Assert.Contains("tfLabel \"Indietro\"", screens[1]);
		// Checks the popup's help frame label, not just the clip's name.
		Assert.DoesNotContain("help]", screens[2]);
		Assert.Contains("btHelp [2 up]", screens[2]);
		Assert.Contains("mcPopupOffgame [2 help]", screens[3]);
	}

	[Fact]
	public void TheSoundButtonTurnsSoundAndMusicOffAndOn()
	{
		// Clicking btSoundOn turns sound off, so its stop line lands before the first dump.
		// Clicking btSoundOff then restarts the music after that dump.
		string output = Play.Run("frames 5\nclick btSoundOn\nscreen\nclick btSoundOff\nscreen\n", "--prefs", PrefsFile(null));
		string[] screens = output.Split("screen: ");
		Assert.EndsWith("[sound] stop interface_music\n", screens[0]);
		Assert.Contains("btSoundOff", screens[1]);
		Assert.DoesNotContain("btSoundOn", screens[1]);
		Assert.Contains("\n[sound] interface_music", screens[1]);
		Assert.Contains("btSoundOn", screens[2]);
		Assert.True(SoundsManager.Instance.SoundsActive && SoundsManager.Instance.MusicActive);
	}

	[Fact]
	public void HighscoresMoreGamesAndTheLogoAskThePage()
	{
		// The highscore call prints no click sound ahead of it. More games and the logo open the
		// same page and differ only in the ping suffix.
		string output = Play.Run("frames 5\nclick btHighscore\nclick btMoreGames\nclick mcNorronor\n", "--prefs", PrefsFile(null));
		Assert.Contains("[page] ShowHighscores(0, \"\")\n[sound] click\n[page] window.open('http://www.gameportal.example','_blank')\n"
			+ Ping + "moregames_button/", output);
		Assert.Contains("[sound] click\n[page] window.open('http://www.gameportal.example','_blank')\n" + Ping + "norronorlogo_button/", output);
	}

	[Fact]
	public void LockedInputChangesNothing()
	{
		string output = Play.Run("frames 5\nscreen\nsend Interface LockInput\nclick btPlaySP\nclick btHighscore\nclick btSoundOn\nclick btHelp\nclick btMoreGames\nwait 1\nscreen\n",
			"--prefs", PrefsFile(null));
		string[] screens = output.Split("screen: ");
		// Only the output after the lock message is checked, so the music started on the start
		// page does not count.
		string after = screens[1].Substring(screens[1].IndexOf("LOCKING INPUT"));
		Assert.DoesNotContain("[sound]", after);
		Assert.DoesNotContain("[page]", after);
		Assert.DoesNotContain("[www]", after);
		Assert.StartsWith("main", screens[2]);
		Assert.DoesNotContain("help]", screens[2]);
		Assert.Contains("btSoundOn", screens[2]);
		Assert.True(SoundsManager.Instance.MusicActive);
	}

	[Fact]
	public void PersistentDataLoadsSavesAdvancesResetsAndKeepsTheBestScore()
	{
		// The log goes to TextWriter.Null and the prefs path is set directly, with no script run.
		Engine.Reset();
		Engine.Log = TextWriter.Null;
		Engine.PrefsFile = PrefsFile("cl=5\nts=900\nbs=1000\n");
		ZG_Interface.PlayerPersistentData data = new ZG_Interface.PlayerPersistentData();
		Assert.Equal(5, data.GetCurrentLevel());
		Assert.Equal(900, data.GetTotalScore());
		// From level 5, the first NextLevel returns false and the second returns true.
		Assert.False(data.NextLevel());
		Assert.True(data.NextLevel());
		data.SetTotalScore(1500);
		data.Save();
		// The saved best score is now 1500 (above 1000). After Reset, a total of 200 is below that
		// best, so bs stays 1500.
		data.Reset();
		data.SetTotalScore(200);
		Assert.Equal(0, data.GetCurrentLevel());
		data.Save();
		Assert.Equal(new[] { "cl=0", "ts=200", "bs=1500" }, File.ReadAllLines(Engine.PrefsFile));
		// Points the shared engine away from this temp file before the next test.
		Engine.PrefsFile = null;
	}

	[Fact]
	public void LanguagesFallBackToEnglishAndEveryKeyOfAStringIsReplaced()
	{
		Engine.Reset();
		// lang is the second query parameter, so it is found past the first one.
		Engine.AbsoluteURL = "http://localhost/game/index.html?x=1&lang=it";
		Localizations strings = Localizations.Instance;
		// Instance is shared across tests, so listeners left by earlier runs are cleared before
		// initialize.
		strings.listeners.Clear();
		strings.initialize();
		Assert.Equal("it", strings.mcLanguage);
		Assert.Equal("it", strings.currentLanguage);
		// An unknown language code or null falls back to English.
		Assert.Equal("en", strings.CheckValidLanguage("jp"));
		Assert.Equal("en", strings.CheckValidLanguage(null));
		strings.changeLanguage("en");
		// Known keys are replaced, while an unknown key such as {nokey} stays as written.
		Assert.Equal("Play / Back: {nokey}", strings.replaceText("{sp_play} / {back}: {nokey}"));
	}
}
