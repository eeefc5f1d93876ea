using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Job: the friends' leaderboard of a level (in the pre-game and level complete dialogs), kept a day in
/// GameData/Leaderboard.bin, and the achievements reported to Google Play Games. The tests host the game server stand-in,
/// which holds the player's Facebook account and the friends' accounts with their scores; the Player's Facebook
/// stand-in lists the friends (FACEBOOK_STANDIN_FRIENDS).
/// </summary>
public class LeaderboardTests
{
	private const string Board = "UI/PreGameDialog/LeaderBoardContainer/LeaderboardDialog/ContentPanel";
	private const string Letters = "UI/SolveHUD/Content/LettersParent/";
	// From the pre-game dialog of level 1: play, open the solve panel and pick the quote's letters "Love^is kind.".
	private static readonly string PlayAndSolve = "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\n"
		+ "click Tutorials/UICanvas/TutorialSkipDialog/Content/Skip\nframes 30\ntap 320 755\nframes 100\n"
		+ string.Concat("LOVEISKND".Select(c => "click " + Letters + "Letter" + c + "ButtonModule\nframes 60\n"));
	// The day's first start with a level won opens the day's gift in the menu panel: taken, the panel closed.
	private const string Gift = "frames 900\nclick UI/RetentionTutorialDialog/Contents/Close\nframes 30\n"
		+ "click UI/MenuPanelDialog/Content/ModulePanel/MP_RetentionModule/MainButton\nframes 60\nclick UI/MenuPanelDialog/Content/Handle\nframes 60\n";
	// The map rests on level 2 (level 1 is won): a tap on level 1 brings it to the middle, a second opens it.
	private const string Level1 = "tap 94 540\nframes 100\ntap 320 568\nframes 200\n";
	// A JPEG: the Graph's pictures.
	private const string Jpeg = "/9j/4AAQSkZJRgABAQEASABIAAD/2wBDAP//////////////////////////////////////////////////////////////////////////////////////wgALCAABAAEBAREA/8QAFBABAAAAAAAAAAAAAAAAAAAAAP/aAAgBAQABPxA=";

	[Fact]
	public void ThePreGameListsTheFriendsAndThePlayerByScoreAWinRaisesThePlayerAndTheNextStartReadsTheCache()
	{
		PlayerRun.WithServer(delegate
		{
			PlayerRun run = new PlayerRun();
			string picture = Path.Combine(run.DataFolder, "me.jpg");
			File.WriteAllBytes(picture, Convert.FromBase64String(Jpeg));
			string url = new Uri(picture).AbsoluteUri;
			Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_USER_NAME", "Mia");
			Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_PICTURE_URL", url);
			// Friends are "id,name,picture" entries separated by ';'. Both friends share the
			// player's picture.
			Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_FRIENDS", "20002,Anna," + url + ";20003,Ben," + url);
			Friend("20002", 3000);
			Friend("20003", 9000);

			// Logged in to Facebook from the settings; the Facebook account has won level 1 with 1000 points before
			run.Run("frames 600\nclick UI/MenuPanelDialog/Content/Handle\nframes 60\nclick UI/MenuPanelDialog/OtherTabs/SettingsTab\nframes 60\n"
				+ "click UI/MenuPanelDialog/Content/ModulePanel/MP_SettingsModule/FacebookStatusArea/Connect\nframes 300\nquit\n");
			// Account 10001 exists only after the login run has moved the account, so its score is
			// set here.
			GameServer.Server.Accounts["10001"].LevelScores["1"] = 1000;
			// Cleared so that Requests holds only the next run's calls.
			GameServer.Server.Requests.Clear();

			run.Run(Gift + Level1 + "screen\n" + PlayAndSolve + "frames 1500\nscreen\nquit\n");
			// The pre-game: the friends and the player by score (left to right), and an invite in the place left
			Assert.Equal("Ben 9,000 | Anna 3,000 | Mia 1,000 | Invite Friend", Rows(run.Screen(0)));
			// Won (above Anna's score): the player's row goes above hers; the solved quote's achievement reached Google
			// Play
			string won = Regex.Match(run.Screen(1), "\\sScore \"([\\d,]+)\"").Groups[1].Value;
			// The score must beat Anna's 3000 and stay under Ben's 9000 for the board order
			// checked below to hold.
			Assert.InRange(int.Parse(won.Replace(",", "")), 3001, 8999);
			string board = "Ben 9,000 | Mia " + won + " | Anna 3,000 | Invite Friend";
			Assert.Equal(board, Rows(run.Screen(1)));
			Assert.Contains("[GooglePlayGames] achievement YOUR_SOLVE_ACHIEVEMENT_ID 100%", run.Log);
			Assert.Contains("GET /api/v1/leaderboard/?start=1 200", GameServer.Server.Requests);
			Assert.True(File.Exists(Path.Combine(run.DataFolder, "GameData", "Leaderboard.bin")));

			// Later the same day Anna does better, but the pre-game shows the day's board from the cache, without
			// asking the server
			GameServer.Server.Accounts["20002"].LevelScores["1"] = 9500;
			// The cache written by the win is under a day old, so this start must not fetch the
			// board.
			GameServer.Server.Requests.Clear();
			run.Run("frames 600\n" + Level1 + "screen\nquit\n");
			Assert.Equal(board, Rows(run.Screen()));
			Assert.DoesNotContain(GameServer.Server.Requests, delegate(string r) { return r.Contains("/leaderboard/"); });
		});
	}

