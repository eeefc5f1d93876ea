/*
 * Plays a looping match tutorial: a tile moves down, then the moving, normal and letter tiles
 * shrink away, and a collected letter pops in and out. Play first puts every tile back to its
 * recorded start position and scale, then starts AniMoveTile. AniMoveTile's sequence calls
 * AniShrinkTiles when it completes, and that method's last sequence calls Play again, so the cycle
 * repeats until Stop halts whichever comp mCurrentComp holds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class TIA_MatchTutorialController : TutorialImageModuleController 
{

    public GameObject MovingTile;
    public GameObject NormalTile;
    public GameObject LetterTile;
    public GameObject LetterCollected;

    /// <summary>
    /// Makes sure SetInitialValues records the start poses only once, because Dictionary.Add would
    /// throw on a second entry for the same RectTransform.
    /// </summary>
    private bool mSetScales = false;
    /// <summary>
    /// Holds the comp of the stage that is running now (move or shrink); each stage replaces it, so
    /// Stop always reaches the live stage.
    /// </summary>
    private TweenComp mCurrentComp;

    Dictionary<RectTransform, Vector2> mPositions = new Dictionary<RectTransform, Vector2>();
    Dictionary<RectTransform, Vector2> mScales = new Dictionary<RectTransform, Vector2>();

    public override void Play()
    {
        if (!mSetScales)
        {
            SetInitialValues();
        }

        if (mCurrentComp != null)
        {
            mCurrentComp.Stop();
        }

        // Restoring the recorded values undoes the previous cycle, e.g. the moving tile comes back
        // from its lowered spot and the shrunk tiles return to full scale.
        foreach(RectTransform rt in mPositions.Keys)
        {
            rt.localScale = mScales[rt];
            rt.anchoredPosition = mPositions[rt];
        }

        AniMoveTile();
    }

    public override void Stop()
    {
        Logger.Log("Stop Template Animation...", 1);
        if (mCurrentComp != null)
        {
            mCurrentComp.Stop();
        }
    }

    public void SetInitialValues()
    {
        mSetScales = true;

        List<RectTransform> rts = new List<RectTransform>();
        rts.Add(MovingTile.GetComponent<RectTransform>());
        rts.Add(NormalTile.GetComponent<RectTransform>());
        rts.Add(LetterTile.GetComponent<RectTransform>());
        rts.Add(LetterCollected.GetComponent<RectTransform>());

        for (int i = 0; i < rts.Count; ++i)
        {
            mPositions.Add(rts[i], rts[i].anchoredPosition);
            mScales.Add(rts[i], rts[i].localScale);
        }
    }

    public void AniMoveTile()
    {
        mCurrentComp = Tween.CreateComp("MoveTile");
        TweenSequence move = mCurrentComp.AddSequence(MovingTile, AniShrinkTiles, 0.75f);
        // The drop of 75 is multiplied by the inherited UI scale, so with mScale 2 the target is y
        // = -150.
        move.AddClip(Tween.MoveTo(new Vector3(0, -75 * mScale, 0), 0.6f, EaseType.EaseInOutQuad, 0.0f, true));
        mCurrentComp.Play();
    }

    public void AniShrinkTiles()
    {
        mCurrentComp = Tween.CreateComp("ShrinkTiles");
        TweenSequence shrinkMoving = mCurrentComp.AddSequence(MovingTile, null, 0);
        TweenSequence shrinkNormal = mCurrentComp.AddSequence(NormalTile, null, 0);
        TweenSequence shrinkLetter = mCurrentComp.AddSequence(LetterTile, null, 0);
        // This is the only sequence here with a callback, and that callback is Play, which closes
        // the loop.
        TweenSequence addLetter = mCurrentComp.AddSequence(LetterCollected, Play, 0.4f);

        shrinkMoving.AddClip(Tween.ScaleTo(Vector3.zero, 0.5f, EaseType.EaseInBack, 0));
        shrinkNormal.AddClip(Tween.ScaleTo(Vector3.zero, 0.5f, EaseType.EaseInBack, 0));
        shrinkLetter.AddClip(Tween.ScaleTo(Vector3.zero, 0.5f, EaseType.EaseInBack, 0));
        // The collected letter grows to full size with an elastic ease and then shrinks to zero;
        // the final zero-to-zero clip keeps it hidden for one more second before Play restarts.
        addLetter.AddClip(Tween.ScaleTo(Vector3.one, 0.75f, EaseType.EaseOutElastic, 0));
        addLetter.AddClip(Tween.ScaleTo(Vector3.zero, 0.55f, EaseType.EaseInBack, 0.25f));
        addLetter.AddClip(Tween.ScaleTo(Vector3.zero, 1.0f, EaseType.Linear, 0));

        mCurrentComp.Play();
    }

}
