// Stand-in for the Spine runtime (spine-csharp, the 3.x era of the (state, trackIndex) delegates): Spine.AnimationState,
// which plays animations on tracks over time and raises Start, End, Complete and Event as the runtime does, and
// Spine.Event / Spine.EventData, the keyed events it hands to Event. The skeleton data (each animation's length and
// keyed events) is not part of this build: every animation lasts AnimationDuration seconds and has no keyed events.
using System.Collections.Generic;

namespace Spine
{
	public class AnimationState
	{
		/// <summary>The length in seconds of every animation (the skeleton data with the real lengths is not here).</summary>
		internal const float AnimationDuration = 1f;

		public delegate void StartEndDelegate(AnimationState state, int trackIndex);

		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		/// <summary>An animation set on a track.</summary>
		private class TrackEntry
		{
			public string Name;
			public bool Loop;
			public float Time;
			public float LastTime = -1f;
			public float EndTime;
		}

		private readonly List<TrackEntry> mTracks = new List<TrackEntry>();

		/// <summary>An animation was set on a track.</summary>
		public event StartEndDelegate Start;

		/// <summary>A track's animation was replaced or cleared (a non-looping one is cleared the update after it completes).</summary>
		public event StartEndDelegate End;

		/// <summary>A keyed event of the playing animation was passed.</summary>
		public event EventDelegate Event;

		/// <summary>The animation reached its end, or the end of a loop.</summary>
		public event CompleteDelegate Complete;

		/// <summary>Sets the animation of a track, ending the one there.</summary>
		internal void SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = new TrackEntry();
			entry.Name = animationName;
			entry.Loop = loop;
			entry.Time = 0f;
			entry.EndTime = AnimationDuration;

			TrackEntry current = ExpandToIndex(trackIndex);
			if (current != null)
			{
				if (End != null)
				{
					End(this, trackIndex);
				}
			}
			mTracks[trackIndex] = entry;
			if (Start != null)
			{
				Start(this, trackIndex);
			}
		}

		/// <summary>Ends and removes the animation of a track.</summary>
		internal void ClearTrack(int trackIndex)
		{
			if (trackIndex >= mTracks.Count)
			{
				return;
			}
			TrackEntry current = mTracks[trackIndex];
			if (current == null)
			{
				return;
			}
			if (End != null)
			{
				End(this, trackIndex);
			}
			mTracks[trackIndex] = null;
		}

		/// <summary>The name of the animation playing on a track, or null.</summary>
		internal string GetCurrentName(int trackIndex)
		{
			if (trackIndex >= mTracks.Count || mTracks[trackIndex] == null)
			{
				return null;
			}
			return mTracks[trackIndex].Name;
		}

		/// <summary>Moves a track's animation to a time, as a seek: the span skipped raises nothing.</summary>
		internal void SetTime(int trackIndex, float time)
		{
			TrackEntry current = mTracks[trackIndex];
			current.Time = time;
			current.LastTime = time;
		}

		/// <summary>Advances every track: Complete at the end of an animation or loop, End once a non-looping one is done.</summary>
		internal void Update(float delta)
		{
			for (int i = 0; i < mTracks.Count; i++)
			{
				TrackEntry current = mTracks[i];
				if (current == null)
				{
					continue;
				}
				float time = current.Time + delta;
				float endTime = current.EndTime;
				current.Time = time;

				bool completed = current.Loop
					? (current.LastTime % endTime > time % endTime)
					: (current.LastTime < endTime && time >= endTime);
				if (completed)
				{
					int count = (int)(time / endTime);
					if (Complete != null)
					{
						Complete(this, i, count);
					}
				}

				if (!current.Loop && current.LastTime >= current.EndTime)
				{
					ClearTrack(i);
				}
			}
		}

		/// <summary>Poses the skeleton at each track's time: passes the keyed events between the last time and now (the
		/// animations here have none) and moves the last time on.</summary>
		internal void Apply()
		{
			for (int i = 0; i < mTracks.Count; i++)
			{
				TrackEntry current = mTracks[i];
				if (current == null)
				{
					continue;
				}
				current.LastTime = current.Time;
			}
		}

		private TrackEntry ExpandToIndex(int index)
		{
			while (mTracks.Count <= index)
			{
				mTracks.Add(null);
			}
			return mTracks[index];
		}
	}

	/// <summary>A keyed event fired by an animation.</summary>
	public class Event
	{
		private readonly EventData mData;

		public Event(EventData data)
		{
			mData = data;
		}

		public EventData Data
		{
			get { return mData; }
		}
	}

	/// <summary>The setup data of a keyed event.</summary>
	public class EventData
	{
		public string name;

		public EventData(string name)
		{
			this.name = name;
		}
	}
}
