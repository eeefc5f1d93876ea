/// <summary>
/// Describes where a map transition should go: the no-argument form sets Current, and each other
/// constructor fills only a level id, a pie and slice pair, or a percent, leaving the other fields
/// at their defaults.
/// </summary>
public class MapTransitionDestination
{
	public bool Current;
	public long LevelId;
	public int Pie;
	public int Slice;
	public float Percent;

	public MapTransitionDestination ()
	{
		Current = true;
	}

	public MapTransitionDestination (long id)
	{
		LevelId = id;
	}

	public MapTransitionDestination (int pie, int slice)
	{
		Pie = pie;
		Slice = slice;
	}

	public MapTransitionDestination (float percent)
	{
		Percent = percent;
	}
}
