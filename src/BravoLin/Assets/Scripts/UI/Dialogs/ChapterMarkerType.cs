/// <summary>
/// The chapter editor's names of the map marker kinds; they are the values of MapMarkerType, so that a
/// thumbnail's or a ProgressPoint's marker type compares with them.
/// </summary>
public static class ChapterMarkerType
{
	public const MapMarkerType LEVEL = MapMarkerType.Level;
}
