/*
 * A debug level picker that slides up from below. It builds one button module for each entry of
 * the game's levels list, stacks the rows vertically, stores each row's list index in its "Index"
 * Text, and then fills the score and star displays from save data. Row buttons broadcast signals
 * carrying that index. On select it exits to main and moves to the level after the dialog is
 * removed; on edit it starts the level editor the same way; on remove it deletes the list entry
 * and rebuilds every row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class DebugLevelsController : DialogController
{
    /// <summary>
    /// Refers to the list object Game.Instance.LevelsList itself, so a removal made by
    /// RemoveLevelAt is seen here too.
    /// </summary>
    private List<LevelData> Levels;
    public GameObject LevelsPanel;
    /// <summary>
    /// Holds the index chosen on select or edit; the select delegate reads it when it runs.
    /// </summary>
    private int mSelectedLevel;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        Signal.AddListener<int>(SigType.DebugLevelSelected, HandleLevelSelected, true);
        Signal.AddListener<int>(SigType.DebugLevelRemoved, HandleRemoveLevel, true);
        Signal.AddListener<int>(SigType.DebugLevelEdit, HandleEditLevel, true);

        // Starts 980 units lower so that the 980-unit SlideUp in Enter brings it into place.
        this.MoveBy(this.gameObject, new Vector3(0, -980, 0));

        this.Levels = Game.Instance.LevelsList;

        AddLevelButtons();
        return true;
    }

    public override void Terminate()
    {
        Signal.RemoveListener<int>(SigType.DebugLevelSelected, HandleLevelSelected);
        Signal.RemoveListener<int>(SigType.DebugLevelRemoved, HandleRemoveLevel);
        Signal.RemoveListener<int>(SigType.DebugLevelEdit, HandleEditLevel);

        base.Terminate();
    }

    // Called when dialog manager pushes dialog onto top.
    public override void Enter()
    {
        base.Enter();

        // Entered fires only when the one-second slide ends.
        this.SlideUp(this.gameObject, 980, 1f, Entered, 0f, EaseType.EaseOutQuart);
    }

    // Called when a dialog exit has started.
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        // Exited is deferred until the slide down finishes.
        this.SlideDown(this.gameObject, 980, 1f, this.Exited, 0f, EaseType.EaseOutQuad);
    }

    public override void Exited()
    {
        base.Exited();
    }

    private void AddLevelButtons()
    {
        Logger.Log("Adding Levels Button", 0, LogTag.Default);
        for (int i = 0; i < this.Levels.Count; i++)
        {
            Logger.Log("Found Level: " + this.Levels[i].Name, 0, LogTag.Default);
            Logger.Log("Levels Panel is " + LevelsPanel.name, 0, LogTag.Default);
            DialogController btn = DialogManager.Instance.AddModule("DebugLevelsButton", this, LevelsPanel);

            RectTransform rectTransform = btn.gameObject.GetComponent<RectTransform>();
            // Rows stack downward by their own height: with an 80-unit row, row 2 sits at y =
            // -160.
            rectTransform.anchoredPosition = new Vector3(0, -rectTransform.rect.height * i, 0);

            string name = this.Levels[i].Name + " (" + this.Levels[i].Width + "x" + this.Levels[i].Height + ")";
            // The label lives at the first child of the first child; a level 8 wide and 9 high
            // reads "Name (8x9)".
            btn.gameObject.transform.GetChild(0).GetChild(0).gameObject.GetComponent<Text>().text = name;

            // save the ID as a Child of the button in a text field
            btn.gameObject.transform.FindChild("Index").gameObject.GetComponent<Text>().text = i.ToString();   
        }

        this.UpdateLevelScoreUI();
    }

    public void UpdateLevelScoreUI()
    {
        if (this.Levels != null)
        {
            SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetSaveLoadFile();

            // Now that the panel is made and gameobjects loaded in, load in the text and images that relate to player data scores
            for (int count = 0; count < this.Levels.Count; count++)
            {
                // Relies on the panel's child order matching the order of Levels, which holds
                // because AddLevelButtons adds rows in list order after ClearLevelButtons has
                // detached the old ones.
                Transform levelTransform = LevelsPanel.gameObject.transform.GetChild(count);
                if (levelTransform != null)
                {
                    LevelSaveData levelSave = SaveUtils.GetLevelSaveData(this.Levels[count].ID);

                    // Set Score Text
                    levelTransform.transform.GetChild(0).GetChild(1).gameObject.GetComponent<Text>().text = "Score: " + levelSave.Score;

                    // Star Count
                    int starCount = levelSave.StarCount;
                    // Stars one to three are children 2, 3 and 4 of the row's first child. Each
                    // branch sets all three, so starCount 2 shows 2 and 3 and hides 4, and a lower
                    // count hides stars shown before.
                    if (starCount > 0)
                    {
                        levelTransform.transform.GetChild(0).GetChild(2).gameObject.SetActive(true);
                        if (starCount > 1)
                        {
                            levelTransform.transform.GetChild(0).GetChild(3).gameObject.SetActive(true);
                            if (starCount > 2)
                            {
                                levelTransform.transform.GetChild(0).GetChild(4).gameObject.SetActive(true);
                            }
                            else
                            {
                                levelTransform.transform.GetChild(0).GetChild(4).gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            levelTransform.transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
                            levelTransform.transform.GetChild(0).GetChild(4).gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        levelTransform.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
                        levelTransform.transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
                        levelTransform.transform.GetChild(0).GetChild(4).gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public void HandleLevelSelected(int index)
    {
        // An index at or past the end of the list is ignored.
        if (index >= Levels.Count)
        {
            return;
        }

		Logger.Log("Handleing Level Selected", 0, LogTag.Default);

        // Leaves any current level now, while the move to the chosen level waits for the
        // exit-complete action.
        Game.Instance.ExitToMain();

        this.mSelectedLevel = index;
        ExitCompleteAction = delegate
        {
            Game.Instance.TransitionToLevel(mSelectedLevel);
        };

        // Passing the action makes TransitionToLevel run after the dialog's exit finishes.
        DialogManager.Instance.Remove("DebugLevelsUI", this.ExitCompleteAction);
    }

    public void HandleRemoveLevel(int index)
    {
        // Removes the entry from the shared list, then rebuilds every row so the indices stored in
        // the Index texts match the shortened list.
        RemoveLevelAt(index);
        ClearLevelButtons();
        AddLevelButtons();
    }

    private void RemoveLevelAt(int index)
    {
        Game.Instance.LevelsList.RemoveAt(index);
    }

    private void ClearLevelButtons()
    {
        foreach (Transform child in LevelsPanel.transform)
        {
            // Destroy takes effect only at the end of the frame, so DetachChildren on the next
            // step is what empties the panel at once, before the rows are rebuilt.
            Object.Destroy(child.gameObject);
        }
        LevelsPanel.transform.DetachChildren();
    }

    public void HandleEditLevel(int index)
    {
        if (index >= Levels.Count)
        {
            return;
        }

        Logger.Log("Handle Edit Level " + index, 0, LogTag.Default);
        this.mSelectedLevel = index;

        ExitCompleteAction = delegate
        {
            // Uses the captured index to open the editor on the chosen level once removal
            // finishes.
            LevelEditor.Instance.StartUp(false, index);
        };

        DialogManager.Instance.Remove("DebugLevelsUI", this.ExitCompleteAction);
    }
}
