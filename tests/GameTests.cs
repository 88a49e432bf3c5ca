/*
 * Checks the game end to end through the host's text commands, seeding PlayerPrefs.txt for each
 * run and collecting everything the game prints. Shows splits that output into the block printed
 * by each show command, so assertions read the active objects, their texts and the saved prefs at
 * that point. Count tallies log lines such as ad events. Waits rely on the host's fixed 0.02
 * seconds a frame, and WWW_ROOT steers the promo download.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Each test starts the built game as its own process in a fresh folder (the scripts keep static state
// and saved prefs), types commands and reads what it prints.
public class GameTests
{
	/// <summary>
	/// A horizontal stroke at y 600, well below the no-draw strip that starts at y 1160, used as
	/// the first stroke of a level.
	/// </summary>
	const string Stroke = "draw 100,600 300,600";

	static string Play(string prefs, params string[] commands) => Play(prefs, false, commands);

	static string Play(string prefs, bool promo, params string[] commands)
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		// Prefs are passed as space-separated key=value pairs and written one a line. An empty
		// string leaves an empty file, which reads as no prefs.
		File.WriteAllText(Path.Combine(folder, "PlayerPrefs.txt"), prefs.Replace(' ', '\n'));
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Game.dll"))
		{
			WorkingDirectory = folder,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
		};
		// The promo list comes from the promo server's replacement, or from an empty folder, where the download fails.
		start.Environment["WWW_ROOT"] = "file://" + (promo ? Path.Combine(AppContext.BaseDirectory, "promo") : folder);
		using Process game = Process.Start(start);
		// Input is closed after the last command, so the game's read loop ends there unless a
		// script quits first.
		game.StandardInput.Write(string.Join("\n", commands) + "\n");
		game.StandardInput.Close();
		string output = game.StandardOutput.ReadToEnd();
		game.WaitForExit();
		return output;
	}

	// The lines of each `show`, from its "scene" line to its "prefs" line.
	static string[][] Shows(string output) => Regex.Matches(output, @"^scene \d+$[\s\S]*?^prefs.*$", RegexOptions.Multiline).Select(m => m.Value.Split('\n')).ToArray();

	/// <summary>
	/// Splitting gives one more piece than there are matches: "a-b-c".Split("-") has 3 pieces, so
	/// the count is 2.
	/// </summary>
	static int Count(string text, string part) => text.Split(part).Length - 1;

	[Fact]
	public void MenuPreloadsAnInterstitialPlaysAndStartsANewGame()
	{
		string output = Play("music=1 LevelNo=5 NoOfLevelsUnlocked1=5", "click UiFun Play", "show", "click MissionManagement Home", "click UiFun New", "show");
		string[][] shows = Shows(output);
		Assert.StartsWith("AdMob: interstitial loaded", output);
		Assert.Equal("scene 1", shows[0][0]);
		Assert.Contains("LevelText text=\"Level 5\"", shows[0]);
		// The second block ends in a bare "prefs", so New left nothing saved while starting level
		// 1.
		Assert.Equal(new[] { "scene 1", "prefs" }, new[] { shows[1][0], shows[1][^1] });
		Assert.Contains("LevelText text=\"Level 1\"", shows[1]);
	}

	[Fact]
	public void LevelSelectionShowsTheChapterSoundAndUnlockedLevels()
	{
		string output = Play("music=1 NoOfLevelsUnlocked1=3", "show");
		string[] show = Shows(output)[0];
		Assert.Contains("Level13 interactable=False", show);
		Assert.DoesNotContain(show, line => line.StartsWith("Level14"));
		Assert.Contains("Level3 interactable=True", show);
		Assert.Contains("Level4 interactable=False", show);
		Assert.DoesNotContain("Lock3", show);
		Assert.Contains("Lock4", show);
		Assert.Contains("SoundOff", show);
		Assert.DoesNotContain("SoundOn", show);
		Assert.Contains("Unity Ads initialised", output);
	}

	[Fact]
	public void StartLevelIgnoresLockedLevelsAndShowsInterstitialsOnEvenOnes()
	{
		string output = Play("NoOfLevelsUnlocked1=3", "click LevelSelection StartLevel 4", "show", "click LevelSelection StartLevel 3", "show",
			"click MissionManagement Home", "click LevelSelection StartLevel 2", "show");
		string[][] shows = Shows(output);
		// Level 4 is past the 3 unlocked levels, so the click stays in scene 0 and prefs are
		// unchanged.
		Assert.Equal(new[] { "scene 0", "prefs NoOfLevelsUnlocked1=3" }, new[] { shows[0][0], shows[0][^1] });
		Assert.Equal("scene 1", shows[1][0]);
		Assert.Contains("LevelText text=\"Level 3\"", shows[1]);
		Assert.Contains("LevelText text=\"Level 2\"", shows[2]);
		// Cutting at Level 3's text shows that no ad came through the start of level 3, including
		// the refused level 4. Exactly one ad came afterwards, during Home and level 2.
		string[] parts = output.Split("LevelText text=\"Level 3\"");
		Assert.Equal(0, Count(parts[0], "interstitial shown"));
		Assert.Equal(1, Count(parts[1], "interstitial shown"));
	}

	[Theory]
	[InlineData(2, 3, 5)]
	[InlineData(4, 1, 7)]
	public void ChaptersMapTheirLevelsToScenes(int chapter, int level, int scene)
	{
		string output = Play($"ChapterNo={chapter} NoOfLevelsUnlocked{chapter}=5", "show", $"click LevelSelection StartLevel {level}", "show");
		string[][] shows = Shows(output);
		Assert.Contains("Level5 interactable=True", shows[0]);
		Assert.DoesNotContain(shows[0], line => line.StartsWith("Level6"));
		Assert.Equal("scene " + scene, shows[1][0]);
		Assert.Contains($"LevelText text=\"Level {level}\"", shows[1]);
		Assert.Contains("AdMob: interstitial shown", output);
	}

	[Fact]
	public void AudioToggleMutesAndUnmutes()
	{
		string[][] shows = Shows(Play("", "click LevelSelection AudioToggle", "show", "click LevelSelection AudioToggle", "show"));
		Assert.Contains("SoundOff", shows[0]);
		Assert.DoesNotContain("SoundOn", shows[0]);
		Assert.Equal("prefs music=1", shows[0][^1]);
		Assert.Contains("SoundOn", shows[1]);
		Assert.DoesNotContain("SoundOff", shows[1]);
		Assert.Equal("prefs music=0", shows[1][^1]);
	}

	[Fact]
	public void MenuButtonsNavigateRateAndQuit()
	{
		// QuitGame stops the read loop, so the last show never runs and only the first two blocks
		// print.
		string output = Play("", "click LevelSelection Back", "show", "click MissionManagement Home", "click LevelSelection GamePlay", "show",
			"click MissionManagement Home", "click LevelSelection Rateus https://rate.example", "click LevelSelection QuitGame", "show");
		string[][] shows = Shows(output);
		Assert.Equal(2, shows.Length);
		Assert.All(shows, show => Assert.Equal("scene 1", show[0]));
		Assert.Contains("OpenURL: https://rate.example", output);
		Assert.Contains("AdMob: interstitial shown", output.Split("Application.Quit")[1]);
	}

	[Fact]
	public void LevelShowsItsMissionAndItsCubesAfterTheFirstStroke()
	{
		string[][] shows = Shows(Play("LevelNo=4", "click UiFun Play", "show", Stroke, "show"));
		Assert.Contains("LevelText text=\"Level 4\"", shows[0]);
		Assert.Contains("Mission4", shows[0]);
		Assert.DoesNotContain("Mission1", shows[0]);
		Assert.DoesNotContain(shows[0], line => line.StartsWith("Cubes4"));
		Assert.Contains("Cubes4 gravity=1", shows[1]);
	}

	[Fact]
	public void DrawingMakesALineWithACollider()
	{
		string[][] shows = Shows(Play("", "click UiFun Play", "show", "draw 100,600 200,600 200,600 300,600", "show"));
		Assert.Contains("Tutorial1", shows[0]);
		Assert.DoesNotContain("Tutorial1", shows[1]);
		Assert.DoesNotContain("Pencil", shows[1]);
		// The repeated point is dropped; the outline runs along the 3 points and back.
		Assert.Contains("New Game Object points=3 collider=5 gravity=1", shows[1]);
	}

	[Fact]
	public void PointsPastAnEarlierLineAreDropped()
	{
		// The first stroke is a vertical line at x 360. The second stroke crosses it between x 300
		// and 400, so its points from 400 on are dropped and both lines have 2 points and a
		// 3-point outline.
		string[] show = Shows(Play("", "click UiFun Play", "draw 360,400 360,800", "draw 200,600 300,600 400,600 500,600", "show"))[0];
		Assert.Equal(2, show.Count(line => line == "New Game Object points=2 collider=3 gravity=1"));
	}

	[Fact]
	public void NoStrokeStartsOverTheNoDrawZone()
	{
		// y 1200 lies inside the no-draw strip from 1160 to 1280, so the first tap leaves no line
		// and the tutorial stays. The tap at y 600 makes a one-point line.
		string[][] shows = Shows(Play("", "click UiFun Play", "draw 360,1200", "show", "draw 360,600", "show"));
		Assert.DoesNotContain(shows[0], line => line.Contains("points="));
		Assert.Contains("Tutorial1", shows[0]);
		Assert.Contains("New Game Object points=1 collider=1 gravity=1", shows[1]);
	}

	[Fact]
	public void CountdownShowsItsLastDigitsAndEndsTheLevel()
	{
		// 6.5 s after the stroke there is no timer, at 7.5 s it reads 3, and by 10.5 s it reads 0
		// with the game-over panel.
		string[][] shows = Shows(Play("", "click UiFun Play", Stroke, "wait 6.5", "show", "wait 1", "show", "wait 3", "show"));
		Assert.DoesNotContain("Timer", shows[0]);
		Assert.Contains("Timer", shows[1]);
		Assert.Contains("TimeText text=\"3\"", shows[1]);
		Assert.Contains("TimeText text=\"0\"", shows[2]);
		Assert.Contains("GameOverPanel", shows[2]);
	}

	[Fact]
	public void FillingTheGlassCompletesTheLevel()
	{
		// 31 cubes complete the level: the Happy sprite, the saved LevelNo 2 and the unlock come
		// at once, and the complete panel only after 1.6 s more.
		string output = Play("", "click UiFun Play", Stroke, "show", "cubes 31", "show", "wait 1.6", "show");
		string[][] shows = Shows(output);
		Assert.Contains("Glass gravity=1", shows[0]);
		Assert.Contains("Emoji sprite=Wonder", shows[0]);
		Assert.Contains("Emoji sprite=Happy", shows[1]);
		Assert.DoesNotContain(shows[1], line => line.StartsWith("LevelText"));
		Assert.DoesNotContain("LevelCompletePanel", shows[1]);
		Assert.Equal("prefs LevelNo=2 NoOfLevelsUnlocked1=2", shows[1][^1]);
		Assert.Contains("LevelCompletePanel", shows[2]);
		Assert.Matches("interstitial shown|video ad shown", output);
	}

	[Fact]
	public void OnlyMoreThanCubesToFillInsideCompletes()
	{
		// 30 cubes inside do not complete the level, and one out plus one in keeps the count at
		// 30. The next cube makes 31 and completes it, so the glass needs more than 30.
		string[][] shows = Shows(Play("", "click UiFun Play", Stroke, "cubes 30", "show", "cubes -1", "cubes 1", "show", "cubes 1", "show"));
		Assert.Contains("Emoji sprite=Wonder", shows[0]);
		Assert.Contains("Emoji sprite=Wonder", shows[1]);
		Assert.Contains("Emoji sprite=Happy", shows[2]);
		Assert.Equal("prefs LevelNo=2 NoOfLevelsUnlocked1=2", shows[2][^1]);
	}

	[Fact]
	public void CompletionUnlocksOnlyAfterTheHighestLevelAndNotAtTheLast()
	{
		string replay = Play("LevelNo=2 NoOfLevelsUnlocked1=5", "click UiFun Play", Stroke, "cubes 31", "show");
		Assert.Equal("prefs LevelNo=3 NoOfLevelsUnlocked1=5", Shows(replay)[0][^1]);
		// At level 26, completion neither advances LevelNo nor unlocks anything, and no complete
		// panel shows even after 2 s.
		string last = Play("LevelNo=26 NoOfLevelsUnlocked1=26", "click UiFun Play", Stroke, "cubes 31", "wait 2", "show");
		string[] show = Shows(last)[0];
		Assert.Contains("Emoji sprite=Happy", show);
		Assert.DoesNotContain("LevelCompletePanel", show);
		Assert.Equal("prefs LevelNo=26 NoOfLevelsUnlocked1=26", show[^1]);
	}

	[Fact]
	public void GameOverShowsItsPanelOnceWithOneInterstitial()
	{
		// The countdown has ended by 10.5 s, so the 31 cubes added after game over bring no
		// complete panel and save nothing.
		string output = Play("", "click UiFun Play", Stroke, "wait 10.5", "show", "wait 1", "cubes 31", "wait 2", "show");
		string[][] shows = Shows(output);
		Assert.Contains("GameOverPanel", shows[0]);
		Assert.DoesNotMatch("interstitial shown|video ad shown", output.Split("GameOverPanel")[0]);
		Assert.Equal(1, Count(output, "interstitial shown") + Count(output, "video ad shown"));
		Assert.DoesNotContain("LevelCompletePanel", shows[1]);
		Assert.Equal("prefs", shows[1][^1]);
	}

	[Fact]
	public void LevelButtonsRestartGoNextRetryAndGoHome()
	{
		string[][] shows = Shows(Play("", "click UiFun Play", "click MissionManagement Restart", "show", Stroke, "cubes 31", "wait 2",
			"click MissionManagement Next", "show", "click MissionManagement Retry", "show", "click MissionManagement Home", "show"));
		Assert.Equal("scene 1", shows[0][0]);
		Assert.Contains("LevelText text=\"Level 1\"", shows[0]);
		Assert.Contains("LevelText text=\"Level 2\"", shows[1]);
		Assert.Contains("Mission2", shows[1]);
		Assert.Contains("LevelText text=\"Level 1\"", shows[2]);
		Assert.Equal("scene 0", shows[3][0]);
	}

	[Fact]
	public void RestartAfterACompletedLevelReplaysIt()
	{
		string[] show = Shows(Play("", "click UiFun Play", Stroke, "cubes 31", "wait 2", "click MissionManagement Restart", "show"))[0];
		Assert.Contains("LevelText text=\"Level 1\"", show);
		// Restart puts LevelNo back to 1 but keeps level 2 unlocked.
		Assert.Equal("prefs LevelNo=1 NoOfLevelsUnlocked1=2", show[^1]);
	}

	[Fact]
	public void PromoShowsAnEntryOpensItsLinkHidesAndShowsAgain()
	{
		// With the bundled promo folder, a promo image is drawn within 0.1 s. The tap at 360,640
		// opens its store link, Escape hides the image and Space draws one again.
		string output = Play("", true, "wait 0.1", "show", "draw 360,640", "key Escape", "wait 0.1", "show", "key Space", "show");
		string[][] shows = Shows(output);
		// The drawn texture is named by its URL, and the game's name taken from it must reappear
		// in the opened store link.
		string game = Regex.Match(string.Join("\n", shows[0]), @"^drawn https://promo\.example/(game\d)\.png$", RegexOptions.Multiline).Groups[1].Value;
		Assert.NotEmpty(game);
		Assert.Contains("OpenURL: https://store.example/" + game, output);
		Assert.DoesNotContain(shows[1], line => line.StartsWith("drawn"));
		Assert.Contains(shows[2], line => line.StartsWith("drawn https://promo.example/game"));
		Assert.Equal(2, Count(output, "add loaded"));
	}

	[Fact]
	public void PromoDownloadFailureLogsAndShowsNothing()
	{
		// Without promo, the download points at the empty test folder and fails, so an ERROR line
		// is logged and nothing is drawn.
		string output = Play("", "wait 0.1", "show");
		Assert.Contains("ERROR: ", output);
		Assert.DoesNotContain(Shows(output)[0], line => line.StartsWith("drawn"));
	}

	[Fact]
	public void OneAdListenerLogsEachAdEventOnce()
	{
		string output = Play("NoOfLevelsUnlocked1=2", "click LevelSelection StartLevel 2", "click MissionManagement Home", "click LevelSelection StartLevel 2", "show");
		Assert.Single(Shows(output)[0], line => line == "Promo");
		// Each ad event is logged once per firing: two shown interstitials give two present lines
		// and two dismiss lines.
		Assert.Equal(4, Count(output, "OnReceiveAdInterstitial() Fired."));
		Assert.Equal(2, Count(output, "OnPresentScreenInterstitial() Fired."));
		Assert.Equal(2, Count(output, "OnDismissScreenInterstitial() Fired."));
	}
}
