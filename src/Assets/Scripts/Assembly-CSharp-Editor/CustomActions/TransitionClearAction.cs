/*
 * Removes the screen transition dialog if it is open and ends when the removal completes, or ends
 * at once if none is open. Either way, level music starts with a 2 second fade right after the
 * removal is requested.
 */
using System.Collections.Generic;
using UnityEngine;


public class TransitionClearAction : BaseAction
{
    public TransitionClearAction() {}

    public override bool CanStart ()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();

        DialogController dialog = DialogManager.Instance.GetDialog("ScreenTransition");

        if(dialog)
        {
            DialogManager.Instance.Remove("ScreenTransition", ()=> 
                {
                    End();
                });
        }
        else 
        {
            End();
        }

        float fadeTime = 2f;

        MusicManager.Instance.StartLevelMusic(fadeTime);

        return true;
    }
}
