/*
 * Resumes the current level, passing true then false, and ends right after.
 */
using UnityEngine;


public class StartGameAction : BaseAction
{
    public StartGameAction() {}

	public override bool CanStart ()
	{
        return true;
	}

    public override bool Start()
    {
        base.Start();

        Game.Instance.CurrentLevel.Resume(true, false);

        End();

        return true;
    }
}
