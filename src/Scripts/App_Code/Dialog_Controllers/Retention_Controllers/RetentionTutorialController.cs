/*
 * Shows a tutorial dialog that fades in over 0.5 s and can be closed only after two things have
 * happened: the player has clicked, and 3 seconds have passed since the fade-in finished.
 * HandleExit and HandleTimeMet each record their own event, and whichever comes second removes
 * both this dialog and "RetentionLostDialog". All fading goes through FadeContents.
 */
using Stores;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RetentionTutorialController : DialogController
{
    public Image Darken;
    public GameObject Contents;
    public List<Image> Presents;

    Graphic[] mContentGraphics;
    Image mPanelImage;

    bool mMinTimeMet;
    bool mClicked;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        mContentGraphics = Contents.GetComponentsInChildren<Graphic>();
        mPanelImage = Contents.GetComponent<Image>();
        mPanelImage.material = ColorUtils.LargeTutorialMaterial();

        // The contents start fully transparent so that Enter can fade them in.
        FadeContents(0.0f);

        Presents[0].sprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>("Present_Tiny1.png");
        // Any list longer than one must hold at least eight presents, because indices 1 to 7 are
        // filled here.
        if (Presents.Count > 1)
        {
            Presents[1].sprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>("Present_Small1.png");
            Presents[2].sprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>("Present_Medium1.png");
            Presents[3].sprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>("Present_Large1.png");
            Presents[4].sprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>("Present_Huge1.png");
            Presents[5].sprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>("Present_Gigantic1.png");
            Presents[6].sprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>("Present_Gigantic2.png");
            Presents[7].sprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>("Present_Gigantic3.png");
        }

        return(true);
    }

    public override void Terminate()
    {
        
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        // Entered runs as the completion callback of this fade, so the 3-second timer starts only
        // after the fade-in ends.
        Tween.CreateSequence("FadeInRetTut", gameObject, Entered).AddClip(
            Tween.OnUpdate(FadeIn, 0.5f, EaseType.Linear, 0.0f)).Play();
    }

    public override void Entered()
    {
        Wait.For(3.0f, HandleTimeMet);

        base.Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Tween.CreateSequence("FadeOutRetTut", gameObject, Exited).AddClip(
            Tween.OnUpdate(FadeOut, 0.3f, EaseType.Linear, 0.0f)).Play();
    }

    public void HandleExit()
    {
        mClicked = true;
        if (mMinTimeMet)
        {
            DialogManager.Instance.Remove("RetentionTutorialDialog");
            DialogManager.Instance.Remove("RetentionLostDialog");
        }
        
    }

    private void HandleTimeMet()
    {
        mMinTimeMet = true;
        if (mClicked)
        {
            DialogManager.Instance.Remove("RetentionTutorialDialog");
            DialogManager.Instance.Remove("RetentionLostDialog");
        }        
    }


    void FadeIn(float f)
    {
        FadeContents(f);
    }

    void FadeOut(float f)
    {
        // FadeOut runs the alpha in reverse: f from 0 to 1 gives alpha from 1 to 0, over 0.3 s.
        FadeContents(1.0f - f);
    }

    /// <summary>
    /// Sets the same alpha on every Graphic under Contents (including Contents itself) and on the
    /// panel material's "_Alpha", and sets the backdrop to 0.8 times that alpha. For example, a =
    /// 0.5 gives a backdrop alpha of 0.4.
    /// </summary>
    void FadeContents(float a)
    {
        for(int i=0; i<mContentGraphics.Length; i++)
        {
            Color c = mContentGraphics[i].color;
            mContentGraphics[i].color = new Color(c.r, c.g, c.b, a);
        }

        mPanelImage.material.SetFloat("_Alpha", a);
        Darken.color = new Color(0.0f, 0.0f, 0.0f, 0.8f * a);
    }
}
