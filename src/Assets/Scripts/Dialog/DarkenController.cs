/*
 * Dims the screen with an overlay. Entering fades Darken from 0 to 0.75 over 1 s, and exiting
 * fades it back to 0. Entered and Exited are passed as fade callbacks, so the dialog's enter and
 * exit finish only when the fade does.
 */
using UnityEngine;

public class DarkenController : DialogController
{
    public GameObject Darken;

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
        
		Fade(Darken, 0f, 0.75f, 1f, Entered, 0f, EaseType.EaseOutQuad);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);      

		Fade(Darken, 0.75f, 0f, 1f, Exited, 0f, EaseType.EaseOutQuad);
    }
}
