/*
 * Breaks a cactus tile. Start plays the cue and the break animation and locks the tile. After 0.2
 * seconds in quick mode or 0.7 otherwise, it spawns the bloom effect, stops the tile's cascade,
 * unlocks it, destroys the tile object and ends the action.
 */
using UnityEngine;

public class CactusBreakAction : BaseAction
{
    private GameTile Tile;
    private bool Quick;

    public CactusBreakAction(GameTile t, bool quick)
    {
        Tile = t;
        Quick = quick;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        // The result of base.Start is not checked, so the steps below run even if the base refused
        // to start.
        base.Start();

        if (Tile == null)
        {
            End();
            return false;
        }

        AudioManager.Instance.PlayCue("Audio/Cues/Cactus_break", 0, null, true);

        Tile.Lock();

        var delay = Quick ? 0.2f : 0.7f;



        Tile.SpineAnimObj.PlayAnimation("break", false);

        // End runs only inside this delayed callback, so the set waits for the whole break before
        // counting this action as done.
        Wait.For(delay, () =>
        {
            // Start effect
            GameObject co = ResourceManager.Create("CactusBloom", Tile.transform.position);
            co.GetComponent<CactusBreakEffect>().Initialize();

            Tile.StopCurrentCascade();
            Tile.Unlock();
           
            // Clear tile...bounce
            Globals.Board.DestroyTileObject(Tile, Tile.Index, true);
            End();

        });

        return true;
    }
}
