/// <summary>
/// The editor module for the drop settings of one special tile type (in BoardSettings and LevelObjectives): the
/// colour tile's settings (whether it drops, its weight), and how many in all and at once, the move and tile
/// intervals, and whether the drop stops once the objective is met.
/// </summary>
public class SpecialTileSettingsController : GameTileSettingsController
{
	public int Max { get; set; }
	public int MaxAtOnce { get; set; }
	public int GrossMovesInterval { get; set; }
	public int NetMovesInterval { get; set; }
	public int GrossTilesInterval { get; set; }
	public int NetTilesInterval { get; set; }

	public bool ObjectiveStopDrop { get; set; }

	public void ToggleObjectiveStopDrop()
	{
		ObjectiveStopDrop = !ObjectiveStopDrop;
	}
}
