// Stand-in for the Unity engine's social API (UnityEngine.Social and UnityEngine.SocialPlatforms): the interfaces
// that a social platform implements, and Social, which hands every call to the active platform (Social.Active,
// which Google Play Games' PlayGamesPlatform.Activate sets).
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }

		void ReportProgress(string achievementID, double progress, Action<bool> callback);

		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);

		void LoadAchievements(Action<IAchievement[]> callback);

		void ShowAchievementsUI();

		void ShowLeaderboardUI();
	}

	public interface ILocalUser
	{
		string id { get; }

		bool authenticated { get; }

		void Authenticate(Action<bool> callback);

		void LoadFriends(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; }

		double percentCompleted { get; }

		bool completed { get; }
	}

	public interface IAchievementDescription
	{
		string id { get; }

		string title { get; }

		string achievedDescription { get; }

		string unachievedDescription { get; }
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		/// <summary>The social platform that the calls go to.</summary>
		public static ISocialPlatform Active { get; set; }

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			Active.LoadAchievementDescriptions(callback);
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			Active.LoadAchievements(callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}

		public static void ShowLeaderboardUI()
		{
			Active.ShowLeaderboardUI();
		}
	}
}
