using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Job: settings, menus, help, pause and quit, the theme of the next slice, rate the app, notifications.
/// </summary>
public class SettingsTests
{
	private const string OpenSettings = "click UI/MenuPanelDialog/Content/Handle\nframes 60\nclick UI/MenuPanelDialog/OtherTabs/SettingsTab\nframes 60\n";
	private const string Settings = "UI/MenuPanelDialog/Content/ModulePanel/MP_SettingsModule/";
	// The map rests on the marker to play next (on a fresh install, on the chapter's intro marker: the first tap slides
	// it to level 1); a tap on the focused level marker selects it.
	private const string TapTwice = "tap 320 568\nframes 100\ntap 320 568\nframes 100\n";
	private const string Pause = "click UI/GameHUD/TopPanel/Pause\nframes 60\n";

	[Fact]
	public void TheSettingsTurnTheMusicOffForGoodShowHelpTheAccountAndAnotherAvatarAndTheBackKeyAsksBeforeQuitting()
	{
		PlayerRun run = new PlayerRun().Run("frames 600\n" + OpenSettings
			+ "click " + Settings + "Music\nframes 10\nclick " + Settings + "NextPic\nframes 10\nscreen\n"
			+ "click " + Settings + "Help\nframes 60\nscreen\n"
			+ "click UI/InstructionDialog/Scroll/ScrollContent/INST_ContactUs/ContactUs\nclick UI/InstructionDialog/ExitButton\nframes 60\n"
			+ "click " + Settings + "AccountInfo\nframes 60\nscreen\nclick UI/AccountFieldDialog/Content/OK\nframes 60\n"
			// the back key first closes the open panel, then asks whether to quit
			+ "key Escape\nframes 60\nkey Escape\nframes 30\nscreen\nclick UI/GenericChoiceDialog/Panel/Cancel\nframes 30\nscreen\n"
			+ "key Escape\nframes 30\nclick UI/GenericChoiceDialog/Panel/Confirm\nframes 30\nscreen\nquit\n");

		string settings = run.Screen(0);
		Assert.Contains("MusicInactiveImage [Settings_MusicOff]", settings);
		Assert.DoesNotContain("MusicImage [", settings);
		Assert.Contains("SoundsImage [Settings_SoundOn]", settings);
		Assert.Contains("ProfilePicture [Default2_large]", settings);
		Assert.True(run.SaveField("Music", "Enabled").Boolean);	// "Enabled" holds the muted state

		Assert.Contains("Title \"HOW TO PLAY\"", run.Screen(1));
		Assert.Contains("[Application] OpenURL https://support.example/", run.Log);

		string account = run.Screen(2);
		string id = Regex.Match(settings, "ClientID \"CLIENT ID: (\\w+)\"").Groups[1].Value;
		Assert.NotEqual("", id);
		Assert.Contains("AccountField (input \"" + id + "\")", account);

		string asked = run.Screen(3);
		Assert.Contains("TitleText \"Exit Bold Moves?\"", asked);
		Assert.Contains("MapHUD", asked);		// the panel closed
		string declined = run.Screen(4);
		Assert.DoesNotContain("GenericChoiceDialog", declined);
		Assert.Contains("MapHUD", declined);
		// confirmed: the app quits before the last screen
		Assert.Equal(5, Regex.Matches(run.Output, "> screen\n").Count);
		Assert.Contains("[Application] Quit", run.Log);

		PlayerRun second = new PlayerRun(run.DataFolder).Run("frames 600\n" + OpenSettings + "screen\nquit\n");
		Assert.Contains("MusicInactiveImage [Settings_MusicOff]", second.Screen());
		Assert.Contains("ProfilePicture [Default2_large]", second.Screen());
	}

	[Fact]
	public void InALevelPauseResumesARestartGivesItsLifeBackAQuitTakesOneAndTheBackgroundedAppSchedulesItsReturn()
	{
		PlayerRun run = new PlayerRun().Run("frames 600\n" + TapTwice + "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\n"
			+ "click Tutorials/UICanvas/TutorialSkipDialog/Content/Skip\nframes 30\n"
			+ Pause + "screen\nclick UI/PauseDialog/Content/Resume\nframes 60\nscreen\n"
			+ Pause + "click UI/PauseDialog/Content/Replay\nframes 60\nscreen\nclick UI/QuitConfirmDialog/Content/Continue\nframes 60\nscreen\n"
			+ Pause + "click UI/PauseDialog/Content/Quit\nframes 60\nscreen\nclick UI/QuitConfirmDialog/Content/Quit\nframes 300\nscreen\n"
			+ "pause\nframes 10\nresume\nframes 30\nquit\n");

		Assert.Contains("PauseDialog", run.Screen(0));
		Assert.DoesNotContain("GameHUD", run.Screen(0));
		Assert.DoesNotContain("PauseDialog", run.Screen(1));
		Assert.Contains("GameHUD", run.Screen(1));
		Assert.Contains("DestinationText \"RESTART\"", run.Screen(2));
		Assert.DoesNotContain("QuitConfirmDialog", run.Screen(3));
		Assert.Contains("GameHUD", run.Screen(3));
		Assert.Contains("DestinationText \"QUIT\"", run.Screen(4));
		// back on the map with one life less: the restart's life came back
		Assert.Contains("MapHUD", run.Screen(5));
		Assert.Contains("LivesCount \"4\"", run.Screen(5));

		// In the background: the lives are full again in half an hour (less the run's own seconds), and nine come-back
		// notices a day apart; back in the foreground all are cancelled.
		string log = run.Log.Substring(run.Log.IndexOf("[LocalNotification]", StringComparison.Ordinal));
		System.Text.RegularExpressions.Match full = Regex.Match(log, @"\[LocalNotification\] scheduled 1 in (\d+) s: BoldMoves: (Your lives are full|All your lives are back)");
		Assert.True(full.Success, log);
		Assert.InRange(int.Parse(full.Groups[1].Value), 25 * 60, 30 * 60);
		for (int id = 8; id <= 16; id++)
		{
			System.Text.RegularExpressions.Match comeBack = Regex.Match(log, @"\[LocalNotification\] scheduled " + id + @" in (\d+) s: BoldMoves: ");
			Assert.True(comeBack.Success, log);
			Assert.InRange(int.Parse(comeBack.Groups[1].Value), (id - 7) * 86400 - 600, (id - 7) * 86400);
			Assert.True(log.IndexOf("[LocalNotification] cancelled " + id + "\n", StringComparison.Ordinal) > comeBack.Index, log);
		}
		Assert.True(log.IndexOf("[LocalNotification] cancelled 1\n", StringComparison.Ordinal) > full.Index, log);
	}

