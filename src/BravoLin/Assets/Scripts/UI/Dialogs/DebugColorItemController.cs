/*
 * One row for a colour objective in the objectives dialog. Setting Data formats the label and
 * refreshes the "TileType" binding. Remove hands the row to the owning dialog found by walking up
 * the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugColorItemController : DialogController 
{
	string mTileType;

    public string TileType 
	{
		get
		{
			return  mTileType;
		}
		set
		{
			mTileType = value;
			UIBindings.Instance.Refresh("TileType");
		}
	}

	ObjectiveData mData;

    public ObjectiveData Data 
	{
		get
		{
			return  mData;
		}
		set
		{
			mData = value; 
			// Amount 3 gives "3 <Collect> Tiles" and Amount 1 gives "... Tile". Amount 0 takes the
			// plural, since the test is > 1.
			this.TileType = mData.Amount + " " + mData.Collect.ToString()+ ((mData.Amount > 1)?" Tiles":" Tile");
		}
	}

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

	public void Remove()
	{
		// A found DialogController of another type makes this cast throw, while null passes
		// through to the check below.
		LevelObjectivesController parentController = (LevelObjectivesController)this.FindMyController();
		
		if(parentController != null)
		{
			parentController.RemoveColorObjective(this);
		}
	}

	DialogController FindMyController()
	{
		// The walk starts at the parent and stops at the first DialogController, or at an object
		// named "UI", in which case it returns null.
		Transform par = this.gameObject.transform;
		DialogController d = null;
		do
		{
			par = par.parent;
			d = par.gameObject.GetComponent<DialogController>();
		}
		while(d == null && par.gameObject.name != "UI");

		return d;
	}
}
