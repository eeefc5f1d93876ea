using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A composition of sequences that play side by side; OnComplete is called once all of them are done.
/// </summary>
public class TweenComp
{
	private string mName;
	private List<TweenSequence> mSequences = new List<TweenSequence>();
	private bool mComplete = false;

	/// <summary>
	/// Called once every sequence of the composition has completed.
	/// </summary>
	public Action OnComplete;

	public string Name { get { return mName; } }

	public TweenComp(string name)
	{
		mName = name;
	}

	/// <summary>
	/// Adds a sequence on a target, which starts after delay when the composition plays.
	/// </summary>
	public TweenSequence AddSequence(GameObject target, Action onComplete = null, float delay = 0f)
	{
		TweenSequence sequence = new TweenSequence(mName, target, onComplete, delay, this);
		mSequences.Add(sequence);
		return sequence;
	}

	/// <summary>
	/// Plays every sequence.
	/// </summary>
	public void Play()
	{
		if (mSequences.Count == 0)
		{
			Completed();
			return;
		}

		List<TweenSequence> sequences = new List<TweenSequence>(mSequences);
		for (int i = 0; i < sequences.Count; i++)
		{
			sequences[i].Play();
		}
	}

	/// <summary>
	/// Stops every sequence where it is, with no callbacks.
	/// </summary>
	public void Stop()
	{
		for (int i = 0; i < mSequences.Count; i++)
		{
			mSequences[i].ForceKill();
		}
	}

	/// <summary>
	/// Kills the composition: its sequences stop where they are, with no callbacks.
	/// </summary>
	public void Kill()
	{
		Stop();
	}

	internal void SequenceComplete(TweenSequence sequence)
	{
		for (int i = 0; i < mSequences.Count; i++)
		{
			if (!mSequences[i].IsComplete)
			{
				return;
			}
		}

		Completed();
	}

	private void Completed()
	{
		if (mComplete)
		{
			return;
		}

		mComplete = true;
		if (OnComplete != null)
		{
			OnComplete();
		}
	}
}
