// Stand-in for the Spine Unity runtime (spine-unity): SkeletonAnimation, the component that plays a skeleton's
// AnimationName over time on its AnimationState (track 0), advancing it each Update by Time.deltaTime * timeScale, so
// that the state raises Start, Complete, End (and keyed Events) as the runtime does. Nothing is drawn.
// The older runtime had SkeletonAnimation in the global namespace, the newer in Spine.Unity; the game uses both names.
// The global class holds the behaviour and Spine.Unity.SkeletonAnimation derives from it, so that a component of
// either class answers to GetComponent<SkeletonAnimation>() in every file.
using System;
using UnityEngine;

public class SkeletonAnimation : Spine.Unity.SkeletonRenderer
{
	/// <summary>The speed at which the animation plays (0 holds it).</summary>
	public float timeScale = 1f;

	/// <summary>Whether an animation set by AnimationName loops.</summary>
	public bool loop;

	/// <summary>The state that plays the animations and raises their events; made anew by Reset.</summary>
	[NonSerialized] public Spine.AnimationState state;

	[SerializeField] private string _animationName;

	/// <summary>The animation playing on track 0. Setting a new name starts it (with the current loop setting);
	/// setting the same name again does nothing; an empty name clears the track.</summary>
	public string AnimationName
	{
		get
		{
			if (!valid)
			{
				Debug.LogWarning("You tried access AnimationName but the SkeletonAnimation was not valid. Try checking your Skeleton Data for errors.");
				return null;
			}
			return state.GetCurrentName(0);
		}
		set
		{
			if (_animationName == value)
			{
				return;
			}
			_animationName = value;
			if (!valid)
			{
				Debug.LogWarning("You tried to change AnimationName but the SkeletonAnimation was not valid. Try checking your Skeleton Data for errors.");
				return;
			}
			if (string.IsNullOrEmpty(value))
			{
				state.ClearTrack(0);
			}
			else
			{
				state.SetAnimation(0, value, loop);
			}
		}
	}

	/// <summary>Builds the skeleton and a new state (the old state's listeners are dropped) and starts AnimationName.</summary>
	public override void Reset()
	{
		base.Reset();
		state = new Spine.AnimationState();
		if (!string.IsNullOrEmpty(_animationName))
		{
			state.SetAnimation(0, _animationName, loop);
			Advance(0f);
		}
	}

	/// <summary>Moves the animation on track 0 to the given time.</summary>
	public void SetTime(float time)
	{
		state.SetTime(0, time);
		Advance(0f);
	}

	public virtual void Update()
	{
		Advance(Time.deltaTime);
	}

	private void Advance(float deltaTime)
	{
		if (!valid)
		{
			return;
		}
		deltaTime *= timeScale;
		state.Update(deltaTime);
		state.Apply();
	}
}

namespace Spine.Unity
{
	public class SkeletonAnimation : global::SkeletonAnimation
	{
	}
}
