// Stand-in for the game server's records (see Server.cs): an account with its profile, and a purchase that reached the
// server with what became of it. The server keeps them in memory, in Server.Accounts and Server.Purchases (and in its
// GAME_SERVER_STATE file, as JSON with these fields' names).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GameServer
{
	/// <summary>A player's account and profile on the server.</summary>
	public class Account
	{
		/// <summary>The name the app logs in with: the device id the server made, or the Facebook id.</summary>
		public string Username;

		/// <summary>The Facebook id of a Facebook account; null for a device account.</summary>
		public string FacebookID;

		/// <summary>The platform of the last login ("android").</summary>
		public string Platform;

		public int Gems;

		/// <summary>The best score of each level, by the level's number ("1", "2", ...).</summary>
		public Dictionary<string, int> LevelScores = new Dictionary<string, int>();

		/// <summary>The theme chosen for each pie slice, by "pie:slice".</summary>
		public Dictionary<string, int> Packs = new Dictionary<string, int>();

		/// <summary>The Facebook ids of the friends sent at login.</summary>
		public List<string> Friends = new List<string>();

		/// <summary>The A/B test and cohort ("TEST-COHORT"), or null.</summary>
		public string TestTag;

		public Account(string username)
		{
			Username = username;
		}

		/// <summary>The highest level with a score, or 0.</summary>
		[JsonIgnore]
		public int MaxLevel
		{
			get
			{
				int max = 0;
				foreach (KeyValuePair<string, int> score in LevelScores)
				{
					int level;
					if (score.Value > 0 && int.TryParse(score.Key, out level) && level > max)
					{
						max = level;
					}
				}
				return max;
			}
		}

		/// <summary>Takes the other account's progress: the better score of each level, and the packs this one lacks.</summary>
		public void Merge(Account other)
		{
			foreach (KeyValuePair<string, int> score in other.LevelScores)
			{
				int mine;
				if (!LevelScores.TryGetValue(score.Key, out mine) || score.Value > mine)
				{
					LevelScores[score.Key] = score.Value;
				}
			}
			foreach (KeyValuePair<string, int> pack in other.Packs)
			{
				if (!Packs.ContainsKey(pack.Key))
				{
					Packs[pack.Key] = pack.Value;
				}
			}
		}
	}

	/// <summary>A purchase that the app posted, and the server's answer.</summary>
	public class Purchase
	{
		public string Username;
		public int ItemID;
		public string TransactionID;

		/// <summary>The receipt's payload as the app sent it (JSON), or null.</summary>
		public string Certificate;

		public bool Accepted;

		/// <summary>Why the server refused it; null when accepted.</summary>
		public string Reason;

		/// <summary>The account's gems after the answer.</summary>
		public int Gems;
	}
}
