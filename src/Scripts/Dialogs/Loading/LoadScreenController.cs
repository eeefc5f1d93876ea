/*
 * Runs the full loading screen. On entry, a half-second tween fades in the bar, rim, label and
 * darkening overlay, and while the screen is entered, Update animates the row of dots as a
 * repeating wave. On exit, any unfinished fade-in is killed and a fade-out starts from the last
 * alpha reached, calling Exited when it ends. At the same time, every dot shrinks to zero. The bar
 * image comes from the base loading dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class LoadScreenController : LoadingController
{
    public Text LoadingText;
    public Image LoadingRim;
    public Image Darken;
    public List<Image> LoadingDots;
    private List<TweenSequence> mDotTweens = new List<TweenSequence>();
    private TweenSequence mFadeSeq;
    protected float timeLoop = 1.6f;
    /// <summary>
    /// Alpha last applied by FadeInDialog. FadeOutDialog lerps from it, so exiting partway through
    /// the fade-in does not jump to full opacity first.
    /// </summary>
    private float mLastFadeVal;

    protected float time;

    protected int loopLimit;

    public LoadScreenController()
    {

    }
    public override bool Initialize(string name)
    {
        base.Initialize(name);

        for (int i = 0; i < LoadingDots.Count; i++)
        {
            // Dots start invisible, and the dialog starts fully transparent until Enter fades it
            // in.
            LoadingDots[i].transform.localScale = Vector3.zero;
            LoadingDots[i].color = new Color(1, 1, 1, 0);
        }
        FadeInDialog(0);
        return true;
    }
    public override void Enter()
    {
        base.Enter();
        mFadeSeq = Tween.CreateSequence("Fade in", gameObject, delegate
        {
            mFadeSeq = null;
        }, 0.5f).AddClip(Tween.OnUpdate((FadeInDialog), 0.5f, EaseType.Linear, 0));
        Entered();
        mFadeSeq.Play();
    }
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        if (mFadeSeq != null)
        {
            mFadeSeq.ForceKill();
            mFadeSeq = null;
        }
        Tween.CreateSequence("FadeLoadScreen", gameObject, Exited).AddClip(Tween.OnUpdate((FadeOutDialog), 0.5f, EaseType.Linear, 0)).Play();

        TweenComp dotSeq = Tween.CreateComp("dots");
        for (int i = 0; i < LoadingDots.Count; i++)
        {
            TweenSequence seq = dotSeq.AddSequence(LoadingDots[i].gameObject);
            seq.AddClip(Tween.ScaleTo(Vector3.zero, 0.4f, EaseType.EaseOutQuad));
        }
        dotSeq.Play();
    }

    public override void SetText(string text)
    {
        LoadingText.text = text;
    }

    public void Update()
    {
        // The animation runs only between Entered and the start of Exit; after that, the exit
        // tweens drive the dots.
        if (!IsEntered || IsExiting) return;

        time += Time.deltaTime;

        // Roughly one more dot joins every 0.2 s. The count is computed before time wraps, and
        // once it reaches 8 it is no longer updated.
        if (loopLimit < 8)
        {
            loopLimit = (int)(time / 0.2f);
        }

        if (time >= timeLoop)
        {
            time -= timeLoop;
        }

        for (int i = 0; i < loopLimit; i++)
        {
            // If the list holds fewer dots than loopLimit, every dot is skipped for that frame
            // instead of indexing past the end.
            if (LoadingDots.Count < loopLimit) continue;
            // Each dot lags the previous one by 0.2 s, wrapped into the 1.6 s cycle. For example,
            // with time at 0.3 the third dot (i = 2) gets -0.1 + 1.6 = 1.5.
            float innertime = time - (i * 0.2f);
            if (innertime < 0)
            {
                innertime += 1.6f;
            }
            float doubleTime = innertime * 2;
            // Maps innertime 0.5..1.6 onto 0..1 for the shrink phase; for 1.5 that is 1.0 / 1.1,
            // about 0.91.
            float halfError = (innertime - 0.5f) * (1 / (timeLoop - 0.5f));
            float colorFade = Easing.EaseFunction(EaseType.Linear)(0, 1, innertime / 1.6f);
            // Over the cycle, red rises from 100 to 175 and green falls from 200 to 100 (out of
            // 255), with blue fixed at full and alpha following the scale.
            float r = (100 + (75 * colorFade)) / 255;
            float g = ((100 * 2) - (100 * colorFade)) / 255;
            // During the first 0.5 s the dot grows from 0 with an overshooting ease over
            // doubleTime 0..1; for the rest of the cycle it shrinks back to 0.
            if (innertime < 0.5f)
            {
                float val = Easing.EaseFunction(EaseType.EaseOutBack)(0, 1, doubleTime);
                LoadingDots[i].transform.localScale = Vector3.one * val;
                LoadingDots[i].color = new Color(r, g, 1, val);
            }
            else
            {
                float val = Easing.EaseFunction(EaseType.EaseInQuad)(1, 0, halfError);
                LoadingDots[i].transform.localScale = Vector3.one * val;
                LoadingDots[i].color = new Color(r, g, 1, val);
            }
        }
    }
    public void FadeOutDialog(float val)
    {
        // The rim receives the bar's whole color, not just its alpha.
        Color tempColor = LoadingBar.color;
        tempColor.a = Mathf.Lerp(mLastFadeVal, 0, val);
        LoadingBar.color = tempColor;
        LoadingRim.color = tempColor;

        Color tempColor2 = LoadingText.color;
        tempColor2.a = Mathf.Lerp(mLastFadeVal, 0, val);
        LoadingText.color = tempColor2;

        Color tempColor3 = Darken.color;
        tempColor3.a = Mathf.Lerp(mLastFadeVal, 0, val);
        Darken.color = tempColor3;
    }

    public void FadeInDialog(float val)
    {
        mLastFadeVal = val;
        Color tempColor = LoadingBar.color;
        tempColor.a = val;
        LoadingBar.color = tempColor;
        LoadingRim.color = tempColor;

        Color tempColor2 = LoadingText.color;
        tempColor2.a = val;
        LoadingText.color = tempColor2;

        Color tempColor3 = Darken.color;
        tempColor3.a = val;
        Darken.color = tempColor3;
    }
}
