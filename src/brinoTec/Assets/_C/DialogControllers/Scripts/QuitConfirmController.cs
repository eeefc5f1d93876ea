using UnityEngine;
using Spine;

using UnityEngine.UI;

/// <summary>
/// The controller for the quit confirm menu scene.
/// </summary>
public class QuitConfirmController : DialogController {
    public GameObject Darken;
    public GameObject Content;
    public GameObject DestinationText;

    public SkeletonAnimation HeartBreak;

    public System.Action GiveUpAction;

    private bool mRestarting;
    public GameObject InfiniteLivesImg;
    bool mInfinite;

    /// <summary>
    /// Initializes the quit confirm scene.
    /// </summary>
    /// <returns><c>true</c>, if initialize was successful, <c>false</c> otherwise.</returns>
    /// <param name="name">The scene name.</param>
    public override bool Initialize(string name) {

        base.Initialize(name);

        // Infinite lives are active while their end time, compared in UTC, is still ahead.
        if(SaveUtils.InfiniteLifeEndTime()>System.DateTime.UtcNow)
        {
            HeartBreak.gameObject.SetActive(false);
            InfiniteLivesImg.SetActive(true);
            mInfinite = true;
        }
        else
        {
            HeartBreak.gameObject.SetActive(true);
            InfiniteLivesImg.SetActive(false);
            mInfinite = false;
        }

        // Starts the content 1100 units down so Enter's 1100-unit slide brings it back to its
        // place.
        MoveBy(Content, new Vector3(0.0f, -1100f, 0.0f));
        // Starts fully transparent; Enter fades it to 0.75 alpha.
        Darken.GetComponent<Image>().color = new Color(0, 0, 0, 0f);

        Content.GetComponent<Image>().material = ColorUtils.GenericMaterial();

		Logger.Log("Init quit confirm");

        return true;
    }

    /// <summary>
    /// Terminates the quit confirm scene.
    /// </summary>
    public override void Terminate() {

        base.Terminate();
    }

    /// <summary>
    /// Enters the quit confirm scene.
    /// </summary>
    public override void Enter() {
		
		Logger.Log("Enter quit confirm");

        SlideUp(Content, 1100f, 0.75f, Entered, 0.2f, EaseType.EaseOutQuint);
        Fade(Darken, 0f, 0.75f, 0.3f, null, 0.2f, EaseType.EaseOutSine);

        // The back button works only while the dialog is entered; Exit removes the listener.
        Signal.AddListener(SigType.BackButton, HandleBackButton, true);

        base.Enter();

    }

    /// <summary>
    /// Exits the quit confirm scene.
    /// </summary>
    public override void Exit(bool terminate) {
		
		Logger.Log("Exit quit confirm");

        SlideDown(Content, 1100f, 0.5f, null, 0f, EaseType.EaseInQuart);
        // Exited is tied to the fade, which ends together with the 0.5-second slide.
        Fade(Darken, 0.75f, 0f, 0.5f, Exited, 0f, EaseType.EaseInQuart);

        Signal.RemoveListener(SigType.BackButton, HandleBackButton);
        base.Exit(terminate);

    }

    /// <summary>
    /// Exited the quit confirm scene.
    /// </summary>
    public override void Exited() {
        base.Exited();
    }

    public void SetCallingFunction(bool restarting) {
		
		Logger.Log("In set calling function");

        // A restart charges one life and clears the doom state up front; HandleContinueButton
        // reverses both when the player backs out, so the two must stay in step.
        mRestarting = restarting;
        if (mRestarting) {
            DestinationText.GetComponent<Text>().text = "RESTART";
            GiveUpAction = HandleRestartLevel;
            Game.Instance.RemoveDoom();
            Inventory.Spend(RCRID.Life, 1);
        }
        else {
            DestinationText.GetComponent<Text>().text = "QUIT";
            GiveUpAction = HandleQuitGame;
        }
    }

    public void HandleQuitButton() {
        // With infinite lives no heart is lost, so the dialog closes at once without the
        // heart-break animation.
        if (mInfinite)
        {
            DialogManager.Instance.Remove("QuitConfirmDialog", GiveUpAction);
        }
        else
        {
            HeartBreak.AnimationName = "heartBreak";
            // The dialog is removed, and GiveUpAction run, only once the heart-break animation
            // ends.
            HeartBreak.state.End += (state, trackIndex) =>
            {
                // Remove confirm quit dialog and give up level
                DialogManager.Instance.Remove("QuitConfirmDialog", GiveUpAction);
            };
        }
    }

    public void HandleQuitGame() {
        Game.Instance.CurrentLevel.LevelGiveUp(true);
    }

    public void HandleRestartLevel() {
        PreGameController _controller = DialogManager.Instance.Show<PreGameController>("PreGameDialog");
        _controller.SetData(Game.Instance.CurrentLevel.Data.ID, true);
    }

    public void HandleContinueButton() {
        DialogManager.Instance.Remove("QuitConfirmDialog", null);
        if (mRestarting) {
            Game.Instance.SetDoom();
            // Refunds the life taken in SetCallingFunction and restores the doom state it cleared.
            Inventory.Add(RCRID.Life, 1);
        }
        DialogManager.Instance.Show("GameHUD");
        Globals.Level.Goals.ResumeGame();
        Game.Instance.CurrentLevel.Resume(true);
    }

    /// <summary>
    /// Process the BACK BUTTON click event for this dialog. Since this dialog is
    /// designed to be a popup, pressing the back button should be the same as
    /// pressing CONTINUE.
    /// </summary>
    void HandleBackButton()
    {
        HandleContinueButton();
    }
}
