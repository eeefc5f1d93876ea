using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Job: Facebook login from the settings, the player's name and picture, the account moving to Facebook on the game
/// server, friends on the map at their highest level, invites, logging out. The tests host the game server stand-in, so
/// that a friend's account (a Facebook account on the server) and the player's accounts outlive each run. The Player's
/// Facebook stand-in logs in as FACEBOOK_STANDIN_USER_ID (10001) named FACEBOOK_STANDIN_USER_NAME, with the picture and
/// the Graph friends given by the settings; the pictures are files here.
/// </summary>
public class FacebookTests
{
	private const string OpenSettings = "click UI/MenuPanelDialog/Content/Handle\nframes 60\nclick UI/MenuPanelDialog/OtherTabs/SettingsTab\nframes 60\n";
	private const string Settings = "UI/MenuPanelDialog/Content/ModulePanel/MP_SettingsModule/";
	/// <summary>
	/// The 300 frames give the login time to finish before the next command reads the screen.
	/// </summary>
	private const string Connect = "click " + Settings + "FacebookStatusArea/Connect\nframes 300\n";

	// A 1x1 JPEG: the Graph's pictures.
	private const string Jpeg = "/9j/4AAQSkZJRgABAQEASABIAAD/2wBDAP//////////////////////////////////////////////////////////////////////////////////////wgALCAABAAEBAREA/8QAFBABAAAAAAAAAAAAAAAAAAAAAP/aAAgBAQABPxA=";

	[Fact]
	public void TheSettingsLogInToFacebookTheAccountMovesAFriendShowsOnTheMapAnInviteGoesAndLoggingOutReturnsToTheDevice()
	{
		PlayerRun.WithServer(delegate
		{
			// A fresh install's device account, with a level won (on the server: the next start brings it down)
			PlayerRun run = new PlayerRun().Run("frames 300\nquit\n");
			// Single() fails unless the first run made exactly one account: the fresh install's
			// device account.
			GameServer.Account device = GameServer.Server.Accounts.Values.Single();
			device.LevelScores["1"] = 5000;
			// Anna, a Facebook friend who plays: her highest level is 2
			GameServer.Account anna = new GameServer.Account("20002");
			anna.FacebookID = "20002";
			anna.LevelScores["1"] = 3000;
			anna.LevelScores["2"] = 4000;
			// Accounts are keyed by Username. The player's Facebook account is looked up below by
			// its Facebook ID, 10001.
			GameServer.Server.Accounts[anna.Username] = anna;
			Facebook(run, "Mia", "20002,Anna,");

			// Two screens, in order: Screen(0) is the map after Connect closes the panel, and
			// Screen(1) is the settings opened again.
			run.Run("frames 600\n" + OpenSettings + Connect + "screen\n" + OpenSettings + "screen\nquit\n");

			// The panel closed on the map, which now has the player's picture and Anna's on level 2
			string map = run.Screen(0);
			Assert.Contains("MapHUD", map);
			Assert.Contains("Icon [] @", map);		// the player's marker: the Facebook picture, not Default1_small
			// Anna appears once: only at her highest level (2), not also at level 1 where she has
			// a score.
			Assert.Single(Regex.Matches(map, "FriendArea"));
			Assert.Contains("FriendPicture []", Marker(map, 2));
			string settings = run.Screen(1);
			Assert.Contains("AvatarName \"Mia\"", settings);
			Assert.Contains("ProfilePicture []", settings);
			Assert.Contains("ClientID \"CLIENT ID: 10001\"", settings);
			Assert.Contains("Logout (button)", settings);
			// The server: a Facebook account with the device account's progress and the friends from the Graph
			GameServer.Account player = GameServer.Server.Accounts["10001"];
			Assert.Equal("10001", player.FacebookID);
			// 5000 is the device account's level 1 score, carried over to the Facebook account.
			Assert.Equal(5000, player.LevelScores["1"]);
			Assert.Equal(new[] { "20002" }, player.Friends);

			// The next start is still logged in (to the Facebook account: Anna is on the map at once); the pre-game
			// leaderboard's empty place invites a friend; logging out (confirmed) returns to the device account.
			run.Run("frames 600\nscreen\ntap 320 568\nframes 100\ntap 320 568\nframes 200\n"
				+ "click UI/PreGameDialog/LeaderBoardContainer/LeaderboardDialog/ContentPanel/LBD_PlayerModule[3]/NoFriendObject\nframes 10\n"
				+ "click UI/PreGameDialog/MainContainer/Close\nframes 100\n" + OpenSettings
				+ "click " + Settings + "FacebookStatusArea/Logout\nframes 30\nscreen\nclick UI/GenericChoiceDialog/Panel/Confirm\nframes 300\n"
				+ OpenSettings + "screen\nquit\n");
			Assert.Contains("FriendPicture []", Marker(run.Screen(0), 2));
			Assert.DoesNotContain("NullReferenceException", run.Log);		// the SDK's answer finds the saved data read
			Assert.Contains("[Facebook] app invite https://", run.Log);
			Assert.Contains("TitleText \"ARE YOU SURE?\"", run.Screen(1));
			string loggedOut = run.Screen(2);
			Assert.Contains("Connect (button)", loggedOut);
			Assert.Contains("ClientID \"CLIENT ID: " + device.Username + "\"", loggedOut);
			Assert.Contains("ProfilePicture [Default1_large]", loggedOut);
			Assert.DoesNotContain("FriendArea", loggedOut);
			// The last three requests, in this order: the Facebook account logs out, then the
			// device account logs in and reads its profile.
			Assert.Equal(new[] { "POST /api/v1/logout/ 200", "POST /api/v1/login/ 200", "GET /api/v1/profile/ 200" }, PlayerRun.Api().Skip(PlayerRun.Api().Length - 3));
			Assert.False(File.Exists(Path.Combine(run.DataFolder, "FacebookStandInLogin.txt")));
			// The Facebook data forgets the profile and the friends, but not that the login's gems were given
			FacebookManager.FacebookData data = FacebookData(run);
			Assert.Equal("Profile", data.ProfileName);
			Assert.Empty(data.Friends);
			Assert.True(data.HasCollectedGems);
		});
	}

