/*
 * Loads the goals HUD and, once it is ready, sends LevelReady with the level ID and ends.
 */
using UnityEngine;


public class ShowObjectivesAction : BaseAction
{
    public ShowObjectivesAction() {}

	public override bool CanStart ()
	{
        return true;
	}

    public override bool Start()
    {
        base.Start();

        Game.Instance.CurrentLevel.Goals.LoadHUD(()=>
            {
                Signal.Send(SigType.LevelReady, Game.Instance.CurrentLevel.Data.ID);
                End();
            }
        );
        return true;
    }

}
