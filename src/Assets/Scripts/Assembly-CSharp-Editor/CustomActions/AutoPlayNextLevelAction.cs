/*
 * Asks the current map manager to play the next level, then ends as soon as that call returns.
 */
using UnityEngine;

public class AutoPlayNextLevelAction : BaseAction
{
    public AutoPlayNextLevelAction() {}

    public override bool CanStart() 
    {
        return true;
    }

    public override bool Start() 
    {
        Game.Instance.CurrentMapManager.PlayNextLevel();
        End();
        return true;
    }
}
