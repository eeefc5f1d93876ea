using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's log.  Every message has a level (0 debug, 1 info, 2 warning, 3 error, 4 critical) and a tag; each tag
/// has a level below which its messages are held back.  Messages that pass are written through Debug.Log, and the
/// last messages are kept as a history that the log dialog shows and filters.
/// </summary>
public static class Logger
{
	/// <summary>
	/// The levels of a message, by name.
	/// </summary>
	public enum Level
	{
		Minimum = 0,
		Debug = 0,
		NONE = 0,
		Info = 1,
		INFO = 1,
		Warning = 2,
		WARNING = 2,
		WARN = 2,
		Error = 3,
		ERROR = 3,
		Critical = 4
	}

	/// <summary>
	/// The levels of a message as the server code writes them (cast to int).
	/// </summary>
	public enum eLoggerLevel
	{
		LOG = 1,
		WARNING = 2,
		ERROR = 3,
		MUST = 4
	}

	/// <summary>
	/// The levels of an alert message.
	/// </summary>
	public enum AlertType
	{
		Normal = 1,
		Warning = 2
	}

	/// <summary>
	/// A logged message, as the history keeps it.
	/// </summary>
	private class Entry
	{
		public string Message;
		public int Level;
		public LogTag Tag;
	}

	public const int Warning = 2;					// The warning level.
	public const int Error = 3;						// The error level.

	private const int k_HistorySize = 100;			// How many messages the history keeps.

	private static object mLock = new object();
	private static Dictionary<LogTag, int> mTagLevels = new Dictionary<LogTag, int>();	// The level of each tag (0 when not set).
	private static LogTag mDefaultTag = LogTag.Default;									// The tag of messages logged without one.
	private static List<Entry> mHistory = new List<Entry>();							// Every kept message, the latest first.
	private static List<Entry> mFilteredHistory = new List<Entry>();					// The kept messages that pass their tag's level, the latest first.

	/// <summary>
	/// Sets the level of every tag, and the tag of messages logged without one.
	/// </summary>
	/// <param name="level">The level below which messages are held back.</param>
	/// <param name="defaultTag">The tag of messages logged without one.</param>
	public static void Initialize(int level, LogTag defaultTag)
	{
		lock (mLock)
		{
			mDefaultTag = defaultTag;
			foreach (LogTag tag in System.Enum.GetValues(typeof(LogTag)))
			{
				mTagLevels[tag] = level;
			}
			FilterHistoryLocked();
		}
	}

	/// <summary>
	/// Sets the level of every tag from a log type, and the tag of messages logged without one.
	/// </summary>
	public static void Initialize(LogType level, LogTag defaultTag)
	{
		Initialize(LevelOf(level), defaultTag);
	}

	#region Log
	public static void Log(string message)
	{
		Log(message, (int)Level.Info, mDefaultTag);
	}

	public static void Log(string message, LogTag tag)
	{
		Log(message, (int)Level.Info, tag);
	}

	public static void Log(string message, int level)
	{
		Log(message, level, mDefaultTag);
	}

	public static void Log(string message, Level level)
	{
		Log(message, (int)level, mDefaultTag);
	}

	public static void Log(string message, Level level, LogTag tag)
	{
		Log(message, (int)level, tag);
	}

	public static void Log(string message, LogLevel level)
	{
		Log(message, (int)level, mDefaultTag);
	}

	public static void Log(string message, LogLevel level, LogTag tag)
	{
		Log(message, (int)level, tag);
	}

	public static void Log(string message, LogSeverity level)
	{
		Log(message, (int)level, mDefaultTag);
	}

	public static void Log(string message, LogSeverity level, LogTag tag)
	{
		Log(message, (int)level, tag);
	}

	public static void Log(string message, LogType type)
	{
		Log(message, LevelOf(type), mDefaultTag);
	}

	public static void Log(string message, LogType type, LogTag tag)
	{
		Log(message, LevelOf(type), tag);
	}

	public static void Log(string message, AlertType level)
	{
		Log(message, (int)level, mDefaultTag);
	}

	/// <summary>
	/// Logs a message: keeps it in the history and, if it passes its tag's level, writes it to the console.
	/// </summary>
	/// <param name="message">The message.</param>
	/// <param name="level">Its level (0 debug, 1 info, 2 warning, 3 error, 4 critical).</param>
	/// <param name="tag">Its tag.</param>
	public static void Log(string message, int level, LogTag tag)
	{
		Entry entry = new Entry();
		entry.Message = message;
		entry.Level = level;
		entry.Tag = tag;

		bool passes;
		lock (mLock)
		{
			mHistory.Insert(0, entry);
			if (mHistory.Count > k_HistorySize)
			{
				mHistory.RemoveAt(mHistory.Count - 1);
			}

			passes = Passes(entry);
			if (passes)
			{
				mFilteredHistory.Insert(0, entry);
				if (mFilteredHistory.Count > k_HistorySize)
				{
					mFilteredHistory.RemoveAt(mFilteredHistory.Count - 1);
				}
			}
		}

		if (!passes)
		{
			return;
		}

		string line = "[" + tag + "] " + message;
		if (level >= Error)
		{
			Debug.LogError(line);
		}
		else if (level == Warning)
		{
			Debug.LogWarning(line);
		}
		else
		{
			Debug.Log(line);
		}
	}
	#endregion

	#region Tags and history
	/// <summary>
	/// The level below which messages of a tag are held back.
	/// </summary>
	public static int GetLevelOfTag(LogTag tag)
	{
		lock (mLock)
		{
			int level;
			mTagLevels.TryGetValue(tag, out level);
			return level;
		}
	}

	/// <summary>
	/// Sets the level below which messages of a tag are held back.
	/// </summary>
	public static void SetLevelofTag(LogTag tag, int level)
	{
		lock (mLock)
		{
			mTagLevels[tag] = level;
		}
	}

	/// <summary>
	/// Filters the history again with the tags' current levels.
	/// </summary>
	public static void FilterHistory()
	{
		lock (mLock)
		{
			FilterHistoryLocked();
		}
	}

	/// <summary>
	/// The message at an index of the filtered history (0 is the latest); empty if there is none.
	/// </summary>
	public static string GetLogAtIndex(int index)
	{
		lock (mLock)
		{
			if (index < 0 || index >= mFilteredHistory.Count)
			{
				return string.Empty;
			}
			return mFilteredHistory[index].Message;
		}
	}

	/// <summary>
	/// The level of the message at an index of the filtered history (0 is the latest); 0 if there is none.
	/// </summary>
	public static int GetLevelAtIndex(int index)
	{
		lock (mLock)
		{
			if (index < 0 || index >= mFilteredHistory.Count)
			{
				return 0;
			}
			return mFilteredHistory[index].Level;
		}
	}
	#endregion

	#region Private
	private static bool Passes(Entry entry)
	{
		int tagLevel;
		mTagLevels.TryGetValue(entry.Tag, out tagLevel);
		return entry.Level >= tagLevel;
	}

	private static void FilterHistoryLocked()
	{
		mFilteredHistory.Clear();
		for (int i = 0; i < mHistory.Count; ++i)
		{
			if (Passes(mHistory[i]))
			{
				mFilteredHistory.Add(mHistory[i]);
			}
		}
	}

	/// <summary>
	/// The level of a log type: errors and asserts are errors, warnings are warnings, the rest is information.
	/// </summary>
	private static int LevelOf(LogType type)
	{
		switch (type)
		{
		case LogType.Error:
		case LogType.Assert:
			return Error;
		case LogType.Warning:
			return Warning;
		default:
			return (int)Level.Info;
		}
	}
	#endregion
}
