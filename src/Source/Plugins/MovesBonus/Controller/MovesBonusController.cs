/*
 * Shows a bonus dialog, tinted to match the current level's theme, which slides its content into
 * view, plays a flower animation and a stinger cue, then removes itself. Initialize colors the
 * titles and banner and offsets the content 600 units up. Enter starts the flower after a short
 * delay and tweens the content down. Entered schedules the dialog's own removal, and Exit tweens
 * the content away before Exited runs.
 */
using UnityEngine;

using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class MovesBonusController : DialogController
{
  public GameObject Flower;

  public GameObject ContentContainer;
  public Image Banner;
  public List<Text> Titles;

  //====================================
  //API Functions
  //====================================
	public override bool Initialize(string name)
	{

    base.Initialize(name);
    LifeFocusType theme = Game.Instance.Progress.GetThemeOfLevel(Globals.Level.Data.ID);
    // Places the content 600 units above its resting spot, which is where Enter's tween starts
    // from.
    MoveBy(ContentContainer, new Vector3(0, 600, 0));

    for (int i = 0; i < Titles.Count; i++)
    {
      Titles[i].color = ColorUtils.LifeFocusButtonColor(theme);
    }

    Banner.material = ColorUtils.BonusBannerMat(theme);
    
    return true;
	}
	public override void Terminate()
	{

    base.Terminate();
	}
  public override void Enter()
  {
    base.Enter();

    SkeletonAnimation flowerAnimation = Flower.GetComponentInChildren<SkeletonAnimation>();
    // A time scale of 0 freezes the flower until the callback 0.3 s later starts "appear" at half
    // speed.
    flowerAnimation.timeScale = 0;
    Wait.For(0.3f, delegate () {
      flowerAnimation.AnimationName = "appear";
      flowerAnimation.timeScale = 0.5f;
    });
    var pos = new Vector3(0, -600, 0) * DialogManager.Instance.UIScale;

    TweenSequence seq = Tween.CreateSequence("enter", ContentContainer, Entered);
    seq.AddClip(Tween.MoveTo(pos, 1f, EaseType.EaseOutBack));
    seq.Play();

    AudioManager.Instance.PlayCue("Audio/Cues/GameSolvedStinger");
  }

  public override void Entered()
  {
    // The dialog removes itself by its registered name one second after entering, so no input is
    // needed to close it.
    Wait.For(1.0f, delegate () {DialogManager.Instance.Remove("MovesBonusDialog");});
    base.Entered();
  }



  public override void Exit(bool terminate)
  {
    base.Exit(terminate);

    var pos = new Vector3(0, -600, 0) * DialogManager.Instance.UIScale;

    TweenSequence seq = Tween.CreateSequence("exit", ContentContainer, Exited, 0.35f);
    seq.AddClip(Tween.MoveTo(pos, 0.75f, EaseType.EaseInBack));
    seq.Play();
  }
}
