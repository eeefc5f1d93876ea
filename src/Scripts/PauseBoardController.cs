/*
 * The in-level pause dialog. Entering locks the current level, cancels any active power-up, hides
 * the game HUD, slides the panel up, darkens the backdrop and routes the back button to resume.
 * Resume, replay, quit and help each remove the dialog. Quit and replay first mark the exit, so
 * the panel is hidden at once instead of sliding, and then report a quit-early or restart failure
 * to the level goals. The sound and music properties update their icons and save the mute setting
 * whenever they are set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PauseDialogController : DialogController
{
    /// <summary>
    /// The distance the content is moved below its resting place; SlideUp on entry undoes it.
    /// </summary>
    private const float _offScreenShift_ = 1100.0f;

    public GameObject Darken;
    public GameObject Content;
    public GameObject SoundsImage;
    public GameObject MusicImage;
    public GameObject SoundsInactiveImage;
    public GameObject MusicInactiveImage;

    /// <summary>
    /// Set by ExitGame and ReplayLevel before removal, so Exit hides Content at once instead of
    /// sliding it down.
    /// </summary>
    private bool quitEarlyClicked = false;

    private bool mSoundOn;
    public bool SoundOn
    {
        get
        {
            return mSoundOn;
        }

        set
        {
            mSoundOn = value;
            SoundsImage.SetActive(mSoundOn);
            SoundsInactiveImage.SetActive(!mSoundOn);
            // Saved as a muted flag, the inverse of on.
            SaveUtils.SetSoundMuted(!mSoundOn);
        }
    }

    private bool mMusicOn;
    public bool MusicOn
    {
        get
        {
            return mMusicOn;
        }

        set
        {
            mMusicOn = value;
            MusicImage.SetActive(mMusicOn);
            MusicInactiveImage.SetActive(!mMusicOn);
            SaveUtils.SetMusicMuted(!mMusicOn);
        }
    }

    public override bool Initialize(string name)
    {
        // Set through the properties so the icons match the saved state, which also writes the
        // same values back.
        MusicOn = !SaveUtils.GetMusicMuted();
        SoundOn = !SaveUtils.GetSoundMuted();

        base.Initialize(name);

        // Starts the content offscreen so that Enter can slide it up by the same distance.
        MoveBy(Content, new Vector3(0, -_offScreenShift_, 0));

        // The backdrop starts fully transparent, and Enter fades it to 0.75.
        Darken.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        quitEarlyClicked = false;

        Content.GetComponent<Image>().material = ColorUtils.GenericMaterial();

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }


    #region IDialogController implementation
    
    public override void Enter()
    {
        base.Enter();

		Game.Instance.CurrentLevel.Lock();

        // Any power-up state other than "None" is cancelled before the pause takes effect.
        if (Game.Instance.PowerUps.State != "None")
        {	
            Game.Instance.PowerUps.CancelPowerUp(null);
        }

        SlideUp(Content, _offScreenShift_, 0.75f, Entered, 0.2f, EaseType.EaseOutQuint);
        Fade(Darken, 0.0f, 0.75f, 0.3f, null, 0.0f, EaseType.EaseOutSine);

        Signal.AddListener(SigType.BackButton, HandleBackButton, true);

		DialogManager.Instance.Hide("GameHUD", null);

    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        if(quitEarlyClicked)
        {
            Content.SetActive(false);
        }
        else
        {
            SlideDown(Content, _offScreenShift_, 0.5f, null, 0.0f, EaseType.EaseInQuart);
        }
        // The backdrop fade, not the content slide, calls Exited, so it fires even when Content
        // was simply hidden.
        Fade(Darken, 0.75f, 0.0f, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);

        Signal.RemoveListener(SigType.BackButton, HandleBackButton);
    }

    public override void Exited()
    {
        base.Exited();
    }

    #endregion

    // PUBLIC API

    public void ExitGame() 
	{
        quitEarlyClicked = true;
		DialogManager.Instance.Remove("PauseDialog", null);	
        Globals.Level.Goals.HandlePreFail(FailType.QuitEarly, LetterType.None);
	}

	public void ReplayLevel() 
	{
        quitEarlyClicked = true;
        DialogManager.Instance.Remove("PauseDialog", null);
        Globals.Level.Goals.HandlePreFail(FailType.Restart, LetterType.None);
    }

	public void ResumeLevel() 
	{
		Game.Instance.CurrentLevel.Resume (true, false);

		DialogManager.Instance.Remove("PauseDialog", null);
	}

    public void ToggleMusic()
    {
        MusicOn = !MusicOn;            
    }

    public void ToggleSound()
    {
        SoundOn = !SoundOn;
    }

    public void ShowHelp()
    {
        var controller = (InstructionController)DialogManager.Instance.Show("InstructionDialog", (Action)null);
        controller.SetData(null);
        DialogManager.Instance.Remove("PauseDialog");
    }

    // PRIVATE METHODS

    private void HandleBackButton()
    {
        // The back button acts the same as the resume button.
        ResumeLevel();
    }
}
