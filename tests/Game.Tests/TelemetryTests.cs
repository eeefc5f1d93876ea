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
	// Level 1 (1001) from a fresh install: its tutorial move, then moves that collect the quote's letters and win it.
	private const string WinLevel1 = "frames 600\ntap 546 596\nframes 60\nclick UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\n"
		+ "swipe 254 352 320 352\nframes 300\nclick Tutorials/UICanvas/TutorialSkipDialog/Content/Skip\nframes 100\n"
		+ "swipe 386 551 453 551\nframes 150\nswipe 386 418 386 485\nframes 150\nswipe 187 220 187 286\nframes 150\n"
		+ "swipe 121 418 121 485\nframes 150\nswipe 187 418 187 485\nframes 150\nswipe 187 418 254 418\nframes 150\n"
		+ "swipe 121 352 187 352\nframes 150\nswipe 187 551 187 617\nframes 150\nswipe 187 551 254 551\nframes 150\n"
		+ "swipe 187 485 254 485\nframes 150\nswipe 187 617 254 617\nframes 150\nswipe 187 617 254 617\nframes 150\n"
		+ "swipe 386 551 453 551\nframes 150\nswipe 254 418 320 418\nframes 150\nscreen\n";

	// The next level (1002): one match, then quit it from the pause dialog, which fails it.
	private const string FailLevel2 = "click UI/LevelCompleteDialog/Content/ButtonsContainer/Next\nframes 400\n"
		+ "click UI/RateAppDialog/Contents/AskLater\nframes 60\ntap 320 568\nframes 100\n"
		+ "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\nswipe 254 617 320 617\nframes 150\n"
		+ "click UI/GameInfoHUD/TopPanel/Exit\nframes 30\nclick UI/PauseDialog/Content/Quit\nframes 30\n"
		+ "click UI/QuitConfirmDialog/Content/Quit\nframes 300\nscreen\n";

	[Fact]
	public void AWonAndAFailedLevelReachGameAnalyticsAndFacebookWithTheLevelsIdAndScore()
	{
		PlayerRun run = new PlayerRun().Run(WinLevel1 + FailLevel2 + "pause\nresume\nframes 10\nquit\n");
		Assert.Contains("Level \"LEVEL 1\"", run.Screen(0));
		Assert.Contains("Score \"5,590\"", run.Screen(0));
		Assert.Contains("LivesCount \"4\"", run.Screen(1));

		string[] ga = Lines(run, "[GameAnalytics] ");
		string[] fb = Lines(run, "[Facebook] app event ");

		// The game begins: the app's activation (at start, and again when it comes back from the background); the
		// first start also reports its launch date and the build.
		Assert.True(fb.Count(e => e == "fb_mobile_activate_app {}") >= 2);
		Assert.Equal("fb_mobile_activate_app {}", fb.Last());
		Assert.Contains(fb, e => e.StartsWith("first_launch {first_launch_date="));
		Assert.Contains("dev_build_event {dev_build=True}", fb);

		// The won level: its moves and matches, tallied; its progression with the stars and moves left; its time and
		// score by id; Facebook's win event; the first-time funnel's level start and completion. Each once: a session's
		// events are cleared once sent.
		Assert.Single(ga, "design Move:BoardSettled:Valid:Normal 13");
		Assert.Contains("design Match:PlayerMade:3Tiles:MissedReward 10", ga);
		Assert.Single(ga, e => e.StartsWith("progression Complete:"));
		Assert.Contains("progression Complete:First Steps:NoPowerups:3 7", ga);
		Assert.Contains(ga, e => e.StartsWith("design LevelTime:Won:1001 "));
		Assert.Contains("design TilesCleared(StarDustCount):Won:1001 5590", ga);
		string win = Assert.Single(fb, e => e.StartsWith("level_win_event "));
		Assert.Contains("level_id=1001, score=5590, star_count=3, moves_left=7", win);
		Assert.Single(fb, "first_use_funnel {event=Level0001_begin}");
		Assert.Contains("first_use_funnel {event=Level0001_complete}", fb);

		// The failed level: one move, then quit with 11 letters left to collect.
		Assert.Single(ga, "design Move:BoardSettled:Valid:Normal 1");
		Assert.Single(ga, e => e.StartsWith("progression Fail:"));
		Assert.Contains("progression Fail:Boosters:QuitEarly:NoPowerups 11", ga);
		Assert.Contains("design TilesCleared(StarDustCount):Lost:1002 30", ga);
		string fail = Assert.Single(fb, e => e.StartsWith("level_fail_event "));
		Assert.Contains("level_id=1002, fail_type=QuitEarly, letters_remaining=11, score=30", fail);
		Assert.Contains("first_use_funnel {event=Level0002_begin}", fb);
		Assert.True(Array.IndexOf(ga, "progression Complete:First Steps:NoPowerups:3 7") < Array.IndexOf(ga, "progression Fail:Boosters:QuitEarly:NoPowerups 11"));
	}

	/// <summary>What a stand-in logged, in order, without its prefix.</summary>
	private static string[] Lines(PlayerRun run, string prefix)
	{
		return run.Log.Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length).TrimEnd('\r')).ToArray();
	}
}
