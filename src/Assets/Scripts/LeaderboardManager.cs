/*
 * Caches per-level leaderboards of up to four top scorers, keyed by the level number as a string.
 * It fetches a level from the server when that level is missing or its entry is more than a day
 * old, and it persists the whole cache with BinaryFormatter. LeaderboardForLevel keeps its Leader
 * entries sorted by ascending score and drops the lowest once the count passes the cap.
 * LeaderboardManager is a lazily created singleton reached only through static methods, each of
 * which calls Instance() first. PrepLeadersAtLevel stores a single level and callback that
 * InnerCallback later reads, so a second call before the server answers replaces the first
 * caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;

namespace Leaderboard
{
	/// <summary>
	/// Serializable because Leader objects are written inside the dictionary that Save hands to
	/// BinaryFormatter.
	/// </summary>
	[System.Serializable]
	public class Leader
	{
		public string FBID;
		public int Score;
		
		public Leader(int i_score, string i_id)
		{
			FBID = i_id;
			Score = i_score;
		}
		
		/// <summary>
		/// Two leaders are equal when their FBID matches, whatever their scores; List.Contains and
		/// List.Remove in LeaderboardForLevel rely on this.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj == null)
			{
				return false;
			}
			Leader lhs = (Leader)obj;
			if(lhs == null)
			{
				return false;
			}
			
			return lhs.FBID == FBID;
		}
	}
		
	[System.Serializable]
	public class LeaderboardForLevel : IComparer
	{
		
		/// <summary>
		/// Cap on stored leaders; Add drops the lowest score once the count goes above it.
		/// </summary>
		public static int MAX_LEADERS = 4;
		
		private List<Leader> mLeaders;
		/// <summary>
		/// Stays at DateTime.MinValue until the first Add, so a board that never received entries
		/// reports itself expired.
		/// </summary>
		private DateTime mExpires;
		
		public LeaderboardForLevel()
		{
			mLeaders = new List<Leader>(MAX_LEADERS);
		}
		
		/// <summary>
		/// Orders by ascending Score with nulls first, so after Sort the lowest score sits at index
		/// 0.
		/// </summary>
		public int Compare(object i_lhs, object i_rhs)
		{
			if(i_lhs == null && i_rhs == null)
			{
				return 0;
			}
			if(i_lhs == null)
			{
				return -1;
			}
			if(i_rhs == null)
			{
				return 1;
			}
			
			Leader lhs = (Leader)i_lhs;
			Leader rhs = (Leader)i_rhs;
			if(lhs == null && rhs == null)
			{
				return 0;
			}
			if(lhs == null)
			{
				return -1;
			}
			if(rhs == null)
			{
				return 1;
			}
			if(lhs.Score == rhs.Score)
			{
				return 0;
			}
			if(lhs.Score > rhs.Score)
			{
				return 1;
			}
			
			return -1;
		}
		
		/// <summary>
		/// Compares local time against the stamp that Add sets one day ahead.
		/// </summary>
		public bool IsExpired()
		{
			return DateTime.Now > mExpires;
		}
		
		public Leader[] ToArray()
		{
			return mLeaders.ToArray();
		}
		
		/// <summary>
		/// A player already present, matched by FBID, keeps the higher of the old and new score; a
		/// new player is appended. The list is then sorted, the expiry refreshed and the list
		/// trimmed. Example: scores 10, 20, 30, 40 plus a new player with 25 sort to 10, 20, 25,
		/// 30, 40, and removing index 0 leaves 20, 25, 30, 40.
		/// </summary>
		public void Add(Leader i_leader)
		{
			if(mLeaders.Contains(i_leader))
			{
				for(int i = 0; i < mLeaders.Count; i++)
				{
					if(mLeaders[i].FBID == i_leader.FBID && mLeaders[i].Score < i_leader.Score)
					{
						mLeaders[i].Score = i_leader.Score;
					}
				}
			}
			else
			{
				mLeaders.Add(i_leader);
			}
			
			Sort();
			mExpires = DateTime.Now.AddDays(1);
			if(mLeaders.Count > MAX_LEADERS)
			{
				// One removal per call is enough because each Add grows the list by at most one.
				mLeaders.RemoveAt(0);
			}
		}
		
		/// <summary>
		/// Each entry goes through the single-leader Add, so duplicates and the cap are handled one
		/// at a time; the expiry is refreshed even when the list is empty.
		/// </summary>
		public void Add(List<Leader> i_leaders)
		{
			for(int i = 0; i < i_leaders.Count; i ++)
			{
				Add(i_leaders[i]);
			}
			mExpires = DateTime.Now.AddDays(1);
		}
		
		public void Remove(Leader i_leader)
		{
			mLeaders.Remove(i_leader);
		}
		
		/// <summary>
		/// Stops after the first entry with this FBID.
		/// </summary>
		public void Remove(string i_id)
		{
			for(int i = 0; i < mLeaders.Count; i ++)
			{
				if(mLeaders[i].FBID ==  i_id)
				{
					mLeaders.RemoveAt(i);
					return;
				}
			}
		}
		
		public void Sort()
		{
			mLeaders.Sort(new Comparison<Leader>(Compare));
		}	
	}
				
	public class LeaderboardManager
	{
		private static LeaderboardManager _instance;
		private Dictionary<string, LeaderboardForLevel> mLeaderboards;
		private ServerManager.ResultCallback mCallback;
		private int mCurrentLevel;
		const string FILE_NAME = "Leaderboard.bin";
		
		private LeaderboardManager()
		{
			mLeaderboards = new Dictionary<string, LeaderboardForLevel>();
		}
		
		/// <summary>
		/// Skips writing when nothing is cached, so an empty manager never overwrites the file;
		/// FileMode.Create truncates any existing file, and errors are only logged.
		/// </summary>
		public static void Save()
		{
			if(_instance == null || _instance.mLeaderboards.Count == 0)
			{
				return;
			}
			string path = DataManager.Instance.PATH + FILE_NAME;
			try
			{
				BinaryFormatter bf = new BinaryFormatter();
				using (FileStream file = new FileStream(path, FileMode.Create))
					bf.Serialize(file, _instance.mLeaderboards);
			}
			catch(System.Exception e)
			{
				Debug.Log("Leaderboard save failure: " + e.Message);
			}		
		}
		
		/// <summary>
		/// On success the loaded dictionary replaces the in-memory one entirely; a missing file or
		/// a failed read leaves the current cache untouched.
		/// </summary>
		public static void Load()
		{
			Instance();
			
			string path = DataManager.Instance.PATH + FILE_NAME;
							
			if(!File.Exists(path))
			{
				return;
			}
			
			try
			{
				BinaryFormatter bf = new BinaryFormatter();
				using (FileStream file = new FileStream(path, FileMode.Open))
					_instance.mLeaderboards = (Dictionary<string, LeaderboardForLevel>) bf.Deserialize(file);
			}
			catch(System.Exception e)
			{
				Debug.Log("Leaderboard load failure: " + e.Message);
			}					
		}
		
		/// <summary>
		/// An unexpired cached board answers at once through InnerCallback(true). A missing or
		/// expired one is requested from ServerManager with InnerCallback as the completion, which
		/// then forwards the result to i_callback.
		/// </summary>
		public static void PrepLeadersAtLevel(int i_level, ServerManager.ResultCallback i_callback = null)
		{
			Instance();
			_instance.mCurrentLevel = i_level;
			_instance.mCallback = i_callback;
			if(_instance.mLeaderboards.ContainsKey(i_level.ToString()))
			{
				if(!_instance.mLeaderboards[i_level.ToString()].IsExpired())
				{		
					_instance.InnerCallback(true);
					return;
				}
				else
				{
					Logger.Log("Leaderboard is Expired", 1, LogTag.Server);
				}
			}
			ServerManager.Instance.GETLeaderboard(i_level, -1, new ServerManager.ResultCallback(_instance.InnerCallback) );
		}

		/// <summary>
		/// Creates a board for an unseen level and merges the entries into it; the int overload
		/// below does the same after converting the level to its string key.
		/// </summary>
		public static void AddToLeaderboard(string i_level, List<Leader> i_leaders)
		{
			Instance();
			
			if(_instance.mLeaderboards.ContainsKey(i_level))
			{
				_instance.mLeaderboards[i_level].Add(i_leaders);
			}
			else
			{
				LeaderboardForLevel l = new LeaderboardForLevel();
				l.Add(i_leaders);
				_instance.mLeaderboards.Add(i_level.ToString(),l);
			}
		}
		
		public static void AddToLeaderboard(int i_level, List<Leader> i_leaders)
		{
			Instance();
			
			if(_instance.mLeaderboards.ContainsKey(i_level.ToString()))
			{
				_instance.mLeaderboards[i_level.ToString()].Add(i_leaders);
			}
			else
			{
				LeaderboardForLevel l = new LeaderboardForLevel();
				l.Add(i_leaders);
				_instance.mLeaderboards.Add(i_level.ToString(),l);
			}
		}
		
		public static void RemoveLeaderboard(int i_level)
		{
			Instance();
			if(_instance.mLeaderboards.ContainsKey(i_level.ToString()))
			{
				_instance.mLeaderboards.Remove(i_level.ToString());
			}
		}
		
		/// <summary>
		/// Before reporting to the stored callback, this asks the server for the range
		/// mCurrentLevel to mCurrentLevel + 5, with no callback, when the next level's board is
		/// missing or expired.
		/// </summary>
		private void InnerCallback(bool i_result)
		{
			if(!HaveNextLevel(mCurrentLevel))
			{
				ServerManager.Instance.GETLeaderboard(mCurrentLevel, mCurrentLevel + 5, null);			
			}
			
			if(mCallback != null)
			{
				mCallback(i_result);
			}
		}
		
		/// <summary>
		/// Returns true, meaning no prefetch, when the next level lies beyond the count of
		/// mLevelIdToUltOrder or its board is cached and fresh. Example: current level 12 with 12
		/// entries gives next level 13 &gt; 12, so true.
		/// </summary>
		private bool HaveNextLevel(int i_current)
		{
			int nextLevel = i_current + 1;
			if(nextLevel > Game.Instance.Progress.mLevelIdToUltOrder.Count)
			{
				return true;
			}
			if(!mLeaderboards.ContainsKey(nextLevel.ToString()) || mLeaderboards[nextLevel.ToString()].IsExpired())
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// A level with no cached board counts as expired.
		/// </summary>
		public static bool LeaderBoardExpired(int i_level)
		{
			Instance();
			
			if(!_instance.mLeaderboards.ContainsKey(i_level.ToString()))
			{
				return true;
			}
			
			return _instance.mLeaderboards[i_level.ToString()].IsExpired();
		}
		
		/// <summary>
		/// Returns null for an uncached level; otherwise returns a new array in ascending score
		/// order.
		/// </summary>
		public static Leader[] LeaderArrayAtLevel(int i_level)
		{
			Instance();
			
			if(!_instance.mLeaderboards.ContainsKey(i_level.ToString()))
			{
				return null;
			}
			
			return _instance.mLeaderboards[i_level.ToString()].ToArray();
		}
		
		/// <summary>
		/// Creates the singleton on first use; every public static member calls this before
		/// touching _instance.
		/// </summary>
		private static void Instance()
		{
			if(_instance == null)
			{
				_instance = new LeaderboardManager();
			}
		}
	}
}
