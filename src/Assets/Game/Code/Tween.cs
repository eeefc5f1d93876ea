using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A timed animation clip that a TweenSequence plays on its target: a move, a scale, a rotation, a hold, a shake, or a
/// callback with the eased progress (0 to 1) for anything else (alpha, colours, values). Clips run on an ease curve
/// after their own delay, can ping-pong, and call back when they start and complete.
/// The static side makes the clips, the sequences (clips one after another on one object) and the compositions
/// (sequences side by side), and steps every playing sequence each frame.
/// Moves are applied as changes to the position, so that sequences moving the same object at once add up.
/// </summary>
public class Tween
{
	private enum ClipType
	{
		MoveTo,
		LocalMoveTo,
		UIMoveBy,
		ScaleTo,
		RotateTo,
		OnUpdate,
		Hold,
		Shake
	}

	/// <summary>
	/// Steps the playing sequences each frame.
	/// </summary>
	private class Updater : MonoBehaviour
	{
		void Update()
		{
			Tween.UpdateAll(Time.deltaTime);
		}
	}

	private static Updater sUpdater;
	private static List<TweenSequence> sPlaying = new List<TweenSequence>();

	private ClipType mType;
	private Vector3 mValue;
	private float mTime;
	private EaseType mEase = EaseType.Linear;
	private float mDelay;
	private bool mRelative;
	private Action<float> mUpdate;
	private RectTransform mRect;
	private Action mOnStart;
	private Action mOnComplete;
	private int mPingPong;

	private bool mHasPivot;
	private Vector3 mPivot;
	private bool mPivotLocal;

	private float mFrequency;
	private Vector2 mMagnitude;
	private float mFalloff;

	private GameObject mTarget;
	private TweenSequence mSequence;
	private bool mStarted;
	private bool mBackward;
	private float mWaited;
	private float mPassTime;
	private int mPass;
	private Vector3 mFrom;
	private Vector3 mTo;
	private Vector3 mApplied;
	private Vector3 mPivotScale;
	private Vector3 mPivotApplied;

	private Tween(ClipType type, float time, EaseType ease, float delay)
	{
		mType = type;
		mTime = time;
		mEase = ease;
		mDelay = delay;
	}

	#region Clips
	/// <summary>
	/// Moves the object to a world position (or by it, when relative).
	/// </summary>
	public static Tween MoveTo(Vector3 position, float time, EaseType ease = EaseType.Linear, float delay = 0f, bool relative = false)
	{
		Tween clip = new Tween(ClipType.MoveTo, time, ease, delay);
		clip.mValue = position;
		clip.mRelative = relative;
		return clip;
	}

	/// <summary>
	/// Moves the object to a position in its parent's space.
	/// </summary>
	public static Tween LocalMoveTo(Vector3 position, float time, EaseType ease = EaseType.Linear, float delay = 0f)
	{
		Tween clip = new Tween(ClipType.LocalMoveTo, time, ease, delay);
		clip.mValue = position;
		return clip;
	}

	/// <summary>
	/// Moves a UI element's anchored position by an amount.
	/// </summary>
	public static Tween UIMoveBy(RectTransform rect, Vector3 amount, float time, EaseType ease = EaseType.Linear)
	{
		Tween clip = new Tween(ClipType.UIMoveBy, time, ease, 0f);
		clip.mRect = rect;
		clip.mValue = amount;
		return clip;
	}

	/// <summary>
	/// Scales the object to a local scale.
	/// </summary>
	public static Tween ScaleTo(Vector3 scale, float time, EaseType ease = EaseType.Linear, float delay = 0f)
	{
		Tween clip = new Tween(ClipType.ScaleTo, time, ease, delay);
		clip.mValue = scale;
		return clip;
	}

	/// <summary>
	/// Turns the object to local euler angles (the angles run the whole way, so -360 is a full turn).
	/// </summary>
	public static Tween RotateTo(Vector3 rotation, float time, EaseType ease = EaseType.Linear, float delay = 0f)
	{
		Tween clip = new Tween(ClipType.RotateTo, time, ease, delay);
		clip.mValue = rotation;
		return clip;
	}

	/// <summary>
	/// Calls update each frame with the eased progress, from 0 to 1.
	/// </summary>
	public static Tween OnUpdate(Action<float> update, float time, EaseType ease = EaseType.Linear, float delay = 0f)
	{
		Tween clip = new Tween(ClipType.OnUpdate, time, ease, delay);
		clip.mUpdate = update;
		return clip;
	}

