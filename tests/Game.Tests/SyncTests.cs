using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

/// <summary>
/// Job: the player's account and cloud sync with the game server, and the save. Each start logs in (a fresh install
/// registers a device account, whose id stays in GameSave/DeviceIDs.txt; later starts log in with it and get the
/// profile, whose level scores are merged with the save); a won level is PUT; a result that could not be sent waits in
/// GameSave/DirtyFile.json. The tests host the server stand-in themselves, so that the account outlives each run.
/// </summary>
public class SyncTests
{
	// From the map: level 1's pre-game dialog (the map's first tap slides to it, or opens the intro's quote card on a
	// later start), play, skip the tutorial, and solve "Love^is kind." with its letters.
	private const string WinLevel1 = "frames 600\ntap 320 568\nframes 100\ntap 320 568\nframes 100\n"
		+ "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\nclick Tutorials/UICanvas/TutorialSkipDialog/Content/Skip\nframes 30\n"
		+ "tap 320 755\nframes 100\n";

	private static string Win()
	{
		StringBuilder script = new StringBuilder(WinLevel1);
		// Each letter of the quote is picked once, and repeated letters are left out.
		foreach (char c in "LOVEISKND")
		{
			script.Append("click UI/SolveHUD/Content/LettersParent/Letter" + c + "ButtonModule\nframes 60\n");
		}
		return script.Append("frames 600\nscreen\nquit\n").ToString();
	}

	[Fact]
	public void AWonLevelIsKeptByTheServerAndAFreshSaveGetsItBackWithTheProfile()
	{
		PlayerRun.WithServer(delegate
		{
			PlayerRun first = new PlayerRun().Run(Win());
			Assert.Contains("LevelCompleteDialog", first.Screen());
			GameServer.Account account = GameServer.Server.Accounts.Values.Single();
			int score = first.SaveField("1001_Results", "Score").Integer;
			Assert.True(score > 0);
			Assert.Equal(score, account.LevelScores["1"]);
			// A fresh install logs in and sends its win; it does not fetch a profile.
			Assert.Equal(new[] { "POST /api/v1/login/ 200", "PUT /api/v1/profile/ 200" }, PlayerRun.Api());

			// The save goes (the device's account id stays): the next start logs in, gets the profile and the score.
			File.Delete(Path.Combine(first.DataFolder, "GameSave", "Save01.rbd"));
			File.Delete(Path.Combine(first.DataFolder, "GameSave", "StaticSaveData.rbd"));
			// After this clear, Api() lists only the second start's requests.
			GameServer.Server.Requests.Clear();
			PlayerRun second = new PlayerRun(first.DataFolder).Run("frames 600\nscreen\nquit\n");
			Assert.Equal(new[] { "POST /api/v1/login/ 200", "GET /api/v1/profile/ 200" }, PlayerRun.Api());
			// Logging in with the kept id registered no second account.
			Assert.Single(GameServer.Server.Accounts);
			Assert.Equal(score, second.SaveField("1001_Results", "Score").Integer);
			Assert.Contains("Star1 [LevelMarker_Star]", second.Screen());
		});
	}

	[Fact]
	public void AResultWonWithTheServerDownWaitsInTheDirtyFileAndTheNextStartWithTheServerSendsIt()
	{
		PlayerRun.WithServer(delegate
		{
			PlayerRun first = new PlayerRun().Run("frames 300\nquit\n");
			GameServer.Account account = GameServer.Server.Accounts.Values.Single();
			string dirty = Path.Combine(first.DataFolder, "GameSave", "DirtyFile.json");

			// Nothing answers at the server's address: the game starts, the level is won, the result waits.
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			// Both the server and the content addresses point where nothing answers; they are
			// restored before any assertion, so a failure cannot leave later runs offline.
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", PlayerRun.DeadAddress());
			Environment.SetEnvironmentVariable("GAME_CDN_URL", PlayerRun.DeadAddress() + "/");
			PlayerRun offline = new PlayerRun(first.DataFolder).Run(Win());
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
			Environment.SetEnvironmentVariable("GAME_CDN_URL", url + "/");
			Assert.Contains("LevelCompleteDialog", offline.Screen());
			int score = offline.SaveField("1001_Results", "Score").Integer;
			Assert.True(score > 0);
			// Nothing reached the server while it was down.
			Assert.Empty(account.LevelScores);
			Assert.Contains("\"level_scores\":{\"1\":" + score + "}", File.ReadAllText(dirty));

			// The server is back (its account has no score yet): the result goes up, and the save keeps the win.
			PlayerRun back = new PlayerRun(first.DataFolder).Run("frames 600\nscreen\nquit\n");
			Assert.Equal(score, account.LevelScores["1"]);
			// Once the result is sent, the dirty file is emptied rather than deleted.
			Assert.Equal("", File.ReadAllText(dirty));
			Assert.Equal(score, back.SaveField("1001_Results", "Score").Integer);
			Assert.Contains("Star1 [LevelMarker_Star]", back.Screen());
		});
	}

	[Fact]
	public void TheBetterScoreOfEachLevelWinsTheServersComesDownTheDevicesGoesUp()
	{
		PlayerRun.WithServer(delegate
		{
			PlayerRun first = new PlayerRun().Run("frames 300\nquit\n");
			GameServer.Account account = GameServer.Server.Accounts.Values.Single();
			// Level 1 is 500 on the server and 6000 on the device, so 6000 goes up. Level 2 exists
			// only on the server (4000), so it comes down.
			account.LevelScores["1"] = 500;
			account.LevelScores["2"] = 4000;
			first.EditSave(delegate { SaveUtils.SaveLevelResults(1001, 6000, 2); });

			PlayerRun run = new PlayerRun(first.DataFolder).Run("frames 600\nquit\n");
			Assert.Equal(6000, account.LevelScores["1"]);
			Assert.Equal(4000, account.LevelScores["2"]);
			Assert.Equal(6000, run.SaveField("1001_Results", "Score").Integer);
			Assert.Equal(4000, run.SaveField("1002_Results", "Score").Integer);
		});
	}
}
