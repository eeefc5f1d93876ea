/*
 * Darkens the whole game view, highlights the level's objective control and locks the level. The
 * args must be a single field. If that field is "Tap", the objective control may override the
 * locks and a pointer is placed half a unit above it. A tween fades the overlay to 0.8 alpha over
 * 0.5 seconds. End resumes the level, kills any running fade-in and fades out from the alpha
 * reached; EndFadeOut then destroys the overlay and the pointer and ends the lock overrides.
 */
using UnityEngine;

public class TutorialSolveHighlightAction : BaseAction
{
    public string[] indexStrings;
    private GameObject mDarken;
    private SpriteRenderer mDarkenSprite;
    private TweenSequence FadeAnimation;
    /// <summary>
    /// Alpha the fade-in reaches when its tween value hits 1.
    /// </summary>
    private float mFinalFade = 0.8f;
    private float startFade;
    private TilePointer mPointer;

    public TutorialSolveHighlightAction(string args)
    {
        indexStrings = args.Split(new char[] { ';' });
        Initialize();
    }


    public override void Initialize()
    { }

    public override void ActiveUpdate()
    { }


    public override bool Start()
    {
        if (indexStrings.Length != 1)
        {
            Logger.Log("Warning: Your tutorial Reward Action does not have sufficient arguments!", 3, LogTag.Default);
            return false;
        }
        base.Start();
        Game.Instance.Tutorials.RegisterAction(TutorialManager.TutorialActionType.Alert, this);
        Game.Instance.Tutorials.UISwitch(false);
        DialogManager.Instance.Hide("GameHUD", null);
        Game.Instance.Tutorials.GameHUDHidden = true;
        Game.Instance.Tutorials.HighlightActive = true;

        mDarken = ResourceManager.Create("BoardDarken");
        mDarkenSprite = mDarken.GetComponent<SpriteRenderer>();
        mDarkenSprite.color = new Color(0, 0, 0, 0);
        //pos, scale
        Vector3 cPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        // The overlay is centred on the game camera in x and y and scaled to the world-space size
        // between the camera's bottom-left and top-right corners.
        mDarken.transform.position = new Vector3(cPos.x, cPos.y, 0);
        Vector3 wScale = Utils.WorldTopRight("Game") - Utils.WorldBottomLeft("Game");
        mDarken.transform.localScale = new Vector3(wScale.x, wScale.y, 1);

        FadeAnimation = Tween.CreateSequence("fade", mDarken, EndFadeIn, 0f);
        FadeAnimation.AddClip(Tween.OnUpdate(FadeIn, 0.5f, EaseType.Linear, 0f));
        FadeAnimation.Play();

        Game.Instance.CurrentLevel.Goals.ObjectiveControl.Highlight(true);
        Game.Instance.CurrentLevel.Lock();

        if (indexStrings.Length > 0 && indexStrings[0] == "Tap")
        {
            Game.Instance.CurrentLevel.Goals.ObjectiveControl.OverrideLocks();

            Vector3 p = Game.Instance.CurrentLevel.Goals.ObjectiveControl.gameObject.transform.position + new Vector3(0, 0.5f, 0);
            GameObject o = ResourceManager.Create("TilePointer");
            mPointer = o.GetComponent<TilePointer>();
            mPointer.Initialize(p, true);
        }

        return true;
    }

    public void FadeIn(float val)
    {
        float dA = val * mFinalFade;
        mDarkenSprite.color = new Color(0f, 0f, 0f, dA);
        // Recorded on each step so FadeOut starts from the current alpha: if End interrupts at val
        // 0.5, startFade is 0.4 and the fade-out runs from 0.4 to 0.
        startFade = dA;
    }
    public void FadeOut(float val)
    {
        float dA = Mathf.Lerp(startFade, 0, val);
        mDarkenSprite.color = new Color(0f, 0f, 0f, dA);
    }

    public void EndFadeIn()
    {
        // Cleared so End knows there is no fade-in left to kill.
        FadeAnimation = null;
    }

    public void EndFadeOut()
    {
        MonoBehaviour.Destroy(mDarken);
        Game.Instance.CurrentLevel.Goals.ObjectiveControl.EndLockOverrides();

        if (mPointer != null)
        {
            MonoBehaviour.Destroy(mPointer.gameObject);
        }
    }

    public override void End()
    {
        base.End();
        Game.Instance.CurrentLevel.Resume(false, false);
        Game.Instance.Tutorials.HighlightActive = false;
        Game.Instance.CurrentLevel.Goals.ObjectiveControl.Highlight(false);

        if (FadeAnimation != null)
        {
            FadeAnimation.ForceKill();
        }
        FadeAnimation = Tween.CreateSequence("fade", mDarken, EndFadeOut, 0f);
        FadeAnimation.AddClip(Tween.OnUpdate(FadeOut, 0.5f, EaseType.Linear, 0f));
        FadeAnimation.Play();
    }

    public override bool CanStart()
    {
        return true;
    }
}
