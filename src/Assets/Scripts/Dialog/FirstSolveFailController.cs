/*
 * Modal shown when a solve fails, naming the missing letter. Initialize parks the content 1100
 * units below and makes the backdrop transparent, so Enter can slide it up and fade it in. Enter
 * also locks the level and listens for the back button, and Exit reverses all of this. Continuing,
 * whether from the button or from back, closes the dialog, resumes the level, shows SolveHUD and
 * tells it a continue was purchased.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstSolveFailController : DialogController
{
    public Text TitleText;
    public GameObject Darken;
    public GameObject Content;
    public GameObject Panel;

    public override bool Initialize(string name)
	{
		base.Initialize(name);

        MoveBy(Content, new Vector3(0, -1100, 0));
        Darken.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        Panel.GetComponent<Image>().material = ColorUtils.TutorialMaterial();

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

    public void SetData(LetterType letter)
    {
        // The letter's enum name is upper-cased, so a value named a reads NO LETTER 'A'.
        TitleText.text = "NO LETTER '" + letter.ToString().ToUpper() + "'";
    }

	public override void Enter ()
	{
		base.Enter ();

        Game.Instance.CurrentLevel.Lock();

        // Entered runs only when the 0.75 s slide finishes, after its 0.2 s delay.
        SlideUp(Content, 1100, 0.75f, new System.Action(Entered), 0.2f, EaseType.EaseOutQuint);
        Fade(Darken, 0f, 0.75f, 0.3f, null, 0f, EaseType.EaseOutSine);

        Signal.AddListener(SigType.BackButton, HandleBackButton, true);
	}

	public override void Exit (bool terminate)
	{
		base.Exit (terminate);

        SlideDown(Content, 1100, 0.5f, null, 0f, EaseType.EaseInQuart);
        // Exited is tied to the 0.5 s fade, which matches the slide length.
        Fade(Darken, 0.75f, 0f, 0.5f, new System.Action(Exited), 0f, EaseType.EaseInQuart);

        Signal.RemoveListener(SigType.BackButton, HandleBackButton);
	}

    public void HandleContinue()
    {
        DialogManager.Instance.Remove("FirstSolveFailDialog");
        
        Game.Instance.CurrentLevel.Resume(true, false);
        SolveHudController ctrl = (SolveHudController)DialogManager.Instance.Show("SolveHUD");
        ctrl.PurchasedContinue();
    }

    /// <summary>
    /// Back does the same thing as the continue button.
    /// </summary>
    private void HandleBackButton()
    {
        HandleContinue();
    }
}
