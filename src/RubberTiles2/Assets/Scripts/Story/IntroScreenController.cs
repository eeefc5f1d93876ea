/*
 * A loading screen that shows a percentage next to an optional title, and later hands off to the
 * map through a screen transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroScreenController : LoadingController {

	public GameObject Preload;
	public Text TextPercent;

	private string mProgressTitle;

	public override void Update() {
		base.Update();
	}
	
	public override bool Initialize(string name) {
		base.Initialize(name);

		Preload.gameObject.SetActive(true);
		
		return true;
	}

	public override void Progress(float i_percent) {
		base.Progress(i_percent);
		// The cast truncates: with title "Loading", 0.456 shows "Loading 45%".
		TextPercent.text = mProgressTitle + ((int)(i_percent * 100.0f)).ToString() + "%";
	}

	public override void Terminate() {
		base.Terminate();
	}

	public override void Enter() {
		base.Enter();
		Entered();
	}

	public override void Exit(bool terminate) {
		base.Exit(terminate);
		Exited();
	}
	
	public override void SetText(string i_title) {
		mProgressTitle = i_title;
		if (!string.IsNullOrEmpty(i_title)) {
			// The trailing space separates the title from the percentage; a null or empty title
			// leaves the text as just "45%".
			mProgressTitle += " ";
		}
	}
	
	public void AllowInteractible() {
		// The callback removes this intro dialog, tying its teardown to the transition's callback.
		var sc = DialogManager.Instance.Show("ScreenTransition", () => {
			DialogManager.Instance.Remove("IntroScreenDialog");
		}) as ScreenTransitionController;
		if (sc != null) {
			// The next state is set only when the shown dialog is a ScreenTransitionController.
			sc.SetNextState(ScreenTransitionController.NextState.MapFromTitle);
		}
	}
}
