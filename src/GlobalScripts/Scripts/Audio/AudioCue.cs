/*
 * Asset describing an audio cue: its category, loop count, clip range, fade values and 3D falloff
 * settings, plus a list of clip entries that each hold a name, a volume, a start and an end.
 */
using UnityEngine;
using System;

[Serializable ()]
public class AudioCue : ScriptableObject {
	public enum CueType {
		Effect,
		UI,
		Music,
		PitchEffect
	}
	[Serializable ()]
	public class AudioCueClipDesc {
		[SerializeField]
		public string mClipName = string.Empty;
		[SerializeField]
		public float mVolume = 1f;
		[SerializeField]
		public int mStart;
		[SerializeField]
		public int mEnd;
	};
	
	[SerializeField]
	public CueType mType;
	[SerializeField]
	public int mLoops;
	[SerializeField]
	public int mStartClip = -1;
	[SerializeField]
	public int mEndClip = -1;
	[SerializeField]
	public int mStartFade;
	[SerializeField]
	public int mEndFade;
	[SerializeField]
	public int mCrossFade;
	[SerializeField]
	public AudioCueClipDesc[] mClipDescs;
	[SerializeField]
	public float m3DFalloffDist = 100.0f;
	[SerializeField]
	public float m3DEffect;
	
	/// <summary>
	/// Clips and Name are backed by private fields without SerializeField, so Unity does not save
	/// them with the asset and they hold only what is assigned at runtime.
	/// </summary>
	public AudioClip[] Clips {
		get { return mClips; }
		set { mClips = value; }
	}
	
	public string Name {
		get { return mName; }
		set { mName = value; }
	}

	AudioClip[] mClips;
	string mName;

}
