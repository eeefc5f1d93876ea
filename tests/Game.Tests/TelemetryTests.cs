using System;
using System.Linq;
using Xunit;

/// <summary>
/// Job: telemetry and analytics. TelemetryManager queues the game's events during a level session and its handles send
/// them to GameAnalytics and Facebook app events when the session starts and ends. The stand-ins keep what they were
/// sent and log it ("[GameAnalytics] ...", "[Facebook] app event ..."), which is what these tests read.
/// </summary>
public class TelemetryTests
{
	// Level 1 (1001) from a fresh install: its tutorial move, then the quote "Love^is kind." solved letter by letter.
	private const string WinLevel1 = "frames 600\ntap 546 596\nframes 60\nclick UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\n"
		+ "swipe 254 352 320 352\nframes 300\nclick Tutorials/UICanvas/TutorialSkipDialog/Content/Skip\nframes 100\n"
		+ "tap 320 755\nframes 100\n" + Picks + "frames 1500\nscreen\n";

	private const string Picks = "click UI/SolveHUD/Content/LettersParent/LetterLButtonModule\nframes 60\n"
		+ "click UI/SolveHUD/Content/LettersParent/LetterOButtonModule\nframes 60\nclick UI/SolveHUD/Content/LettersParent/LetterVButtonModule\nframes 60\n"
		+ "click UI/SolveHUD/Content/LettersParent/LetterEButtonModule\nframes 60\nclick UI/SolveHUD/Content/LettersParent/LetterSButtonModule\nframes 60\n"
		+ "click UI/SolveHUD/Content/LettersParent/LetterKButtonModule\nframes 60\nclick UI/SolveHUD/Content/LettersParent/LetterNButtonModule\nframes 60\n";

	// The next level (1002): quit it from the pause dialog, which fails it.
	private const string FailLevel2 = "click UI/LevelCompleteDialog/Content/ButtonsContainer/Next\nframes 400\n"
		+ "click UI/RateAppDialog/Contents/AskLater\nframes 60\ntap 320 568\nframes 100\n"
		+ "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\n"
		+ "click UI/GameInfoHUD/TopPanel/Exit\nframes 30\nclick UI/PauseDialog/Content/Quit\nframes 30\n"
		+ "click UI/QuitConfirmDialog/Content/Quit\nframes 300\nscreen\n";

