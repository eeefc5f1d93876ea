/*
 * Edits the flower count of a consumer obstacle. SetTile copies the count into FlowerCount, and
 * only Save writes it back, so closing without saving discards the change. The cast in SetTile
 * throws for other obstacle types.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsumerOptionsController : DialogController 
{
	ConsumerObstacle mTile;

    public int FlowerCount { get; set; }

    public override bool Initialize(string name) 
	{
        base.Initialize(name);
        return true;
	}

	public override void Terminate() 
	{
        base.Terminate();
	}

	public override void Enter()
	{
        base.Enter();
        Entered();
	}

    public override void Exit(bool terminate)
	{
        base.Exit(terminate);
        Exited();
	}

    public override void Entered()
	{
        base.Entered();
    }

    public void SetTile(ObstacleTile tile)
    {
        mTile = (ConsumerObstacle)tile;
        FlowerCount = mTile.FlowerCount;
    }

    public void Save()
	{
        mTile.FlowerCount = FlowerCount;
		DialogManager.Instance.Remove("ConsumerOptionsDialog");
	}
}
