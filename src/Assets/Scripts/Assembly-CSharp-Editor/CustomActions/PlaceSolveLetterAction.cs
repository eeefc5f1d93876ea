/*
 * Plays a color change effect at the tile's grid position. When the effect calls back, the letter
 * manager assigns a fill letter to the tile and the action ends. If the effect object or its
 * component cannot be made, the action ends without assigning a letter.
 */
using UnityEngine;


public class PlaceSolveLetterAction : BaseAction
{
    GameTile mTile;

    public PlaceSolveLetterAction(GameTile t)
    { 
        mTile = t;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        GameObject go = ResourceManager.Create("ColorChangeEffect");

        if(go == null)
        {
            End();
            return true;
        }

        ColorChangeEffect effect = go.GetComponent<ColorChangeEffect>();

        if(effect == null)
        {
            End();
            return true;
        }

        effect.Initialize(Globals.Grid.GetPositionOf(mTile.Index), () =>
        {
            Game.Instance.CurrentLevel.LetterManager.AssignLetterToTile(mTile, DistributionListType.Fill);
            End();
        });

        return true;
    }
}