	[Fact]
	public void ALevelsBoardKeepsEachFriendsBestScoreAndTheBestFourForADayEvenWhenEmpty()
	{
		Leaderboard.LeaderboardForLevel board = new Leaderboard.LeaderboardForLevel();
		// A new board counts as expired, so the first showing fetches it.
		Assert.True(board.IsExpired());
		board.Add(new List<Leaderboard.Leader> { Leader("a", 1000), Leader("b", 5000), Leader("c", 3000), Leader("d", 2000), Leader("e", 4000) });
		// Only the best four are kept: a's 1000 falls out.
		Assert.Equal("b 5000, e 4000, c 3000, d 2000", Best(board));
		// c's 1500 is below c's 3000 and is ignored.
		board.Add(Leader("c", 1500));
		// a's 6000 enters and pushes d's 2000, the lowest, out of the four.
		board.Add(Leader("a", 6000));
		Assert.Equal("a 6000, b 5000, e 4000, c 3000", Best(board));
		Assert.False(board.IsExpired());

		// A level that no friend has scored is known for a day too
		Leaderboard.LeaderboardForLevel empty = new Leaderboard.LeaderboardForLevel();
		empty.Add(new List<Leaderboard.Leader>());
		Assert.False(empty.IsExpired());
	}

	private static Leaderboard.Leader Leader(string id, int score)
	{
		// Leader takes the score first, then the ID.
		return new Leaderboard.Leader(score, id);
	}

	private static string Best(Leaderboard.LeaderboardForLevel board)
	{
		return string.Join(", ", board.ToArray().OrderByDescending(l => l.Score).Select(l => l.FBID + " " + l.Score));
	}

	/// <summary>The leaderboard's places on the screen, left to right: "name score | ...".</summary>
	private static string Rows(string screen)
	{
		// Group 1 is the module's x (it may be negative). The lazy skip crosses only lines that
		// don't start another module, so each name and score belong to their own module.
		MatchCollection rows = Regex.Matches(screen, "LBD_PlayerModule @\\((-?\\d+),-?\\d+\\)(?:\n(?!\\s*LBD_PlayerModule).*)*?\n\\s*PlayerName \"([^\"]*)\".*\n\\s*PlayerScore \"([^\"]*)\"");
		// Sorted by x so the places read left to right.
		return string.Join(" | ", rows.Cast<System.Text.RegularExpressions.Match>().OrderBy(m => int.Parse(m.Groups[1].Value)).Select(m => m.Groups[2].Value + " " + m.Groups[3].Value));
	}

	/// <summary>A friend's Facebook account on the server, with a score of level 1.</summary>
	private static void Friend(string id, int score)
	{
		GameServer.Account friend = new GameServer.Account(id);
		friend.FacebookID = id;
		friend.LevelScores["1"] = score;
		GameServer.Server.Accounts[id] = friend;
	}
}
