/*
 * Draws one progress point on the map path. Initialize maps each LifeFocusType to one child
 * object, so SetData must come after it. SetData(pie, slice) turns on the pie icon and theme
 * children for slice 5. For other slices it shows either a tinted completed marker or the goal
 * marker, depending on whether the slice has a theme. SetData(pie) turns on the child for every
 * themed slice. GoToThisSlice closes the menu panel and then moves the map to this slice.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MAP_ProgressPointController : DialogController
{
	public GameObject PieIcon;

	public Image GoalMarker;
	public Image CompletedMarker;

	public GameObject Relationships;
	public GameObject Wellness;
	public GameObject Growth;
	public GameObject Gratitude;
	public GameObject Happiness;
	public GameObject Aspirations;

	int mPie;
	int mSlice;

	LifeFocusType mTheme;

	/// <summary>
	/// Dictionary.Add throws on a repeated key, so Initialize can fill this only once per instance.
	/// </summary>
	Dictionary<LifeFocusType, GameObject> mSlices = new Dictionary<LifeFocusType, GameObject>();
	
	public override bool Initialize(string name)
	{
		base.Initialize(name);

		// Keys and objects are paired as written: Love shows Relationships, Nature shows Growth,
		// Creativity shows Happiness, Spirituality shows Gratitude and Knowledge shows
		// Aspirations.
		mSlices.Add(LifeFocusType.Wellness, Wellness);
		mSlices.Add(LifeFocusType.Love, Relationships);
		mSlices.Add(LifeFocusType.Nature, Growth);
		mSlices.Add(LifeFocusType.Creativity, Happiness);
		mSlices.Add(LifeFocusType.Spirituality, Gratitude);
		mSlices.Add(LifeFocusType.Knowledge, Aspirations);

		return true;
	}
	
	public override void Terminate()
	{
		base.Terminate();
	}	

	public void SetData(int pie, int slice)
	{
		mPie = pie;
		mSlice = slice;

		if (mSlice == 5) {
			PieIcon.SetActive(true);

			// For i below 5 the test is on slice i+1 but the theme read is slice i. If slices 1 to
			// 3 have themes, i = 0 to 2 turn on the themes of slices 0 to 2. Every other i,
			// including 5, goes to the else branch.
			for (int i=0; i<6; i++) {
				if (i <5 && Game.Instance.Progress.SliceHasTheme(pie, i+1)) {
					LifeFocusType theme = Game.Instance.Progress.GetSliceTheme(pie, i);

					if (mSlices.ContainsKey(theme) == false)
						continue;

					mSlices[theme].SetActive(true);
				}
				else {
					// Slice 5's theme is shown only when a next pie exists and its slice 0 already
					// has a theme.
					if (Game.Instance.Progress.Pies.Count > pie+1 && Game.Instance.Progress.SliceHasTheme(pie+1, 0)) {
						LifeFocusType theme = Game.Instance.Progress.GetSliceTheme(pie, 5);

						if (mSlices.ContainsKey(theme) == false)
							continue;

						mSlices[theme].SetActive(true);
					}
				}
			}
		}
		else {
			if (Game.Instance.Progress.SliceHasTheme(mPie, mSlice)) {
				PieIcon.SetActive(false);
				GoalMarker.gameObject.SetActive(false);
				// Only the colour is set here, and the completed marker's active state is left as
				// it was.
				CompletedMarker.color = ColorUtils.GetThemeIconColor(Game.Instance.Progress.GetSliceTheme(mPie, mSlice));
			}
			else {
				PieIcon.SetActive(false);
				GoalMarker.gameObject.SetActive(true);
				CompletedMarker.gameObject.SetActive(false);
			}
		}
	}

	public void SetData(int pie)
	{
		PieIcon.SetActive(true);

		for (int i=0; i<6; i++) {
			if (Game.Instance.Progress.SliceHasTheme(pie, i)) {
				LifeFocusType theme = Game.Instance.Progress.GetSliceTheme(pie, i);
				
				// Themes with no mapped child are skipped rather than causing a
				// KeyNotFoundException.
				if (mSlices.ContainsKey(theme) == false)
					continue;
				
				mSlices[theme].SetActive(true);
			}
		}
	}



	public void GoToThisSlice()
	{
		MenuPanelController parent = ((MenuPanelController)ModuleParent.ModuleParent);

		if (parent == null || parent.Locked)
			return;

		parent.ForceClose(delegate() {
			Game.Instance.TransitionToSliceOnMap(mPie, mSlice);
		});
	}

	// Called once when the dialog is initially entered,
	// but only after the entered anime has played.
	public override void Enter()
	{
		base.Enter();
		Entered();
	}
	
	// Call this to close.
	// You should use the OnExited() event to techtonically close,
	// though. Cleanup should be done there.
	public override void Exit(bool terminate=false)
	{
		base.Exit(terminate);
		Exited();
	}
}
