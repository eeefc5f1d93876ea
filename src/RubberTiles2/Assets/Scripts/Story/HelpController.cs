using UnityEngine;

public class HelpController : DialogController {

	public GameObject Cover;
	public GameObject Content;
    public GameObject ExitButton;

	public GameObject ScrollView;
	public GameObject ScrollWindow;

    public SpendPath Path;
    public float OpenTime; //handy for keeping track of how long they spent in here.

	private int mModulePadding = 27; // How large is the padding for each module?

	public override bool Initialize(string name) {
		base.Initialize(name);
		
		// These offsets match the 1000 and 100 that Enter slides back.
		MoveBy(Content, new Vector3(0, -1000, 0));
		MoveBy(ExitButton, new Vector3(0, 100, 0));

		return true;
	}

	public override void Terminate() {
		base.Terminate();
	}

	/// <summary>
	/// Clears the help window and sizes it for its modules.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="successDelegate">Success delegate.</param>
	/// <param name="failDelegate">Fail delegate.</param>
	public void FillStoreContent(StoreItem item, StoreButtonDelegate successDelegate = null, StoreButtonDelegate failDelegate = null) {
		// Clear out the existing window info to start over.
		foreach (Transform t in ScrollWindow.transform) {
			Destroy(t.gameObject);
		}

		// Hand calculate the height using the number of items (add more modules).
		// Win.
		int moduleCount = 1;
		int moduleHeight = 242;
		int scrollHeight = ((moduleCount / 2) * (moduleHeight + mModulePadding)) + mModulePadding; // set it so the spacing is even
		ScrollWindow.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, scrollHeight);
	}

	public override void Enter() {
		base.Enter();
        SlideDown(ExitButton, 100.0f, 0.75f, null, 0.0f);
        SlideUp(Content, 1000.0f, 0.75f, Entered, 0.0f);
        Fade(Cover, 0.0f, 0.75f, 0.75f);

		// The map is locked while help is open, and Exit resumes it.
		if (Game.Instance.CurrentMapManager != null) {
			Game.Instance.CurrentMapManager.Lock();
		}

        OpenTime = Time.time;
	}

	public override void Exit(bool terminate) {
		base.Exit(terminate);
        SlideUp(ExitButton, 100.0f, 0.5f, null, 0.0f);
        SlideDown(Content, 1000.0f, 0.5f, Exited, 0.0f);
        Fade(Cover, 0.75f, 0.0f, 0.5f);

		if (Game.Instance.CurrentMapManager != null) {
			Game.Instance.CurrentMapManager.Resume();
		}
	}

	public void CloseHelp() {
		// Unlike the gem store, closing help logs no telemetry and fires no callbacks.
		DialogManager.Instance.Remove("HelpDialog");
	}
}
