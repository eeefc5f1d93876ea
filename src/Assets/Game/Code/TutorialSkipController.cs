/*
 * Shows the tutorial skip button and keeps the HUD in tutorial mode while the button is up. Enter
 * switches the HUD into tutorial mode, slides the content in and routes the back button to
 * HandleSkip. Exit hides the content and removes that listener, and Exited switches tutorial mode
 * off again.
 */
using UnityEngine;

public class TutorialSkipController : DialogController 
{
	public GameObject Content;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
		
		Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(-20, 88);
		
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
		GameHudController hudcontroller = (GameHudController)DialogManager.Instance.GetDialog("GameHUD");
		if (hudcontroller != null)
		{
			hudcontroller.StartTutorialMode();
		}

        SlideDown(Content, 100f, 0.5f, Entered, 0.5f, EaseType.EaseOutQuint);

        Signal.AddListener(SigType.BackButton, HandleBackButton, true);

        base.Enter();
    }

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		Content.SetActive(false);

        Signal.RemoveListener(SigType.BackButton, HandleBackButton);

		Exited();
	}

	public override void Exited()
	{
		// Uses ForceGetDialog here, while Enter uses GetDialog; if no HUD comes back, tutorial
		// mode stays on and only a log entry is written.
		GameHudController hudcontroller = (GameHudController)DialogManager.Instance.ForceGetDialog("GameHUD");
		if (hudcontroller != null)
		{
			hudcontroller.EndTutorialMode();
		}
		else
		{
			Logger.Log("Could not turn off tutorial mode!!", 3, LogTag.Tutorials);
		}
		base.Exited();
	}

	public void HandleSkip()
	{
		Game.Instance.Tutorials.SkipCurrentTutorial();
		DialogManager.Instance.Remove("TutorialSkipDialog", null);
	}

    private void HandleBackButton()
    {
        HandleSkip();
    }
}