	/// <summary>
	/// Holds the object for a time: at an offset from where it is when relative, else at a world position.
	/// </summary>
	public static Tween Hold(Vector3 position, float time, bool relative = true)
	{
		Tween clip = new Tween(ClipType.Hold, time, EaseType.Linear, 0f);
		clip.mValue = position;
		clip.mRelative = relative;
		return clip;
	}

	/// <summary>
	/// Shakes the object about where it is, frequency times a second by up to magnitude; falloff changes the size of
	/// the shake over the clip (-1 fades it out to nothing by the end). The object ends where it started.
	/// </summary>
	public static Tween Shake(float frequency, Vector2 magnitude, float time, float falloff = 0f, float delay = 0f)
	{
		Tween clip = new Tween(ClipType.Shake, time, EaseType.Linear, delay);
		clip.mFrequency = frequency;
		clip.mMagnitude = magnitude;
		clip.mFalloff = falloff;
		return clip;
	}

	/// <summary>
	/// Scales about a pivot instead of the object's origin: the pivot is the offset of a point from the object, in its
	/// parent's units at the scale the sequence starts from; that point stays where it is. Local moves the local
	/// position, else the world position.
	/// </summary>
	public Tween RelativeTo(Vector3 pivot, bool local)
	{
		mHasPivot = true;
		mPivot = pivot;
		mPivotLocal = local;
		return this;
	}

	/// <summary>
	/// Calls onStart when the clip starts (after its delay).
	/// </summary>
	public Tween SetOnStart(Action onStart)
	{
		mOnStart = onStart;
		return this;
	}

	/// <summary>
	/// Calls onComplete when the clip has played.
	/// </summary>
	public Tween SetOnComplete(Action onComplete)
	{
		mOnComplete = onComplete;
		return this;
	}

	/// <summary>
	/// Plays the clip there and back again count times.
	/// </summary>
	public Tween PingPong(int count)
	{
		mPingPong = count;
		return this;
	}
	#endregion

	#region Sequences
	/// <summary>
	/// A sequence of clips on a target, played one after another after a delay; onComplete is called at the end.
	/// </summary>
	public static TweenSequence CreateSequence(string name, GameObject target, Action onComplete = null, float delay = 0f)
	{
		return new TweenSequence(name, target, onComplete, delay, null);
	}

	/// <summary>
	/// A composition of sequences played side by side.
	/// </summary>
	public static TweenComp CreateComp(string name)
	{
		return new TweenComp(name);
	}

	/// <summary>
	/// Stops every playing sequence where it is, with no callbacks.
	/// </summary>
	public static void KillAll()
	{
		List<TweenSequence> playing = new List<TweenSequence>(sPlaying);
		sPlaying.Clear();
		for (int i = 0; i < playing.Count; i++)
		{
			playing[i].ForceKill();
		}
	}

	/// <summary>
	/// Starts stepping a sequence each frame.
	/// </summary>
	internal static void Run(TweenSequence sequence)
	{
		if (sUpdater == null)
		{
			GameObject updater = new GameObject("Tween");
			UnityEngine.Object.DontDestroyOnLoad(updater);
			sUpdater = updater.AddComponent<Updater>();
		}

		if (!sPlaying.Contains(sequence))
		{
			sPlaying.Add(sequence);
		}
	}

	private static void UpdateAll(float deltaTime)
	{
		List<TweenSequence> playing = new List<TweenSequence>(sPlaying);
		for (int i = 0; i < playing.Count; i++)
		{
			if (!playing[i].Step(deltaTime))
			{
				sPlaying.Remove(playing[i]);
			}
		}
	}
	#endregion

	#region Playing
	/// <summary>
	/// The sequence comes to this clip, forward or backward (a ping-pong of the sequence).
	/// </summary>
	internal void Enter(GameObject target, TweenSequence sequence, bool backward)
	{
		mTarget = target;
		mSequence = sequence;
		mBackward = backward;
		mWaited = 0f;
		mPassTime = 0f;
		mPass = 0;
	}

	/// <summary>
	/// Plays the clip on by deltaTime. Returns the time left over once the clip is done, or -1 while it plays.
	/// </summary>
	internal float Advance(float deltaTime)
	{
		if (mWaited < mDelay)
		{
			mWaited += deltaTime;
			if (mWaited < mDelay)
			{
				return -1f;
			}
			deltaTime = mWaited - mDelay;
		}

		if (!mStarted)
		{
			Begin();
		}

		int passes = mPingPong > 0 ? mPingPong * 2 : 1;
		mPassTime += deltaTime;
		while (mTime <= 0f || mPassTime >= mTime)
		{
			Apply(PassForward() ? 1f : 0f, true);
			mPassTime = mTime <= 0f ? mPassTime : mPassTime - mTime;
			mPass++;
			if (mPass >= passes)
			{
				if (mOnComplete != null)
				{
					mOnComplete();
				}
				return mPassTime;
			}
		}

		float progress = mPassTime / mTime;
		Apply(PassForward() ? progress : 1f - progress, false);
		return -1f;
	}

