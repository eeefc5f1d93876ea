using System.Collections.Generic;

/// <summary>
/// The saved state of a slice (the "Slice_&lt;pie&gt;_&lt;slice&gt;" record): the theme chosen for it, whether its piece
/// has been placed in the pie, and the quotes given to its levels. SaveUtils.GetSliceSaveData fills it.
/// </summary>
public class SliceSaveData
{
	public LifeFocusType Theme;
	public bool Complete;
	public List<long> Quotes;
}
