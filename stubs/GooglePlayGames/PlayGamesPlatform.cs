// Stand-in for Google Play Games for Unity (GooglePlayGames): PlayGamesPlatform, the social platform that
// Activate makes Social.Active, with its local user and achievements. Sign-in succeeds as the stand-in player whose
// id comes from the setting GOOGLE_PLAY_STANDIN_PLAYER_ID (default "g10001"). The achievement progress that the game
// reports is kept in PlayGamesPlatform.Achievements and logged (no achievement is defined, so there are no
// descriptions), and each UI the game opens in PlayGamesPlatform.ShownUIs. Callbacks are called at once, before the
// call returns.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		/// <summary>The achievements that the game reported progress on, by id.</summary>
		public static readonly Dictionary<string, PlayGamesAchievement> Achievements = new Dictionary<string, PlayGamesAchievement>();

		/// <summary>The platform screens that the game opened ("Achievements", "Leaderboard"), in order.</summary>
		public static readonly List<string> ShownUIs = new List<string>();

		private static PlayGamesPlatform sInstance;

		private readonly PlayGamesClientConfiguration mConfiguration;
		private readonly PlayGamesLocalUser mLocalUser = new PlayGamesLocalUser();

		private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			mConfiguration = configuration;
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			sInstance = new PlayGamesPlatform(configuration);
		}

		/// <summary>Makes the platform the one that Social's calls go to.</summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = sInstance;
			return sInstance;
		}

		public ILocalUser localUser
		{
			get { return mLocalUser; }
		}

		/// <summary>Reports an achievement's progress in percent; progress never goes back.</summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (!mLocalUser.authenticated)
			{
				callback(false);
				return;
			}
			PlayGamesAchievement achievement = Get(achievementID);
			achievement.percentCompleted = Math.Max(achievement.percentCompleted, Math.Min(progress, 100.0));
			Debug.Log("[GooglePlayGames] achievement " + achievementID + " " + achievement.percentCompleted + "%");
			callback(true);
		}

		/// <summary>Adds steps to an incremental achievement.</summary>
		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			if (!mLocalUser.authenticated)
			{
				callback(false);
				return;
			}
			Get(achievementID).currentSteps += steps;
			Debug.Log("[GooglePlayGames] achievement " + achievementID + " " + Get(achievementID).currentSteps + " steps");
			callback(true);
		}

		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			callback(new IAchievementDescription[0]);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> achievements = new List<IAchievement>();
			if (mLocalUser.authenticated)
			{
				foreach (PlayGamesAchievement achievement in Achievements.Values)
				{
					achievements.Add(achievement);
				}
			}
			callback(achievements.ToArray());
		}

		public void ShowAchievementsUI()
		{
			ShownUIs.Add("Achievements");
		}

		public void ShowLeaderboardUI()
		{
			ShownUIs.Add("Leaderboard");
		}

		private static PlayGamesAchievement Get(string achievementID)
		{
			PlayGamesAchievement achievement;
			if (!Achievements.TryGetValue(achievementID, out achievement))
			{
				achievement = new PlayGamesAchievement(achievementID);
				Achievements.Add(achievementID, achievement);
			}
			return achievement;
		}
	}

	public class PlayGamesLocalUser : ILocalUser
	{
		public string id { get; private set; }

		public bool authenticated { get; private set; }

		/// <summary>Signs in as the stand-in player.</summary>
		public void Authenticate(Action<bool> callback)
		{
			string playerId = Environment.GetEnvironmentVariable("GOOGLE_PLAY_STANDIN_PLAYER_ID");
			id = string.IsNullOrEmpty(playerId) ? "g10001" : playerId;
			authenticated = true;
			callback(true);
		}

		/// <summary>Loads the player's friends: the stand-in player has none.</summary>
		public void LoadFriends(Action<bool> callback)
		{
			callback(authenticated);
		}
	}

	public class PlayGamesAchievement : IAchievement
	{
		internal PlayGamesAchievement(string achievementID)
		{
			id = achievementID;
		}

		public string id { get; private set; }

		public double percentCompleted { get; internal set; }

		public bool completed
		{
			get { return percentCompleted >= 100.0; }
		}

		/// <summary>The steps added to the achievement with IncrementAchievement.</summary>
		public int currentSteps { get; internal set; }
	}
}
