/*
 * Runs one operation on the obstacle tile at a grid index: removing thorns with a shrink
 * animation, destroying a consumer, damaging a generator or resetting one. The constructor looks
 * up the obstacle once and fills a map from each Type name to its handler. Start dispatches
 * through that map using the chosen Type's name. Each handler ends the action, and a missing
 * obstacle ends it with no change.
 */
using System.Collections.Generic;

public class ObstacleAction : BaseAction 
{
	public enum Type
	{
		RemoveThorns,
		RemoveConsumer,
		HitGenerator,
		ResetGenerator,
	}

    public int Index;
    public Type Combo;
    public ObstacleTile CenterTile;
    /// <summary>
    /// Keys are enum name strings. Every Type value needs an entry in SetActions, or the lookup in
    /// Start throws KeyNotFoundException.
    /// </summary>
    public Dictionary<string, System.Action> Actions = new Dictionary<string, System.Action>();
    
    public ObstacleAction(int center, Type combo, System.Action endAction = null) 
    {
        Index = center;
        Combo = combo;
        // The obstacle is looked up at construction, so one that appears or is removed before
        // Start is not seen.
        CenterTile = Globals.Grid.GetObstacleTileAt(Index);

        // Stores the optional caller callback on the base action's EndCallback.
        EndCallback = endAction;
        SetActions();
    }

    public void SetActions()
    {
        // Clearing first lets SetActions be called again without throwing on duplicate keys.
        Actions.Clear();
        Actions.Add(Type.RemoveThorns.ToString(), RemoveThorns);
        Actions.Add(Type.RemoveConsumer.ToString(), RemoveConsumer);
        Actions.Add(Type.HitGenerator.ToString(), HitGenerator);
        Actions.Add(Type.ResetGenerator.ToString(), ResetGenerator);
    }

    public override bool Start()
    {
        base.Start();
        Actions[Combo.ToString()]();
        return true;
    }

    public override void End()
    {
        base.End();
    }

    public override void ActiveUpdate()
    {
        
    }

    public override bool CanStart() {return true;}

    public void RemoveThorns()
    {
        if(CenterTile == null)
        {
            End();
            return;
        }

        // The center obstacle must be a ThornsObstacle, otherwise this cast throws
        // InvalidCastException.
        ThornsObstacle thorns = (ThornsObstacle)CenterTile;

        BoardTile virus = Globals.Grid.GetBoardTileAt(Index);

        // Rotation and scale are saved so the sprite can be restored after it has been shrunk to
        // zero.
        UnityEngine.Vector3 rot = thorns.ObjectSprite.transform.eulerAngles;
        UnityEngine.Vector3 scale = thorns.ObjectSprite.transform.localScale;

        TweenComp comp = Tween.CreateComp("VirusRemove");
        
        // When the 0.5 second shrink finishes, the obstacle is destroyed and the action ends.
        TweenSequence seq = comp.AddSequence(thorns.ObjectSprite.gameObject, ()=>
        {
            Globals.Board.DestroyObstacle(CenterTile);
            End();
        }, 0);

        seq.AddClip(Tween.ScaleTo(UnityEngine.Vector3.zero, 0.5f, EaseType.EaseInBack)); 
        // On completion the board tile under the thorns redraws its sprite, and the thorns sprite
        // gets back its saved scale and rotation.
        comp.OnComplete = ()=>
        {
           virus.SetSprite();
           thorns.ObjectSprite.transform.localScale = scale;
           thorns.ObjectSprite.transform.eulerAngles = rot;
        }; 

        comp.Play();
    }

    public void RemoveConsumer()
    {
        if(CenterTile == null)
        {
            End();
            return;
        }

        Globals.Board.DestroyObstacle(CenterTile);
        End();
    }

    public void HitGenerator()
    {
        if(CenterTile == null)
        {
            End();
            return;
        }

        // As with thorns, the center obstacle must be a GeneratorObstacle for this cast.
        GeneratorObstacle egg = (GeneratorObstacle)CenterTile;
        egg.HandleDamage();
        End();
    }

    public void ResetGenerator()
    {
        if(CenterTile == null)
        {
            End();
            return;
        }

        GeneratorObstacle egg = (GeneratorObstacle)CenterTile;
        egg.Reset();
        End();
    }


}
