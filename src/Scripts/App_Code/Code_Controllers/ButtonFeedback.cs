using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Controls the button "feedback" when clicked.
/// The parent object is expected to have a button component on it to
/// use this effect properly using the onClick() on the button component (not the local onClick()
/// it provides since that can create problems)
/// </summary>
public class ButtonFeedback : MonoBehaviour 
{
    Button mButton;
    Vector3 mScale;
    TweenSequence mButtonTransition;
    GameObject mImage;

	// Use this for initialization
    void Start()
    {
        mButton = gameObject.GetComponent<Button>();
        // Shrink, Unshrink and ForceKill all rely on Start getting past both checks below. If it
        // returns early, mImage stays null and no pointer triggers are added.
        if (mButton == null)
        {
            Logger.Log("ButtonFeedback is being called on a component without a button!", LogType.Dialog, LogTag.Default);
            return;
        }

        if (mButton.targetGraphic == null)
        {
            Logger.Log("ButtonFeedback is being called on a Button script with no declared target graphic!", LogType.Dialog, LogTag.Default);
            return;
        }

        mImage = mButton.targetGraphic.gameObject;
        // The rest scale is captured once, so repeated presses never compound. Shrink goes to 92%
        // of it, e.g. (1,1,1) becomes (0.92,0.92,0.92), and Unshrink returns exactly to it.
        mScale = mImage.transform.localScale;

        // Removed again in OnDestroy, so a destroyed button is not called when a dialog
        // terminates.
        Signal.AddListener<DialogController>(SigType.DialogTerminated, ForceKill, true);

        //Register a local event handler that does not depend on unity code
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        // PointerDown shrinks and PointerUp restores, independently of Button.onClick.
        EventTrigger.Entry myEntry = new EventTrigger.Entry();
        myEntry.eventID = EventTriggerType.PointerDown;
        myEntry.callback.AddListener((eventData) => { Shrink(); });
        EventTrigger.Entry myEntry2 = new EventTrigger.Entry();
        myEntry2.eventID = EventTriggerType.PointerUp;
        myEntry2.callback.AddListener((eventData) => { Unshrink(); });
        trigger.triggers.Add(myEntry);
        trigger.triggers.Add(myEntry2);
    }

    /// <summary>
    /// Shrink the button to create the effect when a shrink is triggered when the button is clicked.
    /// This method is public so that it can be called by whatever element is managing the button
    /// because just calling it in the class when the button is clicked is somehow lost so this allows the possibility of using your own delegate
    /// that may hold more dependencies for you to be able to use this
    /// </summary>
    public void Shrink()
    {
        // A non-interactable button neither animates nor plays the sound.
        if (mButton.interactable == false) return;

        Logger.Log("Shrink Button", LogType.Dialog, LogTag.Default);
        // Make sure the button SEQUENCE is dead
        if (mButtonTransition != null) mButtonTransition.ForceKill();

        // Killing the previous sequence first stops a shrink and an unshrink from tweening the
        // same transform at once.
        mButtonTransition = Tween.CreateComp("ButtonScale").AddSequence(mImage);
        mButtonTransition.AddClip(Tween.ScaleTo(mScale * 0.92f, 0.1f));
        mButtonTransition.Play();

        //Play the button pressed sound a.k.a. pop!
        string cue = "Audio/Cues/ButtonSmall";
        AudioManager.Instance.PlayCue(cue);
    }

    /// <summary>
    /// Unshrink the button to have a nice pop effect.
    /// This method is public so that it can be called by whatever element is managing the button
    /// because just calling it in the class when the button is clicked is somehow lost so this allows the possibility of using your own delegate
    /// that may hold more dependencies for you to be able to use this
    /// </summary>
    public void Unshrink()
    {
        if (mButton.interactable == false) return;

        Logger.Log("UnShrink Button", LogType.Dialog, LogTag.Default);
        // Make sure the button SEQUENCE is dead
        if (mButtonTransition != null) mButtonTransition.ForceKill();

        mButtonTransition = Tween.CreateComp("ButtonScale").AddSequence(mImage);
        // Returns to the rest scale over 0.5 s with an elastic ease, against the 0.1 s shrink.
        mButtonTransition.AddClip(Tween.ScaleTo(mScale , 0.5f, EaseType.EaseOutElastic));
        mButtonTransition.Play();
    }

    /// <summary>
    /// This method forces the button back to the original scale when the dialog is shutdown.  NEEDED AS THE DIALOG ISN'T SHUT-DOWN
    /// DURING THE REMOVAL ANIMATION CAUSING ISSUES WITH THESE BUTTON'S TWEENING OUT OF SYNC
    /// </summary>
    /// <param name="blank"></param>
    public void ForceKill(DialogController blank)
    {
        // Make sure the button SEQUENCE is dead
        if (mButtonTransition != null) mButtonTransition.ForceKill();

        // Snaps straight to the rest scale instead of tweening.
        mImage.transform.localScale = mScale;
    }

    void OnDestroy()
    {
        Signal.RemoveListener<DialogController>(SigType.DialogTerminated, ForceKill);
    }
}
