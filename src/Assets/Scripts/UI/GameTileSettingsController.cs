/*
 * Dialog holding one tile type's weight, interval, active flag and sprite as properties. Setting
 * TileSprite stores it and refreshes the "TileSprite" UI binding. TileColor is derived from
 * Active, giving white when active and grey when not.
 */
using UnityEngine;

public class GameTileSettingsController : DialogController
{
	private Sprite 				mTileSprite;
	private BoardSettingsController mController = null;

    public Sprite TileSprite 		
	{ 
		get
		{
            return mTileSprite;
        }
		set
		{
            mTileSprite = value;
			UIBindings.Instance.Refresh("TileSprite");
		}
	}

    public Color TileColor
    {
        get
        {
            return Active ? Color.white : Color.grey;
        }
    }

	public int 	Weight 				{ get; set; }
    public int Interval             { get; set; }

    public bool Active              { get; set; }

    public GameTileType TileType     { get; set; }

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

	public override void Exit(bool terminate = false)
	{
		base.Exit(terminate: terminate);
		Exited();
	}

    /// <summary>
    /// Flips Active without calling UIBindings.Refresh, unlike the TileSprite setter.
    /// </summary>
    public void ToggleActive()
    {
        Active = !Active;
    }
}
