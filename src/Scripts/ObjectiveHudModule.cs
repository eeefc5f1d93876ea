/*
 * Shows one level objective in the HUD as an icon and a count, with a lock animation on entry and
 * an unlock animation when the objective is met. SetData picks the icon and the total, hides the
 * icon at zero scale and, after the given delay, calls LockAnimStart. LockAnimStart plays the lock
 * animation with the count transparent, and half a second later LockAnimComplete swaps in the
 * static lock image, fades the count in and scales the icon up. Complete sets the count to zero,
 * shrinks the icon and fades the count out; when the shrink ends, LockAnimExit plays the unlock
 * animation, bursts star particles and calls LockClear on the parent once the animation ends.
 * ShowTip and HideTip toggle a tooltip that closes on the next touch.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine;

public class ObjectiveHudModuleController : DialogController
{
    public Image ObjectiveImage;
    public Text Count;
    public GameObject Content;
    public GameObject TipText;

    /// <summary>
    /// Kept so that ShowTip can look up the tooltip text by the enum's name.
    /// </summary>
    private ObjectiveType mObjectiveType;
    private int mTotal;
    /// <summary>
    /// When true, SetCount writes "current/total", otherwise only the current number. SetData sets
    /// it true for every type it lists, and an unlisted type leaves the previous value in place.
    /// </summary>
    private bool mFraction;

    /// <summary>
    /// Holds the running tooltip tween so that a new show or hide can kill it before starting its
    /// own.
    /// </summary>
    private TweenSequence mSeq;

    public SkeletonAnimation LockAnim;
    public GameObject LockImage;

    public void SetAnchoredPosition(Vector2 pos)
    {
        var rect = gameObject.GetComponent<RectTransform>();
        rect.anchoredPosition = pos;
    }

    public void SetData(Objective objective, float delay)
    {
        var spriteName = string.Empty;
        // Maps the objective type to an icon sprite name. DropSeeds, and any type not listed here,
        // keep an empty name.
        switch (objective.Type)
        {
            case ObjectiveType.CollectBlue:
                mFraction = true;
                spriteName = "Blue_Normal";
                break;
            case ObjectiveType.CollectRed:
                mFraction = true;
                spriteName = "Red_Normal";
                break;
            case ObjectiveType.CollectGreen:
                mFraction = true;
                spriteName = "Green_Normal";
                break;
            case ObjectiveType.CollectPurple:
                mFraction = true;
                spriteName = "Purple_Normal";
                break;
            case ObjectiveType.CollectYellow:
                mFraction = true;
                spriteName = "Yellow_Normal";
                break;
            case ObjectiveType.CollectPink:
                mFraction = true;
                spriteName = "Pink_Normal";
                break;
            case ObjectiveType.BreakVines:
                mFraction = true;
                spriteName = "Net";
                break;
            case ObjectiveType.ClearRocks:
                mFraction = true;
                spriteName = "Rock1Health";
                break;
            case ObjectiveType.ClearThorns:
                mFraction = true;
                spriteName = "thorns";
                break;
            case ObjectiveType.EarnStars:
                mFraction = true;
                spriteName = "UI_StarFilled";
                break;
            case ObjectiveType.OpenEggs:
                mFraction = true;
                spriteName = "BlueEgg";
                break;
            case ObjectiveType.Moves:
                mFraction = true;
                spriteName = "PowerUp_SwapIcon";
                break;
            case ObjectiveType.GrowFlowers:
                mFraction = true;
                spriteName = "Objective_FlowerPots";
                break;
            case ObjectiveType.DropSeeds:
                mFraction = true;
                spriteName = string.Empty;
                break;
        }

        ObjectiveImage.sprite = ResourceManager.GetSprite(spriteName);
        mObjectiveType = objective.Type;
        // The icon starts at zero scale and is only grown by LockAnimComplete, after the delay and
        // the half-second lock animation.
        ObjectiveImage.gameObject.transform.localScale = Vector3.zero;
        Wait.For(delay, LockAnimStart);
        mTotal = objective.Target;

        // The target is also the first value shown, so a target of 20 displays "20/20" when the
        // fraction form is on.
        SetCount(objective.Target);
    }

    public void LockAnimStart()
    {
        LockAnim.gameObject.SetActive(true);
        LockAnim.AnimationName = "lock";
        // The count is made fully transparent while the lock plays, and LockAnimComplete fades it
        // back in.
        FadeInText(0);

        // The half-second wait is the time given to the lock animation before the static lock
        // image replaces it.
        Wait.For(0.5f, LockAnimComplete);
    }

    public void LockAnimComplete()
    {
        LockAnim.gameObject.SetActive(false);
        LockImage.SetActive(true);

        var comp = Tween.CreateComp("ObjectiveLoading");
        // OnUpdate feeds FadeInText a progress value over 0.6 seconds, taking the count's alpha
        // from 0 to 1 while the icon scales in alongside it.
        comp.AddSequence(gameObject).AddClip(Tween.OnUpdate(FadeInText, 0.6f));
        comp.AddSequence(ObjectiveImage.gameObject).AddClip(Tween.ScaleTo(Vector3.one, 0.4f, EaseType.EaseOutBack));
        comp.Play();
    }

    public void Complete(bool fraction = true)
    {

        // Shows zero against the stored total, for example "0/20" in the fraction form.
        SetCount(0);
        var comp = Tween.CreateComp("ObjectiveComplete");
        // LockAnimExit is the finish callback of the icon sequence, so the unlock starts only
        // after the 0.7-second shrink.
        comp.AddSequence(ObjectiveImage.gameObject, LockAnimExit).AddClip(Tween.ScaleTo(Vector3.zero, 0.7f, EaseType.EaseInBack));
        var seq = comp.AddSequence(gameObject).AddClip(Tween.OnUpdate(FadeOutText, 0.5f));
        comp.Play();
    }

    public void LockAnimExit()
    {
        // The particles start a tenth of a second after the unlock animation begins.
        Wait.For(0.1f, () =>
            {
                PlayStarParticles(transform.position);
            });

        LockImage.SetActive(false);
        LockAnim.gameObject.SetActive(true);
        LockAnim.AnimationName = "unlock";
        // When the unlock animation ends, the parent module is cast to ObjectiveHudController and
        // told through LockClear.
        LockAnim.state.End += (state, trackIndex) =>
        {
            var controller = (ObjectiveHudController)ModuleParent;
            controller.LockClear();
        };
    }

    public void PlayStarParticles(Vector3 UIpos)
    {
        // The HUD position is in the UI camera's world. Converting through viewport coordinates
        // spawns the particles at the same screen spot in the Alert camera's world.
        Vector3 viewportPos = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(UIpos);
        Vector3 worldPosAlert = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(viewportPos);
        ResourceManager.Create("StarBurstParticles", worldPosAlert);
    }

    public void FadeOutText(float f)
    {
        var c = Count.color;
        // The tween drives f from 0 to 1, so alpha runs from 1 down to 0 while the colour channels
        // are kept.
        var newColor = new Color(c.r, c.g, c.b, 1 - f);
        Count.color = newColor;
    }

    public void FadeInText(float f)
    {
        var c = Count.color;
        var newColor = new Color(c.r, c.g, c.b, f);
        Count.color = newColor;
    }

    public void SetCount(int i)
    {
        if (mFraction)
        {
            Count.text = i + "/" + mTotal;
        }
        else
        {
            Count.text = i.ToString();
        }
    }

    public void ShowTip()
    {
        // A second tap while the tip is visible hides it at once, with no animation, and drops the
        // touch listener.
        if (TipText.activeSelf)
        {
            TipText.SetActive(false);
            Signal.RemoveListener<Vector2>(SigType.TouchDown, HideTip);
            return;
        }

        TipText.SetActive(true);

        // Killing the previous tween keeps an unfinished hide or show from animating the tip's
        // scale against the new one.
        if (mSeq != null)
        {
            mSeq.ForceKill();
        }
        
        TipText.transform.localScale = Vector3.zero;
        mSeq = Tween.CreateSequence("ToolTipOut", TipText);
        mSeq.AddClip(Tween.ScaleTo(Vector3.one, 0.3f, EaseType.EaseOutBack)).Play();

        // The tooltip text is looked up by the objective type's enum name, for example
        // "ClearRocks".
        TipText.GetComponentInChildren<Text>().text = Game.Instance.GetToolTipText(mObjectiveType.ToString());

        Signal.AddListener<Vector2>(SigType.TouchDown, HideTip, true);
    }

    public void HideTip(Vector2 toSatisfy)
    {
        // The listener is removed first, so each show is hidden by only one touch.
        Signal.RemoveListener<Vector2>(SigType.TouchDown, HideTip);

        if (mSeq != null)
        {
            mSeq.ForceKill();
        }
        
        // TipText is deactivated in the sequence's end callback, after it has shrunk to zero.
        mSeq = Tween.CreateSequence("ToolTipOut", TipText, () =>
        {
            TipText.SetActive(false);
        });
        mSeq.AddClip(Tween.ScaleTo(Vector3.zero, 0.3f, EaseType.EaseInBack)).Play();
    }
}
