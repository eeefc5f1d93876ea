/*
 * Drives a lighter loading indicator made of only a label and a row of dots. Enter fades the label
 * in over 0.5 s and enables the dot wave in Update. Exit disables the wave, kills any unfinished
 * fade-in, and fades the label out from the last alpha reached before calling Exited, while every
 * dot shrinks to zero. The wave matches the full load screen's, except that the dot count is
 * clamped to the array length.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingLightController : DialogController
{
    public Image[] Dots;
    public Text Loading;
    /// <summary>
    /// Gates Update in place of the base entered state; set to true in Enter and to false in Exit.
    /// </summary>
    bool mActive = true;
    float timeLoop = 1.6f;
    float time;
    int loopLimit;

    /// <summary>
    /// Last alpha set by FadeInDialog, used as the starting point of the fade-out.
    /// </summary>
    private float mLastFadeVal;

    private TweenSequence mFadeSeq;

    public LoadingLightController()
    {

    }
    public override bool Initialize(string name)
    {
        base.Initialize(name);

        for (int i = 0; i < Dots.Length; i++)
        {
            Dots[i].transform.localScale = Vector3.zero;
            Dots[i].color = new Color(1, 1, 1, 0);
        }
        Color loadingTemp = Loading.color;
        loadingTemp.a = 0;
        Loading.color = loadingTemp;
        return true;
    }
    public override void Terminate()
    {
        base.Terminate();
    }
    public override void Enter()
    {
        base.Enter();
        mActive = true;
        mFadeSeq = Tween.CreateSequence("Fade in", gameObject, delegate
        {
            mFadeSeq = null;
        }, 0.0f).AddClip(Tween.OnUpdate((FadeInDialog), 0.5f, EaseType.Linear, 0));
        mFadeSeq.Play();
        Entered();
    }
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        mActive = false;

        if (mFadeSeq != null)
        {
            mFadeSeq.ForceKill();
            mFadeSeq = null;
        }
        Tween.CreateSequence("FadeLoadScreen", gameObject, Exited).AddClip(Tween.OnUpdate((FadeOutDialog), 0.4f, EaseType.Linear, 0)).Play();


        TweenComp dotSeq = Tween.CreateComp("dots");
        for (int i = 0; i < Dots.Length; i++)
        {
            TweenSequence seq = dotSeq.AddSequence(Dots[i].gameObject);
            seq.AddClip(Tween.ScaleTo(Vector3.zero, 0.4f, EaseType.EaseOutQuad, 0));
        }
        dotSeq.Play();
    }
    void Update()
    {
        if (!mActive) return;

        time += Time.deltaTime;

        if (loopLimit < 8)
        {
            loopLimit = (int)(time / 0.2f);
        }
        // With fewer than 8 dots, the clamp keeps loopLimit below 8. It is then recomputed every
        // frame and drops back with time after each wrap.
        if (loopLimit > Dots.Length)
        {
            loopLimit = Dots.Length;
        }
        if (time >= timeLoop)
        {
            time -= timeLoop;
        }

        for (int i = 0; i < loopLimit; i++)
        {
            // Each dot's phase works as in the full load screen: a 0.2 s lag, wrapped into 1.6 s,
            // growing for 0.5 s and then shrinking over the remaining 1.1 s.
            float innertime = time - (i * 0.2f);
            if (innertime < 0)
            {
                innertime += 1.6f;
            }
            float doubleTime = innertime * 2;
            float halfError = (innertime - 0.5f) * (1 / (timeLoop - 0.5f));
            float colorFade = Easing.EaseFunction(EaseType.Linear)(0, 1, innertime / 1.6f);
            float r = (100 + (75 * colorFade)) / 255;
            float g = ((100 * 2) - (100 * colorFade)) / 255;
            if (innertime < 0.5f)
            {
                float val = Easing.EaseFunction(EaseType.EaseOutBack)(0, 1, doubleTime);
                Dots[i].transform.localScale = Vector3.one * val;
                Dots[i].color = new Color(r, g, 1, val);
            }
            else
            {
                float val = Easing.EaseFunction(EaseType.EaseInQuad)(1, 0, halfError);
                Dots[i].transform.localScale = Vector3.one * val;
                Dots[i].color = new Color(r, g, 1, val);
            }
        }
    }
    public void FadeOutDialog(float val)
    {
        Color tempColor = Loading.color;
        tempColor.a = Mathf.Lerp(mLastFadeVal, 0, val);
        Loading.color = tempColor;
    }
    public void FadeInDialog(float val)
    {
        mLastFadeVal = val;

        Color tempColor = Loading.color;
        tempColor.a = val;
        Loading.color = tempColor;
    }
}
