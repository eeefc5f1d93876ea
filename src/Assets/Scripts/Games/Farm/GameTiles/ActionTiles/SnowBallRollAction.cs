using UnityEngine;

/**
 * 
 * The SnowballRollAction class is made for the Tile that is "rolling". It gives the illusion 
 * of the piece rolling on its axes while using new set of animations to give the object more
 * character while moving on the game board
 */

public class SnowballRollAction : BaseAction
{
    private GameTile Tile;
    private int From;
    private int To;
    private bool Resume;

    public SnowballRollAction(GameTile t, int start, int end, bool resume)
    {
        Tile = t;
        From = start;
        To = end;
        Resume = resume;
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
        TweenComp tween   = Tween.CreateComp("SlideBounceTileAction");
        var seq = tween.AddSequence(Tile.gameObject, End);

        // Figure out the Z depth
        int row = Globals.Grid.GetRowOfIndex(Tile.Index);
        // Depth is 400 + row * 10, using the row the tile starts in: row 3 gives 430.
        int depth = row * 10;
        // Assumes the tile has a SpineAnimObj, in QuickPlay as well.
        Tile.SpineAnimObj.SetDepth((400) + depth);

        Direction direction = Globals.Grid.GetDifferenceBetween(From, To);

        if (Globals.QuickPlay)
        {
            seq.AddClip(Tween.MoveTo(position, 0.1f, EaseType.EaseInQuad));
            tween.Play();
        }
        else
        {
            Vector3 localpos = current.gameObject.transform.localPosition;
            // Z jumps to the target first, so only x and y are tweened.
            localpos.z = position.z;
            current.gameObject.transform.localPosition = localpos;
            seq.AddClip(Tween.MoveTo(position, 0.3f, EaseType.EaseOutCubic));
            tween.Play();
            // A tile that has already swapped uses the "2" animation variants.
            bool doubleroll = Tile.Swaps > 0;

            string anim = "";
            // The name is built from direction: x == 1 maps to Left and x == -1 to Right. For
            // example, Resume with y == -1 on a double roll gives "rollBackDown2". A direction
            // matching none of the branches leaves the name empty.
            if (direction.x == 1)
            {
                anim = "roll" + (Resume ? "Back" : "") + "Left" + (doubleroll ? "2" : "");
            }
            else if (direction.x == -1)
            {
                anim = "roll" + (Resume ? "Back" : "") + "Right" + (doubleroll ? "2" : "");
            }
            else if (direction.y == 1)
            {
                anim = "roll" + (Resume ? "Back" : "") + "Up" + (doubleroll ? "2" : "");
            }
            else if (direction.y == -1)
            {
                anim = "roll" + (Resume ? "Back" : "") + "Down" + (doubleroll ? "2" : "");
            }

            Tile.SpineAnimObj.PlayAnimation(anim, false, null);
        }

        return true;
    }

}
