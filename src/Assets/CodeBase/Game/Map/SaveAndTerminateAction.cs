/// <summary>
/// Slice complete sequence, last step: saves the chosen theme (which completes the slice before), ends the
/// sequence and takes its objects down, then puts the map right: the progress marker becomes the slice's intro
/// marker, the slice's levels take the theme, the next progress marker becomes the goal, and the intro reveal
/// plays with the map in its Intro state.
/// </summary>
public class SaveAndTerminateAction : BaseAction
{
	private ProgressWheelControl mWheel;
	private ProgressPoint mMarker;

	public SaveAndTerminateAction(ProgressWheelControl wheel, ProgressPoint markerData)
	{
		mWheel = wheel;
		mMarker = markerData;
	}

	public override bool CanStart()
	{
		return true;
	}

	public override bool Start()
	{
		MapManager map = Game.Instance.CurrentMapManager;
		ProgressSequencer sequence = map.ProgressSequence;
		LifeFocusType theme = sequence.NewSelectedTheme;
		int pie = mMarker.Pie;
		int slice = mMarker.Slice;

		Game.Instance.Progress.SaveThemeProgress(pie, slice, theme, true);

		int nextPie = ( slice + 1 < ProgressManager.SlicesPerPie ) ? pie : pie + 1;
		int nextSlice = ( slice + 1 < ProgressManager.SlicesPerPie ) ? slice + 1 : 0;

		// The sequence's actions live on the wheel: finish this one before the wheel goes.
		End();

		mWheel.gameObject.SetActive(false);
		sequence.DestroyObjects();

		map.CompleteProgressMarker(pie, slice, theme);
		map.SetThemeOnLevels(Game.Instance.Progress.GetLevelsInProgressPack(pie, slice), theme);
		map.CreateNewProgressMarker(nextPie, nextSlice, theme, sequence.NewCompletedMarker);
		// The new goal marker is placed hidden, like every marker: it comes up in its place.
		map.GetMarkerInChapter(map.ProgressSequence.MarkerData).Show(0.5f, 0.0f);

		map.Intro();
		map.FinishRevealIntroCard(pie, theme);

		return true;
	}
}
