/*
 * Editor dialog for a dispenser obstacle's spawn settings. SetTile copies the SpawnData into
 * bindable properties, storing the bool as 0/1 and the enum as its name. Save writes them back
 * into the same SpawnData object, pushes it to the tile, refreshes the tile's sprite, and closes
 * the dialog. SetTile must run before Save, since Save dereferences both stored fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class DispenserOptionsController : DialogController
{
    private DispenserObstacle mTile;
    private SpawnData mData;

    public Text SubTile;
    public int Interval { get; set; }
    public int Payload { get; set; }
    public int StartFull { get; set; }
    public string PayloadType { get; set; }

    public DropDownEnumListController PayloadTypeDropDown;
    public GameObject ActiveDropDown;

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
        base.Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        base.Exited();
    }

    public override void Entered()
    {
        base.Entered();
    }

    public void SetTile(ObstacleTile tile, SpawnData data)
    {
        // The cast throws InvalidCastException if the tile is not a DispenserObstacle.
        mTile = (DispenserObstacle)tile;
        mData = data;
        
        Interval = mData.GrossTileInterval;
        // Stored as 1 or 0 so it can be edited as an int. Save treats any value above 0 as true.
        StartFull = mData.StartDispenserFull == true ? 1 : 0;
        Payload = mData.MaxAtOnce;
        PayloadType = mData.PayloadType.ToString();

        // The dropdown is preselected with the enum name so the current payload type shows.
        PayloadTypeDropDown.SetSelection(PayloadType, ActiveDropDown);
    }

    public void Save()
    {
        mData.GrossTileInterval = Interval;
        mData.StartDispenserFull = StartFull > 0;
        mData.MaxAtOnce = Payload;
        // The payload type comes back as a string from the dropdown and is parsed into
        // DispenseType.
        mData.PayloadType = Utils.ParseEnum<DispenseType>(PayloadType, true);
        mTile.SetEditorSpawnSettings(mData);
        mTile.SetSprite();

        DialogManager.Instance.Remove("DispenserOptionsDialog");
    }
}
