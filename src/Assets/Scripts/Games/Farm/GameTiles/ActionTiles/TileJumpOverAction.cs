/*
 * Moves a tile back to grid index To with a hop, playing the invalid-swap cue. The tile moves for
 * 0.25 s while its control object rises 0.2 locally and drops back, and its scale grows to 1.2
 * times normal size and returns. The second ScaleTo reports completion through ActionOnComplete on
 * TileActions. A tile with a spine object that is not part of a returning swap plays the spine
 * swap. Any other tile gets a shadow that drops and comes back while its alpha fades out and in.
 * There is no quick-play branch here.
 */
using UnityEngine;

/**
 * The TileJumpOverAction class is made for the Tile that is  returning back the 
 * "first" slot of an invalid Match3 swap. It gives the illusion of it moving 
 * on the Y axis by tweening the position, shadow and scale of the object.
 */

public class TileJumpOverAction : BaseAction
{
    private GameTile Tile;
    private int From;
    private int To;
    private bool Return;

	public TileJumpOverAction(GameTile t, int start, int end, bool returnSwap = false)
    {
        Tile = t;
        From = start;
        To = end;
        Return = returnSwap;
    }

	public override bool CanStart()
    {
        return true;
    }

	public override bool Start()
    {
        base.Start();

        GameTile current = Tile;
        Vector3 scale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1.0f);
        // With inner grid dimensions (x, y), the peak scale is (1.2x, 1.2y, 1.2).
        Vector3 target = scale * 1.2f;
        Vector3 position = Globals.Grid.GetPositionOf(To);

        Vector3 localpos = current.gameObject.transform.localPosition;
        Vector3 intermediate = localpos + ((position - localpos) * 0.5f);
        intermediate.y += 0.1f;

        current.gameObject.transform.localPosition = localpos;
        current.SetDepth(true);

        iTween.MoveTo(current.gameObject, iTween.Hash(
            "position", position,
            "time", 0.25f,
			"easeType", "easeInOutCubic"
        ));

        // This tween and the next run in sequence on the control object because the second is
        // delayed 0.125 s: it rises for 0.125 s, then falls back over the next 0.125 s.
        iTween.MoveTo(Tile.ControlObj, iTween.Hash(
            "position", new Vector3(0.0f, 0.2f, 0.0f),
            "time", 0.125f,
            "islocal", true,
            "easeType", "easeOutQuart"
        ));
        iTween.MoveTo(Tile.ControlObj, iTween.Hash(
            "position", Vector3.zero,
            "time", 0.125f,
            "delay", 0.125f,
            "islocal", true,
            "easeType", "easeInCubic"
        ));

        iTween.ScaleTo(current.gameObject, iTween.Hash(
            "scale", target,
            "time",0.15f,
			"easeType", "easeOutQuart"
        ));
        // The delay makes this ScaleTo finish at 0.125 + 0.15 = 0.275 s, just after the 0.25 s
        // move. Its completion reports the action as done.
        iTween.ScaleTo(current.gameObject, iTween.Hash(
            "scale", scale,
            "time",0.15f,
			"easeType", "easeInCubic",
            "delay", 0.125f,
            "oncompletetarget", Game.Instance.TileActions.gameObject, 
            "onComplete", "ActionOnComplete", 
            "oncompleteparams", this
        ));

        if (Tile.SpineAnimObj != null && !Return)
        {
            Tile.SpineSwap(Globals.Grid.GetDifferenceBetween(From, To));
        }
        else
        {
            // Animate the shadow up
            iTween.MoveTo(Tile.Shadow.gameObject, iTween.Hash(
                "position", new Vector3(0.0f, -0.15f, 0.0f),
                "time", 0.15f,
                "islocal", true,
                "easeType", "easeOutQuart" 
            ));
            iTween.MoveTo(Tile.Shadow.gameObject, iTween.Hash(
                "position", Vector3.zero,
                "time", 0.15f, 
                "islocal", true,
                "easeType", "easeInCubic",
                "delay", 0.125f
            ));

            // Chains ShadowOut and then ShadowIn, the latter with a 0.125 s delay, to pair with
            // the shadow's drop and return.
            Tween.CreateSequence("shadowOut", Tile.Shadow.gameObject).AddClip(Tween.OnUpdate(ShadowOut, 0.15f, EaseType.EaseOutQuart)).AddClip(Tween.OnUpdate(ShadowIn, 0.15f, EaseType.EaseInCubic, 0.125f)).Play();
        }

        AudioManager.Instance.PlayCue("Audio/Cues/TileSwapInvalid");

        return true;
    }

    // Update the shadow's alpha
    private void ShadowOut(float val)
    {
        // Fades alpha from 1.0 at a value of 0 down to 0.35 at a value of 1, the mirror of
        // ShadowIn.
        float alpha = (1.0f - val) * 0.65f + 0.35f;
        Tile.Shadow.color = new Color(1, 1, 1, alpha);
    }

    // Update the shadow's alpha
    private void ShadowIn(float val)
    {
        // Brings alpha back from 0.35 at a value of 0 to 1.0 at a value of 1.
        float alpha = 0.35f + (val * (1.0f - 0.35f));
        Tile.Shadow.color = new Color(1, 1, 1, alpha);
    }

}
