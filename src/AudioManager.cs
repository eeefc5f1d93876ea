using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound cues ("Audio/Cues/..."), each under an id by which it can be stopped.  There is no audio
/// device: a one-shot cue is over once started, a looping cue plays until it is stopped.  The manager keeps the cues
/// that play, the last cue started and the volume of each kind of cue.
/// </summary>
public class AudioManager
{
	private static AudioManager _instance;			// The singleton instance.

	private int mNextId = 1;						// The id of the next cue (0 is no cue).
	private string mLastCue;						// The last cue started.
	private Dictionary<int, string> mPlaying = new Dictionary<int, string>();		// The looping cues that play, by id.
	private Dictionary<AudioCue.CueType, float> mVolumes = new Dictionary<AudioCue.CueType, float>();	// The volume of each kind of cue (0 when muted; 1 when not set).

	/// <summary>
	/// The singleton Audio Manager.
	/// </summary>
	public static AudioManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AudioManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Plays a cue.
	/// </summary>
	/// <param name="cueName">The cue's resource path.</param>
	/// <param name="delay">The delay before it plays, in milliseconds.</param>
	/// <param name="source">The object it plays from (null for none).</param>
	/// <param name="loop">Whether it loops until stopped.</param>
	/// <returns>The id of the cue.</returns>
	public int PlayCue(string cueName, int delay = 0, GameObject source = null, bool loop = false)
	{
		int id = mNextId++;
		mLastCue = cueName;
		if (loop)
		{
			mPlaying.Add(id, cueName);
		}
		return id;
	}

	public int PlayCue(string cueName, int delay, bool loop)
	{
		return PlayCue(cueName, delay, null, loop);
	}

	/// <summary>
	/// Stops a cue.
	/// </summary>
	public void StopCue(int id)
	{
		mPlaying.Remove(id);
	}

	/// <summary>
	/// Whether a cue still plays.
	/// </summary>
	public bool IsCuePlaying(int id)
	{
		return mPlaying.ContainsKey(id);
	}

	/// <summary>
	/// Sets the volume of a kind of cue (0 mutes it).
	/// </summary>
	public void SetVolume(AudioCue.CueType type, float volume)
	{
		mVolumes[type] = volume;
	}
}
