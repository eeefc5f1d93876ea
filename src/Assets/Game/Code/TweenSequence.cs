using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clips played one after another on a target object, after a delay, and a callback when the last one is done.
/// A sequence can ping-pong (play its clips forward, then backward), be wrapped up (jump to its end) or killed.
/// It dies quietly if its target is destroyed.
/// </summary>
public class TweenSequence
{
	private string mName;
	private GameObject mTarget;
	private bool mHasTarget;
	private Action mOnComplete;
	private float mDelay;
	private TweenComp mComp;
	private List<Tween> mClips = new List<Tween>();

	private bool mPlaying = false;
	private bool mComplete = false;
	private bool mKilled = false;
	private float mWaited;
	private int mIndex;
	private bool mBackward;
	private int mPingPong;
	private int mPass;
	private bool mHasPivotScale = false;
	private Vector3 mPivotScale;

	public string Name { get { return mName; } }

	/// <summary>
	/// True once the sequence has played to its end.
	/// </summary>
	public bool IsComplete { get { return mComplete; } }

	public TweenSequence(string name, GameObject target, Action onComplete, float delay, TweenComp comp)
	{
		mName = name;
		mTarget = target;
		mHasTarget = !ReferenceEquals(target, null);
		mOnComplete = onComplete;
		mDelay = delay;
		mComp = comp;
	}

	/// <summary>
	/// Adds a clip after the others.
	/// </summary>
	public TweenSequence AddClip(Tween clip)
	{
		mClips.Add(clip);
		return this;
	}

	/// <summary>
	/// Starts playing (once).
	/// </summary>
	public void Play()
	{
		if (mPlaying || mComplete || mKilled)
		{
			return;
		}

		mPlaying = true;
		mWaited = 0f;
		mPass = 0;
		mBackward = false;
		mIndex = 0;
		EnterClip();
		Tween.Run(this);
	}

	public void SetOnComplete(Action onComplete)
	{
		mOnComplete = onComplete;
	}

	/// <summary>
	/// Plays the clips forward and back again count times.
	/// </summary>
	public void PingPong(int count)
	{
		mPingPong = count;
	}

	/// <summary>
	/// Stops the sequence where it is, with no callbacks.
	/// </summary>
	public void ForceKill()
	{
		mKilled = true;
		mPlaying = false;
	}

	/// <summary>
	/// Ends the sequence now: no more ping-pongs, the clip under way and the ones after it jump to their ends, and the
	/// callbacks run.
	/// </summary>
	public void WrapUp()
	{
		if (mComplete || mKilled)
		{
			return;
		}

		if (mHasTarget && mTarget == null)
		{
			ForceKill();
			return;
		}

		if (!mPlaying)
		{
			mIndex = 0;
			mBackward = false;
			EnterClip();
		}

		while (mIndex >= 0 && mIndex < mClips.Count)
		{
			mClips[mIndex].Finish();
			mIndex += mBackward ? -1 : 1;
			EnterClip();
		}

		Complete();
	}

	/// <summary>
	/// The reference scale for clips that scale about a pivot: the scale the first of them starts from.
	/// </summary>
	internal Vector3 PivotScale(Vector3 scale)
	{
		if (!mHasPivotScale)
		{
			mHasPivotScale = true;
			mPivotScale = scale;
		}
		return mPivotScale;
	}

	/// <summary>
	/// Plays on by deltaTime. Returns false once the sequence is over.
	/// </summary>
	internal bool Step(float deltaTime)
	{
		if (mKilled || mComplete)
		{
			return false;
		}

		if (mHasTarget && mTarget == null)
		{
			ForceKill();
			return false;
		}

		if (mWaited < mDelay)
		{
			mWaited += deltaTime;
			if (mWaited < mDelay)
			{
				return true;
			}
			deltaTime = mWaited - mDelay;
		}

		int passes = mPingPong > 0 ? mPingPong * 2 : 1;
		while (true)
		{
			if (mIndex < 0 || mIndex >= mClips.Count)
			{
				mPass++;
				if (mPass >= passes || mClips.Count == 0)
				{
					Complete();
					return false;
				}

				mBackward = !mBackward;
				mIndex = mBackward ? mClips.Count - 1 : 0;
				EnterClip();
				continue;
			}

			float left = mClips[mIndex].Advance(deltaTime);
			if (mKilled || mComplete)
			{
				return false;
			}
			if (left < 0f)
			{
				return true;
			}

			deltaTime = left;
			mIndex += mBackward ? -1 : 1;
			EnterClip();
		}
	}

	private void EnterClip()
	{
		if (mIndex >= 0 && mIndex < mClips.Count)
		{
			mClips[mIndex].Enter(mTarget, this, mBackward);
		}
	}

	private void Complete()
	{
		mComplete = true;
		mPlaying = false;

		if (mOnComplete != null)
		{
			mOnComplete();
		}

		if (mComp != null)
		{
			mComp.SequenceComplete(this);
		}
	}
}