	[Fact]
	public void AWonAndAFailedLevelReachGameAnalyticsAndFacebookWithTheLevelsIdAndScore()
	{
		// The closing pause and resume add one more app activation from the background.
		PlayerRun run = new PlayerRun().Run(WinLevel1 + FailLevel2 + "pause\nresume\nframes 10\nquit\n");
		Assert.Contains("Level \"LEVEL 1\"", run.Screen(0));
		// Thousands separators are stripped so the score can match the events: "1,200" becomes
		// "1200".
		string score = System.Text.RegularExpressions.Regex.Match(run.Screen(0), "Score \"([0-9,]+)\"").Groups[1].Value.Replace(",", "");
		Assert.NotEqual("", score);
		// Quitting level 2 cost one life.
		Assert.Contains("LivesCount \"4\"", run.Screen(1));

		string[] ga = Lines(run, "[GameAnalytics] ");
		string[] fb = Lines(run, "[Facebook] app event ");

		// The game begins: the app's activation (at start, and again when it comes back from the background); the
		// first start also reports its launch date and the build.
		Assert.True(fb.Count(e => e == "fb_mobile_activate_app {}") >= 2);
		Assert.Equal("fb_mobile_activate_app {}", fb.Last());
		Assert.Contains(fb, e => e.StartsWith("first_launch {first_launch_date="));
		Assert.Contains("dev_build_event {dev_build=True}", fb);

		// The won level: its one move (the tutorial swap) and its match, tallied; its progression; its time and score
		// by id; Facebook's win event; the first-time funnel's level start and completion. Each once: a session's
		// events are cleared once sent.
		Assert.Single(ga, "design Move:BoardSettled:Valid:Normal 1");
		Assert.Contains(ga, e => e.StartsWith("design Match:PlayerMade:3Tiles:"));
		Assert.Single(ga, e => e.StartsWith("progression Complete:"));
		Assert.Contains(ga, e => e.StartsWith("progression Complete:First Steps:NoPowerups:"));
		Assert.Contains(ga, e => e.StartsWith("design LevelTime:Won:1001 "));
		Assert.Contains("design TilesCleared(StarDustCount):Won:1001 " + score, ga);
		string win = Assert.Single(fb, e => e.StartsWith("level_win_event "));
		Assert.Contains("level_id=1001, score=" + score + ", star_count=", win);
		Assert.Single(fb, "first_use_funnel {event=Level0001_begin}");
		Assert.Contains("first_use_funnel {event=Level0001_complete}", fb);

		// The failed level: quit early.
		Assert.Single(ga, e => e.StartsWith("progression Fail:"));
		Assert.Contains(ga, e => e.StartsWith("progression Fail:Boosters:QuitEarly:NoPowerups "));
		Assert.Contains(ga, e => e.StartsWith("design TilesCleared(StarDustCount):Lost:1002 "));
		string fail = Assert.Single(fb, e => e.StartsWith("level_fail_event "));
		Assert.Contains("level_id=1002, fail_type=QuitEarly", fail);
		Assert.Contains("first_use_funnel {event=Level0002_begin}", fb);
		// The level win must be reported before the level fail.
		Assert.True(Array.FindIndex(ga, e => e.StartsWith("progression Complete:")) < Array.FindIndex(ga, e => e.StartsWith("progression Fail:")));
	}

	[Fact]
	public void EventsOfARunWithoutNetworkWaitInTheTelemetryFolderAndGoAtTheNextRun()
	{
		PlayerRun offline = new PlayerRun().Run(WinLevel1 + "click UI/LevelCompleteDialog/Content/ButtonsContainer/Map\nframes 400\nquit\n", offline: true);
		string score = System.Text.RegularExpressions.Regex.Match(offline.Screen(0), "Score \"([0-9,]+)\"").Groups[1].Value.Replace(",", "");
		Assert.NotEqual("", score);
		// No analytics line at all is logged while offline.
		Assert.Empty(Lines(offline, "[GameAnalytics] "));
		Assert.DoesNotContain(Lines(offline, "[Facebook] app event "), e => e.StartsWith("level_win_event "));
		string queue = System.IO.Path.Combine(offline.DataFolder, "Telemetry", "Events.bin");
		Assert.True(System.IO.File.Exists(queue));

		// The next run, with the network: the queue goes when the next level starts.
		PlayerRun next = new PlayerRun(offline.DataFolder).Run("frames 600\ntap 320 568\nframes 100\n"
			+ "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\nscreen\nquit\n");
		Assert.Contains("MovesRemaining", next.Screen());
		string[] ga = Lines(next, "[GameAnalytics] ");
		Assert.Contains("design Move:BoardSettled:Valid:Normal 1", ga);
		Assert.Contains(ga, e => e.StartsWith("progression Complete:First Steps:NoPowerups:"));
		Assert.Contains("design TilesCleared(StarDustCount):Won:1001 " + score, ga);
		Assert.Contains(Lines(next, "[Facebook] app event "), e => e.StartsWith("level_win_event ") && e.Contains("level_id=1001, score=" + score + ","));
		// Once its events are sent, the queue file is removed.
		Assert.False(System.IO.File.Exists(queue));
	}

	/// <summary>What a stand-in logged, in order, without its prefix.</summary>
	private static string[] Lines(PlayerRun run, string prefix)
	{
		// TrimEnd('\r') lets lines from a log with CRLF endings still match exactly.
		return run.Log.Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length).TrimEnd('\r')).ToArray();
	}
}
