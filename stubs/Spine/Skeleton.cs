// Stand-in for the Spine runtime (spine-csharp): Spine.Skeleton, the posed instance of a skeleton, with its Slots, and
// Spine.Slot (a slot's name, colour alpha and visibility). A skeleton's slots come from its skeleton data, which is not
// part of this build, so a skeleton here has none.
using System.Collections.Generic;

namespace Spine
{
	public class Skeleton
	{
		private readonly List<Slot> mSlots = new List<Slot>();

		/// <summary>The skeleton's slots, in draw order of the setup pose.</summary>
		public List<Slot> Slots
		{
			get { return mSlots; }
		}
	}

	public class Slot
	{
		private readonly string mName;

		/// <summary>The alpha of the slot's colour.</summary>
		public float a = 1f;

		/// <summary>Whether the slot's attachment is drawn.</summary>
		public bool visible = true;

		public Slot(string name)
		{
			mName = name;
		}

		public override string ToString()
		{
			return mName;
		}
	}
}
