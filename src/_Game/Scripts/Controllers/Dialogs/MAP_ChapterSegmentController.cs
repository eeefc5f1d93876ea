/*
 * Shows one chapter's segment on the map menu: a level-range label, earned-of-possible stars and a
 * portal object held over a marker. SetData(int) reads the chapter's levels, fills the labels
 * after a zero-second wait, then creates the portal, which LateUpdate repositions every frame.
 * GoToChapter closes the parent menu and then moves to the chapter on the map.
 */
using UnityEngine;
using UnityEngine.UI;

public class MAP_ChapterSegmentController : DialogController
{
	public Text StarText;
	public Text LevelRange;
	public Text LevelRangeBack;
	public Image Fade;
	public GameObject PosMarker;

	int mPie;
	int mSlice;
	int mChapter;

	GameObject mPortal;
	
	public override bool Initialize(string name)
	{
		//do any additional initialization here
		//don't call base.Init() until after your custom stuff. That calls the Init() event which should be the last to fire
		base.Initialize(name);

		return true;
	}
	
	public override void Terminate()
	{
		base.Terminate();
	}	

	public void LateUpdate()
	{
		if (mPortal == null || PosMarker == null)
			return;

		// Passing through viewport coordinates puts the portal, seen by the Alert camera, at the
		// marker's screen spot under the UI camera.
		Vector3 viewportPoint = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(PosMarker.transform.position);
		mPortal.transform.position = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(viewportPoint);
	}

	public void SetData(int chapter)
	{
		mChapter = chapter;

		Chapter chap = Game.Instance.ChapterList[mChapter];
		// The first level's pie and slice are kept for the theme check in GoToChapter.
		Game.Instance.Progress.GetPieAndSliceOfLevel(chap.Levels[0], out mPie, out mSlice);

		if (mChapter == 0)
			Fade.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 500);

		int min = Game.Instance.GetUltimateLevelOrder(chap.Levels[0]);

		long potentialMaxOrderLevelId = chap.Levels[chap.Levels.Count-1];

		// Fallback when the last level id is not positive: a first order of 21 with 10 levels
		// gives a maximum of 31.
		int max = min + chap.Levels.Count;
		if (potentialMaxOrderLevelId > 0) {
			max = Game.Instance.GetUltimateLevelOrder(potentialMaxOrderLevelId);
		}

		int stars = 0;
		for (int i=0; i<chap.Levels.Count; ++i) {
			stars += SaveUtils.GetLevelSaveData(chap.Levels[i]).StarCount;
		}

		// The labels are filled one wait later; the check skips this if LevelRange is gone by
		// then.
		Wait.For(0f, delegate() {
			if (LevelRange == null)
				return;
		
			SetLevelRange(min, max);
			// Each level is worth at most three stars, so 10 levels show a total of 30.
			SetStarCount(stars, chap.Levels.Count * 3);
		});

		MakePortal();
	}

	public void SetData(bool last)
	{
		if (last == false) {
			Logger.Log("You're calling this function incorrectly.", 3, LogTag.Dialogs);
			return;
		}

		// Placeholder text for the segment after the last chapter; the back label copies the
		// front.
		StarText.text = "?" + "/" + "?";
		LevelRange.text = "COMING SOON";
		LevelRangeBack.text = LevelRange.text;
	}

	public void MakePortal()
	{
		mPortal = ResourceManager.Create("UIPortalPrefab");
		SceneManager.Instance.MoveToScene(mPortal, "Game");
		mPortal.GetComponent<UIPortalPrefab>().Initialize(mChapter);
	}
	
	public void DestroyPortal()
	{
		if (mPortal == null)
			return;
		
		Destroy (mPortal);
	}
	
	public void GoToChapter()
	{
		if (!Game.Instance.Progress.SliceHasTheme(mPie, mSlice))
			return;
		
		MenuPanelController parent = ((MenuPanelController)ModuleParent.ModuleParent);
		
		// Navigation stops when the menu is missing or locked.
		if (parent == null || parent.Locked)
			return;
		
		// The map transition starts only after the menu has finished closing.
		parent.ForceClose(delegate() {
			Game.Instance.TransitionToPercentOnMap(mChapter, 0);
		});
	}
	
	public void SetAnchoredPosition(Vector2 pos)
	{
		RectTransform rt = gameObject.GetComponent<RectTransform>();
		// Equal min and max anchors pin the segment at one normalized point of its parent.
		rt.anchorMin = pos;
		rt.anchorMax = pos;
	}

	public void SetStarCount(int earned, int total)
	{
		StarText.text = earned.ToString() + "/" + total.ToString();
	}
	
	public void SetLevelRange(int min, int max)
	{
		LevelRange.text = "LEVELS " + min.ToString() + "-" + max.ToString();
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
