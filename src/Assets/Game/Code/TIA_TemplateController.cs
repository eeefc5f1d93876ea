/*
 * Bobs a single sprite: Play logs, builds a sequence that moves Sprite up a small step and then
 * back down with a bounce ease, and starts it, while Stop force-kills that sequence.
 */
using UnityEngine;
using UnityEngine.UI;


public class TIA_TemplateController : TutorialImageModuleController 
{
    public GameObject Sprite;
    private TweenSequence Seq;

	public override void Play()
    {
        Logger.Log("Play Template Animation...", 1);

        Seq = Tween.CreateSequence("test", Sprite, null, 1);

        Seq.AddClip(Tween.MoveTo(new Vector3(0, 4, 0), 0.6f, EaseType.EaseOutCubic, 0, true));
        Seq.AddClip(Tween.MoveTo(new Vector3(0, -4, 0), 1, EaseType.EaseOutBounce, 0, true));

        Seq.Play();
	} 

	public override void Stop()
    {
        Logger.Log("Stop Template Animation...", 1);

        // Seq stays null until Play has run once.
        if (Seq != null)
        {
            Seq.ForceKill();
        }
    }
}
