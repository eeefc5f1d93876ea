/*
 * Advances a snowball tile by one growth stage according to its Swaps count and collects it at the
 * last stage. With more than one swap it plays grow2 and continues in CollectSnowman when the
 * animation finishes; with exactly one it plays grow1 and ends at once. When the level has a
 * Snowball objective, a collect effect is spawned and the tile is destroyed. Otherwise it plays
 * the melt animation and DestroySnowman removes it.
 */
using UnityEngine;

public class SnowballAction : BaseAction
{
    private GameTile Snowball;
    private GameObject CollectObject;

    public SnowballAction(GameTile snowball)
    {
        Snowball = snowball;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    { 
        base.Start();
        // With Swaps at zero or below, neither branch runs and Start itself does not end the
        // action.
        if (Snowball.Swaps > 1)
        {
            Snowball.SpineAnimObj.PlayAnimation("grow2", false, CollectSnowman);
            AudioManager.Instance.PlayCue("Audio/Cues/TileSnowmanStage2", 0, true);
        }
        else if (Snowball.Swaps > 0)
        {
            Snowball.SpineAnimObj.PlayAnimation("grow1");
            AudioManager.Instance.PlayCue("Audio/Cues/TileSnowmanStage1", 0, true);           
            End();
        }
        return true;
    }
    
    public void CollectSnowman()
    {
        Debug.LogWarning("Handling Achievement");
        GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_COLLECT_SNOWMAN");
        
        if (Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.Snowball))
        {
            CollectObject = ResourceManager.Create("FX_SnowmanCollectObjective", Snowball.TileObj.transform.position);
            ObjectiveCollectionHandler postEffect = CollectObject.GetComponent<ObjectiveCollectionHandler>();
            // The objective is credited 0.38 s after the effect spawns, the tile is destroyed
            // immediately, and the action ends at 0.4 s.
            Wait.For(0.38f, () =>
            {
                postEffect.Activate(ObjectiveType.Snowball);              
            });
            Game.Instance.CurrentLevel.Board.DestroyTileObject(Snowball, Snowball.Index, true);
            Wait.For(0.4f, End);
        }
        else
        {
            Snowball.SpineAnimObj.PlayAnimation("melt", false, DestroySnowman);
        }
        AudioManager.Instance.PlayCue("Audio/Cues/TileSnowmanHopAway", 0, true);
    }

    public void DestroySnowman()
    {
        Game.Instance.CurrentLevel.Board.DestroyTileObject(Snowball, Snowball.Index, true);
        End();
    }   
}
