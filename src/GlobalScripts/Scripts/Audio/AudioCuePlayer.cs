/*
 * Plays the cue named mAudioCue through AudioManager on this object and keeps the returned id. An
 * id of -1 means no cue is tracked, so Stop does nothing and IsPlaying returns false until Play
 * has run.
 */
using UnityEngine;

[AddComponentMenu("Audio/Play Audio Cue")]
public class AudioCuePlayer : MonoBehaviour {
	public string mAudioCue;
	int mCueId = -1;
	
	public void Play() {
		mCueId = AudioManager.Instance.PlayCue(mAudioCue, 0, gameObject, true);
	}
	
	public void Stop() {
		if (mCueId != -1) {
			AudioManager.Instance.StopCue(mCueId);
		    mCueId = -1;
		}	
	}
	
	public bool IsPlaying() {
		if (mCueId != -1) {
			return AudioManager.Instance.IsCuePlaying(mCueId);
		}
		return false;
	}
}