	/// <summary>
	/// Plays the rest of the clip at once: it ends where its last pass ends.
	/// </summary>
	internal void Finish()
	{
		if (!mStarted)
		{
			Begin();
		}

		int passes = mPingPong > 0 ? mPingPong * 2 : 1;
		mPass = passes - 1;
		Apply(PassForward() ? 1f : 0f, true);
		mPass = passes;
		if (mOnComplete != null)
		{
			mOnComplete();
		}
	}

	private bool PassForward()
	{
		return (mPass % 2 == 0) != mBackward;
	}

	private void Begin()
	{
		mStarted = true;
		Transform t = mTarget == null ? null : mTarget.transform;

		switch (mType)
		{
		case ClipType.MoveTo:
			mFrom = t.position;
			mTo = mRelative ? mFrom + mValue : mValue;
			break;
		case ClipType.LocalMoveTo:
			mFrom = t.localPosition;
			mTo = mValue;
			break;
		case ClipType.ScaleTo:
			mFrom = t.localScale;
			mTo = mValue;
			if (mHasPivot)
			{
				mPivotScale = mSequence.PivotScale(mFrom);
				mPivotApplied = PivotOffset(mFrom);
			}
			break;
		case ClipType.RotateTo:
			mFrom = t.localEulerAngles;
			mTo = mValue;
			break;
		case ClipType.Hold:
			if (mRelative)
			{
				t.position += mValue;
			}
			else
			{
				t.position = mValue;
			}
			break;
		}

		if (mOnStart != null)
		{
			mOnStart();
		}
	}

	/// <summary>
	/// Sets the clip's value at a point of its way (0 to 1); last is the end of a pass.
	/// </summary>
	private void Apply(float progress, bool last)
	{
		float eased = last ? progress : Easing.EaseFunction(mEase)(0f, 1f, progress);
		Transform t = mTarget == null ? null : mTarget.transform;
		Vector3 offset;

		switch (mType)
		{
		case ClipType.MoveTo:
			offset = (mTo - mFrom) * eased;
			t.position += offset - mApplied;
			mApplied = offset;
			break;
		case ClipType.LocalMoveTo:
			offset = (mTo - mFrom) * eased;
			t.localPosition += offset - mApplied;
			mApplied = offset;
			break;
		case ClipType.UIMoveBy:
			offset = mValue * eased;
			mRect.anchoredPosition += (Vector2)(offset - mApplied);
			mApplied = offset;
			break;
		case ClipType.ScaleTo:
			Vector3 scale = Vector3.LerpUnclamped(mFrom, mTo, eased);
			t.localScale = scale;
			if (mHasPivot)
			{
				offset = PivotOffset(scale);
				if (mPivotLocal)
				{
					t.localPosition += offset - mPivotApplied;
				}
				else
				{
					t.position += offset - mPivotApplied;
				}
				mPivotApplied = offset;
			}
			break;
		case ClipType.RotateTo:
			t.localEulerAngles = Vector3.LerpUnclamped(mFrom, mTo, eased);
			break;
		case ClipType.OnUpdate:
			mUpdate(eased);
			break;
		case ClipType.Shake:
			float seconds = mPassTime;
			float size = last ? 0f : Mathf.Max(0f, 1f + mFalloff * progress);
			float angle = 2f * Mathf.PI * mFrequency * seconds;
			offset = new Vector3(Mathf.Sin(angle) * mMagnitude.x, Mathf.Sin(angle * 1.3f) * mMagnitude.y, 0f) * size;
			t.localPosition += offset - mApplied;
			mApplied = offset;
			break;
		}
	}

	/// <summary>
	/// How far the object is moved so that the pivot stays put at a scale.
	/// </summary>
	private Vector3 PivotOffset(Vector3 scale)
	{
		return new Vector3(
			mPivotScale.x == 0f ? 0f : mPivot.x * (1f - scale.x / mPivotScale.x),
			mPivotScale.y == 0f ? 0f : mPivot.y * (1f - scale.y / mPivotScale.y),
			mPivotScale.z == 0f ? 0f : mPivot.z * (1f - scale.z / mPivotScale.z));
	}
	#endregion
}
