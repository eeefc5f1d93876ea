/// <summary>
/// The kind of a map marker (ProgressPoint.Type, BaseMapMarker.MarkerType): MapManager places a level, progress (slice goal), intro (themed slice), portal or gift marker for it.
/// </summary>
public enum MapMarkerType
{
	Level,
	Progress,
	Intro,
	Portal,
	Gift
}
