/*
 * One row of the chapter jump list, showing "index: name", a colour swatch read from a hex text
 * field, and an indicator for the last chapter. Its actions find the chapter editor dialog by name
 * and call back into it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterJumpButtonController : DialogController 
{
    public Text ChapterName;
    int Index;
    bool IsLast;
    public Image LastIndicator;
    public InputField ColorString;
    public Image ChapterColor;

    public override bool Initialize(string name) 
    {
        base.Initialize(name);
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

    public void SetAnchoredPosition(Vector2 pos)
    {
        var rect = (gameObject.GetComponent<RectTransform>());
        rect.anchoredPosition = pos;
    }

    public void SetData(int index, string name, bool last)
    {
        ChapterName.text = index + ": " + name;
        Index = index;
        // SetColor reads Index, so Index must be assigned before this call.
        SetColor();
        SetLast(last);
    }

    public void Select()
    {
        ChapterEditorController chapterEditor = (ChapterEditorController)(DialogManager.Instance.GetDialog("ChapterEditorDialog"));
        // The jump happens first, and then the jump dialog removes itself.
        chapterEditor.JumpToChapter(Index);
        DialogManager.Instance.Remove("ChapterJumpDialog");
    }

    public void SelectLast()
    {
        ChapterEditorController chapterEditor = (ChapterEditorController)(DialogManager.Instance.GetDialog("ChapterEditorDialog"));
        chapterEditor.SetLastChapter(Index);
    }

    public void SetLast(bool isLast)
    {
        IsLast = isLast;
        LastIndicator.gameObject.SetActive(isLast);
    }

    public void UpdateChapterColor()
    {
        SetColor();
        ChapterEditorController chapterEditor = (ChapterEditorController)(DialogManager.Instance.GetDialog("ChapterEditorDialog"));
        chapterEditor.Unsaved = true;
    }

    public void SetColor()
    {
        // An empty field is filled from FullLevelsData.AreasList's hex colour. Whatever string
        // results is written to Game.Instance.Areas[Index], so typing in the field changes the
        // chapter data.
        string colStr = ColorString.text;
        
        if(string.IsNullOrEmpty(colStr))
        {
            colStr = Game.Instance.FullLevelsData.AreasList[Index].HexRingColor;
            ColorString.text = colStr;
        }

        ChapterColor.color = Utils.HexToColor(colStr);
        Game.Instance.Areas[Index].HexRingColor = colStr;
    }
}
