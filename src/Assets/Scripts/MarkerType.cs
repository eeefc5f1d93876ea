/// <summary>
/// The older names of the map marker kinds, still written by Game and the chapter navigator; they are the
/// values of MapMarkerType, so that a ProgressPoint's Type compares with them.
/// </summary>
public static class MarkerType
{
	public const MapMarkerType Level = MapMarkerType.Level;
	public const MapMarkerType LevelMarker = MapMarkerType.Level;
}
