/*
 * One chapter card. SetOrientation places and tilts it. SetChapter loads the thumbnail and totals
 * the saved stars over the chapter's level markers into the bound Stars text. SelectChapter closes
 * the navigator, restores the map HUD and menu panel, and moves the map to the stored chapter.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterNavigationModuleController : DialogController
{
    public RectTransform Content;
    public Image Background;

    public string Stars
    {
        get { return mStars; }
        // The setter refreshes the Stars binding, so the UI text follows each assignment.
        set { mStars = value; UIBindings.Instance.Refresh("Stars"); }
    }

    /// <summary>
    /// Left at 0 until SetChapter accepts an index.
    /// </summary>
    private int ChapterIndex;
    private string mStars = "00/00";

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
        base.Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        base.Exited();
    }

    public void SetOrientation(Vector2 pos, float rot)
    {
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        rect.anchoredPosition = pos;

        Content.transform.localEulerAngles = new Vector3(0, 0, rot);
    }

    public void SetChapter(int index, string sprite)
    {
        // An index past the chapter list returns early, leaving the sprite, Stars and ChapterIndex
        // unchanged.
        if(index >= Game.Instance.ChapterList.Count)
        {
            return;
        }

        SaveLoadManager.SaveLoadFile slFile = SaveLoadManager.Instance.GetSaveLoadFile();

        Background.sprite = ResourceManager.GetSprite(sprite);
        Chapter chap = Game.Instance.ChapterList[index];

        // Each level marker adds 3 to the maximum and its saved star count to the total. Other
        // marker types are skipped. For example, 10 level markers with 17 saved stars give 17/30.
        int maxStars = 0;
        int stars = 0;
        for (int i = 0; i < chap.Markers.Count; i++)
        {
            if (chap.Markers[i].Type == MarkerType.Level)
            {
                LevelSaveData data = SaveUtils.GetLevelSaveData(chap.Markers[i].Id);
                int starz = data.StarCount;
                stars += starz;
                maxStars += 3;
            }
        }

        ChapterIndex = index;

        Stars = stars.ToString() + "/" + maxStars.ToString();
    }

    public void SelectChapter()
    {
        DialogManager.Instance.Remove("ChapterNavigationDialog");
        DialogManager.Instance.Show("MapHUD");
        DialogManager.Instance.Show("MenuPanelDialog");

        // The map transition runs after the dialogs are swapped.
        Game.Instance.TransitionToMap(true, ChapterIndex);
    }
}
