using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Job: the daily retention gifts. The day comes from the game server's time (the profile's timestamp) measured against
/// the midnight that the save records at the first gift; the tests host the server stand-in themselves, so that the
/// account outlives each run. A day passes as the game itself moves that midnight (SaveUtils.AddDaysToDeviceMidnight),
/// backwards between runs, in the save: the server and the device keep the real clock.
/// </summary>
public class RetentionTests
{
	private const string Panel = "UI/MenuPanelDialog/Content/ModulePanel/MP_RetentionModule/";
	private const string OpenGift = "click " + Panel + "MainButton\nframes 60\n";

	[Fact]
	public void TheGiftComesOnDayOneAndDayTwoNotTwiceADayAndAMissedDayBreaksTheStreak()
	{
		PlayerRun.WithServer(delegate
		{
			// A fresh install reaches the map; no gift before level 1 is won.
			PlayerRun fresh = new PlayerRun().Run("frames 600\nscreen\nquit\n");
			Assert.DoesNotContain("MP_RetentionModule", fresh.Screen());
			// Level 1 won: its result in the save, its score on the server (as the game records a win).
			GameServer.Server.Accounts.Values.Single().LevelScores["1"] = 1200;
			fresh.EditSave(delegate { SaveUtils.SaveLevelResults(1001, 1200, 2); });

			// Day one: the gifts explained, the calendar open on today's gift, which opens to its reward.
			PlayerRun day1 = new PlayerRun(fresh.DataFolder).Run("frames 900\nscreen\n"
				+ "click UI/RetentionTutorialDialog/Contents/Close\nframes 30\n" + OpenGift + "screen\nquit\n");
			Assert.Contains("Title \"DAILY GIFTS\"", day1.Screen(0));
			Assert.Contains("RET_TodayRewardModule", day1.Screen(0));
			Assert.Contains("DayText \"DAY 1\"", day1.Screen(0));
			Assert.Contains("Present [present_tiny1]", day1.Screen(0));
			Assert.Contains("Tomorrow \"TOMORROW\"", day1.Screen(0));
			Assert.DoesNotContain("RetentionTutorialDialog", day1.Screen(1));
			Assert.Contains("Icon1 [Booster_Break]", day1.Screen(1));
			Assert.DoesNotContain("MainButton", day1.Screen(1));
			Assert.DoesNotContain("! no active object", day1.Output);
			// The streak counts the days after the first, so day one reads 0 and day two reads 1.
			Assert.Equal(0, day1.SaveField("Retention", "DayStreak").Integer);
			Assert.Equal(1, day1.Held("PowerUpBreak"));
			// The record keys each gift by its day streak: day one's gift sits under "0".
			Assert.Contains("\"0\":{\"Goodies\":[{\"ID\":\"PowerUpBreak\",\"Quantity\":1}]}", Record(day1));

			// The same day again: no second gift.
			PlayerRun again = new PlayerRun(fresh.DataFolder).Run("frames 600\nscreen\nquit\n");
			Assert.DoesNotContain("MP_RetentionModule", again.Screen());
			Assert.Equal(1, again.Held("PowerUpBreak"));

			// A day later: day two, with day one's gift in the calendar's past.
			fresh.EditSave(delegate { SaveUtils.AddDaysToDeviceMidnight(-1); });
			PlayerRun day2 = new PlayerRun(fresh.DataFolder).Run("frames 600\n" + OpenGift + "screen\nquit\n");
			Assert.DoesNotContain("RetentionTutorialDialog", day2.Screen());
			Assert.Contains("RET_OldRewardModule", day2.Screen());
			Assert.Contains("DayText \"DAY 2\"", day2.Screen());
			Assert.Equal(1, day2.SaveField("Retention", "DayStreak").Integer);
			Assert.Equal(2, day2.Held("PowerUpBreak"));
			Assert.Contains("\"1\":{\"Goodies\"", Record(day2));

			// Two days after that: the streak is lost, back to day one.
			fresh.EditSave(delegate { SaveUtils.AddDaysToDeviceMidnight(-2); });
			PlayerRun lost = new PlayerRun(fresh.DataFolder).Run("frames 600\nscreen\nquit\n");
			Assert.Contains("Title \"STREAK LOST\"", lost.Screen());
			Assert.Contains("DayText \"DAY 1\"", lost.Screen());
			Assert.DoesNotContain("RET_OldRewardModule", lost.Screen());
			Assert.Equal(0, lost.SaveField("Retention", "DayStreak").Integer);
			Assert.Equal(3, lost.Held("PowerUpBreak"));
			// The lost streak also drops day two's entry from the record.
			Assert.DoesNotContain("\"1\":", Record(lost));
		});
	}

	/// <summary>The retention record the run left (what RetentionManager gave, by day streak).</summary>
	private static string Record(PlayerRun run)
	{
		// Read from the run's own data folder, so each test sees only the record its runs left.
		return File.ReadAllText(Path.Combine(run.DataFolder, "GameData", "RetentionRecordData.txt"));
	}
}
