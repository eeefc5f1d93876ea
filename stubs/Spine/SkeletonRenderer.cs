// Stand-in for the Spine Unity runtime (spine-unity): Spine.Unity.SkeletonRenderer, the component that builds a
// skeleton instance when it wakes (Awake calls Reset) and keeps it. Nothing is drawn.
using System;
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour
	{
		/// <summary>True once the skeleton is built (at Awake, or by Reset).</summary>
		[NonSerialized] protected bool valid;

		[NonSerialized] protected Skeleton skeleton;

		/// <summary>The skeleton instance, or null before the component woke.</summary>
		public Skeleton Skeleton
		{
			get { return skeleton; }
		}

		/// <summary>Builds the skeleton anew, in its setup pose.</summary>
		public virtual void Reset()
		{
			skeleton = new Skeleton();
			valid = true;
		}

		public virtual void Awake()
		{
			Reset();
		}
	}
}
