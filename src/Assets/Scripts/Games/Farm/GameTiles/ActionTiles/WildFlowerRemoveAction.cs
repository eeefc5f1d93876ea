using UnityEngine;

/**
 * 
 * The WildFlowerRemoveAction class is made for the Flower when it is started to be removed 
 * from the game
 */
public class WildFlowerRemoveAction : BaseAction
{ 
    private ConsumerObstacle Flower;

    public WildFlowerRemoveAction(ConsumerObstacle tile) 
	{
        Flower = tile;
	}

	public override bool CanStart()
    {
        return true;
    }

    /// <summary>
    /// Collection runs 1s after Start.
    /// </summary>
    public override bool Start()
	{
        Wait.For(1.0f, Collect);
        return true;
    }

    private void Collect()
    {
        // Growth is zeroed before the objective FX, whether the flower is then reset or removed.
        Flower.SetGrowth(0);
        Flower.SetSprite();

        if (Globals.Level.Goals.HasObjective(ObjectiveType.GrowFlowers))
        {
            ObjectiveCollect();
        }
        AudioManager.Instance.PlayCue("Audio/Cues/TileWaterCollectFinal", 0, true);

        RemoveOrReset();
    }

    private void ObjectiveCollect()
    {
        // FX Object
        GameObject fx = ResourceManager.Create("FX_WildFlowerObjective", Flower.gameObject.transform.position);  
         var handler = fx.GetComponent<ObjectiveCollectionHandler>();

        handler.Activate(ObjectiveType.GrowFlowers);
    }

    private void RemoveOrReset()
    {
        // End is called right away in both branches. When flowers remain, the reset happens 1s
        // after End.
        bool resetthis = Flower.FlowersRemaining > 0;

        // If there are more flowers to cultivate, reset this one to continue growing
        if (resetthis)
        {
            Wait.For(1.0f, Reset);
            End();
        }
        else 
        {
            Remove();
            End();
        }

    }

    private void Reset()
    {
        Flower.GetAnim().Reset();
        Flower.Reset();
    }

    private void Remove()
    {
        // The flower is unregistered from the FlowerManager before its obstacle is destroyed.
        Game.Instance.CurrentLevel.FlowerManager.UnregisterConsumer(Flower);
        Game.Instance.CurrentLevel.Board.DestroyObstacle(Flower);
    }
}
