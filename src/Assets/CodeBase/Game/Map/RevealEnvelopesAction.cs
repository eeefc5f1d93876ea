/// <summary>
/// Slice complete sequence: shows the theme selection (one envelope per theme, the ones already in the pie
/// closed off) for the slice the progress marker opens; the action ends when the player picks a theme.
/// </summary>
public class RevealEnvelopesAction : BaseAction
{
	private ProgressPoint mMarker;

	public RevealEnvelopesAction(ProgressPoint markerData)
	{
		mMarker = markerData;
	}

	public override bool CanStart()
	{
		return true;
	}

	public override bool Start()
	{
		ThemeSelectionController dialog = (ThemeSelectionController)DialogManager.Instance.Show("ThemeSelectionDialog");
		dialog.SetData(mMarker.Pie, mMarker.Slice, mMarker.Theme, End);

		return true;
	}
}
