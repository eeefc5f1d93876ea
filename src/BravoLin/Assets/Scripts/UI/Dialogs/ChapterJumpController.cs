/*
 * Fills a list with one jump button per chapter, stacked 50 units apart, flagging the chapter
 * equal to Game.Instance.LastChapter. The dialog is moved under the tutorials canvas container,
 * which is switched on first.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChapterJumpController : DialogController 
{
    public GameObject Content;
    public List<ChapterJumpButtonController> Chapters = new List<ChapterJumpButtonController>();

    public override bool Initialize(string name) 
    {
        base.Initialize(name);
        Game.Instance.Tutorials.CanvasContainer.gameObject.SetActive(true);
        // Passing false keeps the dialog's local layout values instead of its world position.
        this.gameObject.transform.SetParent(Game.Instance.Tutorials.CanvasContainer, false);
        FillChapters();
        return true;
    }

    public override void Terminate() 
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    void FillChapters()
    {
        Chapters.Clear();

        for (int i = 0; i < Game.Instance.ChapterList.Count; i++)
        {
			ChapterJumpButtonController level = (ChapterJumpButtonController)DialogManager.Instance.AddModule("ChapterJumpButtonModule", this, Content);
			level.SetAnchoredPosition(new Vector2(0, - i * 50.0f));
			level.SetData(i, Game.Instance.ChapterList[i].Data.Name, Game.Instance.LastChapter == i);
            Chapters.Add(level);
        }

    }

    public void SetLastChapter(int last)
    {
        // Only the button whose index equals last is flagged, and an out-of-range value clears
        // every flag.
        for (int i = 0; i < Chapters.Count; i++)
        {
            Chapters[i].SetLast(i == last);
        }
    }
}
