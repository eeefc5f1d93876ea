/*
 * A button row for the debug levels list. Each handler reads the level index stored as text in the
 * given GameObject's Text, parses it, and broadcasts it on the select, remove or edit signal for
 * DebugLevelsController to act on.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugLevelsButtonController : DialogController
{
    // Called when dialog manager pushes dialog onto top.
    public override void Enter()
    {
        base.Enter();

        this.Entered();
    }

    // Called when a dialog exit has started.
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        this.Exited();
    }

    public void DebugLevelSelect(GameObject go)
    {
        Logger.Log("Level Button Selected", 0, LogTag.Default);
        // int.Parse throws a FormatException if that text is not an integer.
        int levelIndex = int.Parse(go.GetComponent<Text>().text);
        Signal.Send(SigType.DebugLevelSelected, levelIndex);
    }

    public void DebugLevelRemove(GameObject go)
    {
        Logger.Log("Level Button Selected", 0, LogTag.Default);
        int levelIndex = int.Parse(go.GetComponent<Text>().text);
        Signal.Send(SigType.DebugLevelRemoved, levelIndex);
    }

    public void DebugLevelEdit(GameObject go)
    {
        Logger.Log("Level Button Selected", 0, LogTag.Default);
        int levelIndex = int.Parse(go.GetComponent<Text>().text);
        Signal.Send(SigType.DebugLevelEdit, levelIndex);
    }
}