	[Fact]
	public void ACancelledLoginSaysSoAndChangesNothing()
	{
		PlayerRun.WithServer(delegate
		{
			PlayerRun run = new PlayerRun();
			Facebook(run, "Mia", "20002,Anna,");
			Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_LOGIN", "cancel");
			try
			{
				run.Run("frames 600\n" + OpenSettings + "click " + Settings + "FacebookStatusArea/Connect\nframes 100\nscreen\n"
					+ "click UI/GenericDialog/Content/OK\nframes 60\nscreen\nquit\n");
			}
			finally
			{
				Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_LOGIN", null);
			}

			Assert.Contains("MessageText \"Unable to login to Facebook\"", run.Screen(0));
			string settings = run.Screen(1);
			Assert.DoesNotContain("GenericDialog", settings);
			Assert.Contains("Connect (button)", settings);
			Assert.Contains("ProfilePicture [Default1_large]", settings);
			GameServer.Account device = GameServer.Server.Accounts.Values.Single();
			Assert.Null(device.FacebookID);
			Assert.Contains("ClientID \"CLIENT ID: " + device.Username + "\"", settings);
			// Only the device account's login reached the server, so the cancelled login sent
			// nothing.
			Assert.Equal(new[] { "POST /api/v1/login/ 200" }, PlayerRun.Api());
			Assert.False(run.SaveField("Player", "CollectedFBReward").Boolean);
		});
	}

	[Fact]
	public void WithoutTheGameServerTheSettingsOfferNoLogin()
	{
		// Both the server and the CDN point at an address with nothing listening. The CDN's
		// address keeps its trailing slash.
		string dead = PlayerRun.DeadAddress();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", dead);
		Environment.SetEnvironmentVariable("GAME_CDN_URL", dead + "/");
		try
		{
			PlayerRun run = new PlayerRun().Run("frames 600\n" + OpenSettings + "screen\nquit\n");
			Assert.Contains("CantConnect [Settings_CantConnect]", run.Screen());
			Assert.DoesNotContain("Connect (button)", run.Screen());
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			Environment.SetEnvironmentVariable("GAME_CDN_URL", null);
		}
	}

	[Fact]
	public void TheProfilesHighestLevelsPutEachFriendAtOneLevelAndAnUnknownFriendAsksForTheGraphsList()
	{
		FacebookManager.FacebookData data = new FacebookManager.FacebookData();
		data.AddFriend(new FacebookManager.FacebookFriend("20002", "Anna"));
		// The result is false because Anna is already in the Graph's list.
		Assert.False(data.AddFriendsWithMaxLevel(new Dictionary<string, List<string>> { { "2", new List<string> { "20002" } } }));
		Assert.Equal("Anna", data.GetFriendsWithMaxLevel(2).Single().Name);

		// She moves on: she is at her new level only; someone the Graph has not listed yet is added, and asks for it
		Assert.True(data.AddFriendsWithMaxLevel(new Dictionary<string, List<string>> { { "5", new List<string> { "20002" } }, { "3", new List<string> { "20003" } } }));
		Assert.Empty(data.GetFriendsWithMaxLevel(2));
		Assert.Equal("Anna", data.GetFriendsWithMaxLevel(5).Single().Name);
		// The IDs are in the order they were added, comma-separated, with no trailing comma.
		Assert.Equal("20002,20003", data.FriendsCSVList());
	}

	/// <summary>The level marker of the level's number on the printed map: its lines, up to the next marker.</summary>
	private static string Marker(string screen, int level)
	{
		// Singleline lets .*? cross lines. Being lazy, it stops at the next marker or at the end,
		// so one level's text never takes in the next level's.
		System.Text.RegularExpressions.Match m = Regex.Match(screen, "LevelNumber \"" + level + "\".*?(?=LevelMarkerNew|ProgressMarker|$)", RegexOptions.Singleline);
		Assert.True(m.Success, screen);
		return m.Value;
	}

	/// <summary>The run's GameData/FacebookData, read with the game's own DataManager.</summary>
	private static FacebookManager.FacebookData FacebookData(PlayerRun run)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", run.DataFolder);
		DataManager.Instance.Init();
		return DataManager.Instance.GetFromLocal<FacebookManager.FacebookData>(DataType.Facebook, "x");
	}

	/// <summary>The Facebook user of the run's Player and its Graph friends ("id,name," each, ';' between; each friend
	/// gets a picture too), with their pictures in the run's folder.</summary>
	private static void Facebook(PlayerRun run, string name, string friends)
	{
		string me = Path.Combine(run.DataFolder, "me.jpg");
		File.WriteAllBytes(me, Convert.FromBase64String(Jpeg));
		Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_USER_NAME", name);
		Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_PICTURE_URL", new Uri(me).AbsoluteUri);
		Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_FRIENDS", string.Join(";", friends.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(delegate(string f) { return f + new Uri(me).AbsoluteUri; })));
	}
}
