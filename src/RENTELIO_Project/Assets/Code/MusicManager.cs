using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's music: the map music, the level music (of the player's music theme), the tracks that interrupt the level
/// music (a stack, so that each resume goes back one) and the level complete music.  There is no audio device, so the
/// manager keeps the track that plays, the one it fades to and the volume; Update moves the fade on.
/// </summary>
public class MusicManager
{
	private const string k_MapTrack = "Map";						// The map music.
	private const string k_LevelTrack = "Level_";					// The level music, followed by the music theme (from 1).
	private const string k_LevelCompleteTrack = "LevelComplete";	// The level complete music.

	private static MusicManager _instance;			// The singleton instance.

	private float mVolume = 1.0f;					// The music volume (0 when muted).
	private string mCurrentTrack;					// The track that plays (null when none).
	private string mNextTrack;						// The track the music fades to (null when none).
	private bool mFading;							// Whether the music fades to mNextTrack.
	private float mFadeTime;						// The time left of the fade.
	private string mLevelTrack;						// The level music, while a level plays.
	private Stack<string> mInterrupts = new Stack<string>();	// The tracks that interrupt the level music.

	/// <summary>
	/// The singleton Music Manager.
	/// </summary>
	public static MusicManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new MusicManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Starts the manager with no music.
	/// </summary>
	public void Initialize()
	{
		mCurrentTrack = null;
		mNextTrack = null;
		mFading = false;
		mLevelTrack = null;
		mInterrupts.Clear();
	}

	/// <summary>
	/// Moves the fade on; the next track plays once the fade is over.
	/// </summary>
	public void Update()
	{
		if (!mFading)
		{
			return;
		}

		mFadeTime -= Time.deltaTime;
		if (mFadeTime <= 0.0f)
		{
			mFading = false;
			mCurrentTrack = mNextTrack;
			mNextTrack = null;
		}
	}

	/// <summary>
	/// Sets the music volume (0 mutes it).
	/// </summary>
	public void SetVolume(float volume)
	{
		mVolume = volume;
	}

	/// <summary>
	/// Fades to the map music; the level is over.
	/// </summary>
	public void StartMapMusic(float fadeTime)
	{
		mLevelTrack = null;
		mInterrupts.Clear();
		FadeTo(k_MapTrack, fadeTime);
	}

	/// <summary>
	/// Fades to the level music of the player's music theme.
	/// </summary>
	public void StartLevelMusic(float fadeTime)
	{
		mLevelTrack = k_LevelTrack + (Game.Instance.MusicTheme + 1);
		mInterrupts.Clear();
		FadeTo(mLevelTrack, fadeTime);
	}

	/// <summary>
	/// Interrupts the level music with a track.
	/// </summary>
	public void InterruptLevelMusic(string track, float fadeTime = 0.0f)
	{
		mInterrupts.Push(track);
		FadeTo(track, fadeTime);
	}

	/// <summary>
	/// Ends the last interruption and goes back to the music before it.
	/// </summary>
	public void ResumeLevelMusic(float fadeTime = 0.0f)
	{
		if (mInterrupts.Count > 0)
		{
			mInterrupts.Pop();
		}
		FadeTo(mInterrupts.Count > 0 ? mInterrupts.Peek() : mLevelTrack, fadeTime);
	}

	/// <summary>
	/// Clears the interruptions and plays the level complete music.
	/// </summary>
	public void LevelCompleteBegin()
	{
		mInterrupts.Clear();
		FadeTo(k_LevelCompleteTrack, 0.0f);
	}

	/// <summary>
	/// Stops the level complete music.
	/// </summary>
	public void LevelCompleteEnd()
	{
		mLevelTrack = null;
		FadeTo(null, 0.0f);
	}

	private void FadeTo(string track, float fadeTime)
	{
		if (fadeTime <= 0.0f)
		{
			mFading = false;
			mNextTrack = null;
			mCurrentTrack = track;
			return;
		}

		mFading = true;
		mFadeTime = fadeTime;
		mNextTrack = track;
	}
}
