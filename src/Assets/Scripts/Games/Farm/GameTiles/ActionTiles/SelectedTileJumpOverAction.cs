/*
 * Moves the tile in the first slot of a swap to grid index To. In quick play this is a 0.1 s slide
 * whose tween calls End. Otherwise parallel iTweens move the tile for 0.3 s and, after a 0.12 s
 * delay, bring the control object and shadow back to local zero, restore the tile's scale and fade
 * the shadow's alpha up. Completion is reported when the ScaleTo finishes, through
 * ActionOnComplete on TileActions with this action. The spine swap animation plays only for tiles
 * that have a spine object and are not part of a returning swap.
 */
using UnityEngine;

/**
 * The SelectedTileJumpOverAction class is made for the Tile that is actively moving in the 
 * "first" slot of a Match3 swap. It gives the illusion of it moving on the Y axis
 * by tweening the position, shadow and scale of the object.
 */

public class SelectedTileJumpOverAction : BaseAction
{
    private GameTile Tile;
    private int From;
    private int To;
    private bool Return;

    public SelectedTileJumpOverAction(GameTile t, int start, int end, bool returnSwap = false)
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
        Vector3 position = Globals.Grid.GetPositionOf(To);
        
        // This is the normal tile size, which the ScaleTo returns the tile to.
        Vector3 scale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1.0f);

        if (Globals.QuickPlay)
        {
            TweenComp tween = Tween.CreateComp("SlideBounceTileAction");
            var seq = tween.AddSequence(Tile.gameObject, End);
            seq.AddClip(Tween.MoveTo(position, 0.1f, EaseType.EaseInQuad));
            tween.Play();
        }
        else
        {
            if (Tile.SpineAnimObj != null && !Return)
            {
                Tile.SpineSwap(Globals.Grid.GetDifferenceBetween(From, To));
            }

            Vector3 localpos = current.gameObject.transform.localPosition;

            Vector3 intermediate = localpos + ((position - localpos) * 0.5f);
            intermediate.y += 0.15f;

            current.gameObject.transform.localPosition = localpos;

            iTween.MoveTo(current.gameObject, iTween.Hash(
                "position", position,
                "time", 0.3f,
                "easeType", "easeOutQuad"
            ));

            iTween.MoveTo(Tile.ControlObj, iTween.Hash(
                "position", Vector3.zero,
                "time", 0.18f,
                "delay", 0.12f,
                "islocal", true,
                "easeType", "easeInCubic"
            ));

            // The ScaleTo finishes after 0.12 + 0.15 = 0.27 s, slightly before the 0.3 s move, and
            // its completion is what reports the action as done.
            iTween.ScaleTo(current.gameObject, iTween.Hash(
                "scale", scale,
                "time", 0.15f,
                "delay", 0.12f,
                "easeType", "easeOutCubic",
                "oncompletetarget", Game.Instance.TileActions.gameObject, 
                "onComplete", "ActionOnComplete", 
                "oncompleteparams", this
            ));

            // Animate the shadow up
            iTween.MoveTo(Tile.Shadow.gameObject, iTween.Hash( 
                "position", Vector3.zero,
                "time", 0.15f,
                "islocal", true,
                "easeType", "easeOutQuart",
                "delay", 0.12f)
            );

            // Drives ShadowIn over 0.15 s after the same 0.12 s delay.
            Tween.CreateSequence("shadowOut", Tile.Shadow.gameObject).AddClip(Tween.OnUpdate(ShadowIn, 0.15f, EaseType.EaseInQuad, 0.12f)).Play();
            AudioManager.Instance.PlayCue("Audio/Cues/TileSwap");
        }

        return true;
    }

    // Update the shadow's alpha
    private void ShadowIn(float val)
    {
        // Maps the tween value onto alpha 0.35 to 1.0; for example, 0.5 gives 0.35 + 0.5 × 0.65 =
        // 0.675.
        float alpha = 0.35f + (val * (1.0f - 0.35f));
        Tile.Shadow.color = new Color(1, 1, 1, alpha);
    }

}
