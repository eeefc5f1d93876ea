/// <summary>
/// Slice complete sequence: the envelope of the chosen theme opens and its letter comes out while the others
/// leave and the wheel goes away; then the choice is sent to the server and the slice's reward is given.
/// </summary>
public class SelectEnvelopeAction : BaseAction
{
	private ProgressPoint mMarker;
	private ProgressWheelControl mWheel;
	private ThemeSelectionController mDialog;

	public SelectEnvelopeAction(ProgressPoint markerData, ProgressWheelControl wheel)
	{
		mMarker = markerData;
		mWheel = wheel;
	}

	public override bool CanStart()
	{
		return true;
	}

	public override bool Start()
	{
		mDialog = DialogManager.Instance.GetDialog<ThemeSelectionController>("ThemeSelectionDialog");

		mDialog.HideGifts();
		mDialog.ShowSelected();
		mWheel.MainWheel.SetActive(false);

		Logger.Log("Theme " + mDialog.mSelectedTheme + " chosen for Pie: " + mMarker.Pie + " Slice: " + mMarker.Slice, 1, LogTag.Progress);

		Wait.For(2.0f, Finish);

		return true;
	}

	private void Finish()
	{
		mDialog.FinishSelectTheme();
		End();
	}
}
