/*
 * Chapter selection screen. Initialize builds up to four chapter cards 1050 units below their
 * slots, raises Buttons by 200 and makes Background transparent. Enter removes MapHUD, slides the
 * cards up one after another, drops the buttons and fades the background in; Entered fires when
 * that fade ends. Exit raises the buttons, fades the background after 0.5 s, and sends the cards
 * off sideways, calling Exited when the card tweens complete. CloseNavigator restores MapHUD and
 * the menu panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChapterNavigationController : DialogController
{
    public GameObject Background;
    public GameObject Buttons;

    public GameObject ScrollContent;

    /// <summary>
    /// Cards are kept in creation order. That order sets the entrance stagger and the exit
    /// direction.
    /// </summary>
    private List<ChapterNavigationModuleController> mChapterCards = new List<ChapterNavigationModuleController>();

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        MoveBy(Buttons, new Vector2(0, 200));
        FadeContents(Background, 1f, 0f, 0f, null, 0f, EaseType.EaseOutQuart);
        CreateChapterCards();
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        AnimateIn ();
        DialogManager.Instance.Remove("MapHUD", null);
        SlideDown(Buttons, 200, 0.75f, null, 0f, EaseType.EaseOutQuad);
        FadeContents(Background, 0f, 1f, 1f, new System.Action(base.Entered), 0f, EaseType.EaseOutQuart);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        SlideUp(Buttons, 200f, 0.75f, null, 0f, EaseType.EaseOutQuart);
        FadeContents(Background, 1f, 0f, 0.75f, null, 0.5f, EaseType.EaseOutQuart);

        TweenComp comp = Tween.CreateComp("chapters");

        for(int i = 0; i < mChapterCards.Count; i++)
        {
            TweenSequence seq = comp.AddSequence(mChapterCards[i].gameObject, null, 0f);

            // Even-indexed cards leave to the left and odd-indexed cards to the right, each 600
            // units scaled by UIScale.
            if(i % 2 == 0)
            {
                seq.AddClip(Tween.MoveTo(new Vector3(-600 * DialogManager.Instance.UIScale, 0, 0), 1f, EaseType.EaseOutQuad, 0f, true));
            }
            else
            {
                seq.AddClip(Tween.MoveTo(new Vector3(600 * DialogManager.Instance.UIScale, 0, 0), 1f, EaseType.EaseOutQuad, 0f, true));
            }
            
        }

        comp.Play();
        // Exited runs when the card comp completes, not when the button or background tweens end.
        comp.OnComplete = new System.Action(base.Exited);
    }

    private void CreateChapterCards()
    {
        // Chapter n gets a card only if n < Count - 1, and the first failed check stops, so the
        // cards are always consecutive from chapter 1. With Count 4, chapters 1 and 2 get cards.
        // With Count 6 or more, all four do. Chapter 0 never gets a card here.
        if(1 < Game.Instance.ChapterList.Count - 1)
        {
            ChapterNavigationModuleController thumb1 = (ChapterNavigationModuleController)DialogManager.Instance.AddModule("ChapterThumb", this, ScrollContent);
            // Each slot has a fixed anchored position and tilt in degrees.
            thumb1.SetOrientation(new Vector2(-160f, -100f), 2.5f);
            thumb1.SetChapter(1, "Chapter1Thumb");
            // This 1050 drop is undone by the +1050 move in AnimateIn.
            MoveBy(thumb1.gameObject, new Vector3(0, -1050, 0));
            mChapterCards.Add(thumb1);
        }
        else
        {
            return;
        }

        if (2 < Game.Instance.ChapterList.Count - 1)
        {
            ChapterNavigationModuleController thumb2 = (ChapterNavigationModuleController)DialogManager.Instance.AddModule("ChapterThumb", this, ScrollContent);
            thumb2.SetOrientation(new Vector2(160f, -150f), -2f);
            thumb2.SetChapter(2, "Chapter2Thumb");
            MoveBy(thumb2.gameObject, new Vector3(0, -1050, 0));
            mChapterCards.Add(thumb2);
        }
        else
        {
            return;
        }

        if (3 < Game.Instance.ChapterList.Count - 1)
        {
            ChapterNavigationModuleController thumb3 = (ChapterNavigationModuleController)DialogManager.Instance.AddModule("ChapterThumb", this, ScrollContent);
            thumb3.SetOrientation(new Vector2(-160f, -525f), -1f);
            thumb3.SetChapter(3, "Chapter3Thumb");
            MoveBy(thumb3.gameObject, new Vector3(0, -1050, 0));
            mChapterCards.Add(thumb3);
        }
        else
        {
            return;
        }

        if(4 < Game.Instance.ChapterList.Count - 1)
        {
            ChapterNavigationModuleController thumb4 = (ChapterNavigationModuleController)DialogManager.Instance.AddModule("ChapterThumb", this, ScrollContent);
            thumb4.SetOrientation(new Vector2(160f, 575f), 2f);
            thumb4.SetChapter(4, "Chapter4Thumb");
            MoveBy(thumb4.gameObject, new Vector3(0, -1050, 0));
            mChapterCards.Add(thumb4);
        }        
    }

    private void AnimateIn()
    {
        TweenComp comp = Tween.CreateComp("chapters");

		for(int i = 0; i < mChapterCards.Count; i++)
        {
			TweenSequence seq = comp.AddSequence(mChapterCards[i].gameObject, null, 0.25f);
            // Card i's clip waits an extra i × 0.25 s, so the cards rise one after another.
            seq.AddClip(Tween.MoveTo(new Vector3(0, 1050 * DialogManager.Instance.UIScale, 0), 0.75f, EaseType.EaseOutCubic, i * 0.25f, true ));
        }

		comp.Play();
    }

    /// <summary>
    /// Same steps as a card's SelectChapter, minus the map transition.
    /// </summary>
    public void CloseNavigator()
    {
        DialogManager.Instance.Remove("ChapterNavigationDialog");
        DialogManager.Instance.Show("MapHUD");
        DialogManager.Instance.Show("MenuPanelDialog");
    }    
}
