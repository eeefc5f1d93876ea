using UnityEngine;

public class GuessUnavailableController : DialogController {

	public string Message {
		get {
			return "Fill the Guess Button by collecting Tiles";
		}
	}

	private int SlideAmount = 400;

	public override bool Initialize(string name) {
		base.Initialize(name);
		// This starts SlideAmount below its place, scaled by UIScale, and Enter slides it up by
		// the same amount.
		gameObject.transform.Translate(new Vector3(0.0f, -SlideAmount, 0.0f) * DialogManager.Instance.UIScale);
		return true;
	}

	public override void Terminate() {
		base.Terminate();
	}

	public override void Enter() {
		base.Enter();
		// The level stays locked until Exited resumes it.
		Game.Instance.CurrentLevel.Lock();

		SlideUp(gameObject, SlideAmount, 0.5f, Entered, 0, EaseType.EaseOutQuart);
	}

	public override void Exit(bool terminate) {
		base.Exit(terminate);
		SlideDown(gameObject, SlideAmount, 0.5f, Exited, 0, EaseType.EaseInBack);
	}

	public override void Exited() {
		base.Exited();

		// Have to do this to catch the Guess Unavailable message in the event that another state has been
		// triggered that would require the game not be played and the level stopped.
		// I.E. losing the level over the bonus round... etc.
		if (Game.Instance.CurrentLevel.LevelState != "Stopped") {
			// The level is not resumed if something else stopped it while this message was up.
			Game.Instance.CurrentLevel.Resume(true, false);
		}
	}
}