	/// <summary>An hour of infinite lives (the debug menu's Infinite Lives), the app backgrounded: the warning of the last half hour, due in half an hour.</summary>
	[Fact]
	public void InTheBackgroundAnHourOfInfiniteLivesWarnsOfItsLastHalfHour()
	{
		PlayerRun run = new PlayerRun().Run("frames 600\nfingers 5 100 600\nframes 30\nclick DebugMainMenu/MainPanel/Buttons/Slot5\nframes 30\npause\nframes 10\nquit\n");
		System.Text.RegularExpressions.Match warning = Regex.Match(run.Log, @"\[LocalNotification\] scheduled (\d+) in (\d+) s: BoldMoves: Only (\d+) minutes of infinite lives left!");
		Assert.True(warning.Success, run.Log);
		Assert.Equal(((int)NotificationType.InfLives30Min).ToString(), warning.Groups[1].Value);
		Assert.Equal("30", warning.Groups[3].Value);
		Assert.InRange(int.Parse(warning.Groups[2].Value), 25 * 60, 30 * 60);
	}

	[Fact]
	public void ASaveWithTwoLevelsWonPicksTheNextThemeAndAsksForARatingOnceAndRemembersTheAnswer()
	{
		PlayerRun.WithServer(delegate
		{
			PlayerRun run = new PlayerRun().Run("frames 300\nquit\n");

			// Level 1 won: the next level is the second; no condition is met without three stars earned in this session.
			Won(run, 1, 1001);
			// (The day's first start with a level won opens the day's gift in the menu panel: taken, the panel closed.)
			run = new PlayerRun(run.DataFolder).Run("frames 900\nclick UI/RetentionTutorialDialog/Contents/Close\nframes 30\n"
				+ "click UI/MenuPanelDialog/Content/ModulePanel/MP_RetentionModule/MainButton\nframes 60\n"
				+ "click UI/MenuPanelDialog/Content/Handle\nframes 60\n" + TapTwice + "screen\nquit\n");
			Assert.Contains("Title \"LEVEL 2\"", run.Screen());
			Assert.DoesNotContain("RateAppDialog", run.Screen());

			// Level 2 won too: the first slice completes and the player picks the next one's theme; then the third
			// level is more than two levels past the last prompt (none), so it asks for a rating, once.
			Won(run, 2, 1002);
			run = new PlayerRun(run.DataFolder).Run("frames 600\n" + TapTwice + "frames 300\nscreen\n"
				+ "click UI/ThemeSelectionDialog/Content/Container3/ThemeSelectModule/Rect/Envelope\nframes 400\n"
				+ TapTwice + "screen\nclick UI/RateAppDialog/Contents/Rate\nframes 100\nscreen\n"
				+ "click UI/PreGameDialog/Close\nframes 100\ntap 320 568\nframes 100\nscreen\nquit\n");
			Assert.Contains("Title \"CHOOSE YOUR NEXT FOCUS\"", run.Screen(0));
			Assert.Contains("Title \"GROWTH\"", run.Screen(0));
			Assert.Equal((int)LifeFocusType.Nature, run.SaveField("Slice_00_1", "Theme").Integer);
			Assert.Equal((int)LifeFocusType.Nature, GameServer.Server.Accounts.Values.Single().Packs["0:1"]);

			Assert.Contains("RateAppDialog", run.Screen(1));
			Assert.DoesNotContain("PreGameDialog", run.Screen(1));
			Assert.Contains("[Application] OpenURL https://play.example/store/apps/details?id=red.slc.matcho", run.Log);
			Assert.Contains("Title \"LEVEL 3\"", run.Screen(2));
			Assert.DoesNotContain("RateAppDialog", run.Screen(2));
			Assert.Contains("Title \"LEVEL 3\"", run.Screen(3));
			Assert.DoesNotContain("RateAppDialog", run.Screen(3));
			Assert.Equal(3, run.SaveField("RateApp", "LastLevelRated").Integer);
			// the rating is remembered for this version (the static save), so no condition asks again
			SaveLoadManager.SaveLoadRecord stats = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("SaveLoadStats", false);
			Assert.True(stats.GetSaveLoadField("RatedBefore", false).Boolean);
			Assert.Equal(1001, stats.GetSaveLoadField("LastVersionRated", false).Integer);
		});
	}

	/// <summary>The level (its number and id) won with three stars, in the run's save and on the server, as a win leaves
	/// them.</summary>
	private static void Won(PlayerRun run, int number, long id)
	{
		run.EditSave(delegate { SaveUtils.SaveLevelResults(id, 1000, 3); });
		GameServer.Server.Accounts.Values.Single().LevelScores[number.ToString()] = 1000;
	}
}
