/*
 * Runs an ice layer that traps the game tile under it and loses one health per adjacent or direct
 * hit, with a sprite for each health value. Queued hits go through DamageIceAction, which hands
 * its End callback to ApplyDamage. At zero health the trapped tile is freed, an objective burst
 * may spawn and the obstacle is removed from the board. Boost hits do no damage and only send an
 * IceDamage signal.
 */
using System;
using UnityEngine;

public class FrozenObstacle : ObstacleTile
{
    private GameTile mTrapped;
    
    public override void Initialize(GameTileData data)
    {
        mType = data.Board;
        mActive = true;
        Intrusive = false;
        DeepIntrusive = false;
        Trap = true;
        
        SetHealth(data.ObstacleSettings);
        // Traps the game tile at this same index, marking it Trapped.
        SetTrap(Globals.Grid.GetGameTileAt(Index));
        SetDepth();
    }

    void SetHealth(string data)
    {
        int health = Utils.StringToInt(data, 3);
        Health = health;
        SetSprite();
    }
    void SetHealth(int data)
    {
        Health = data;
        SetSprite();
    }

    public override void SetDepth()
    {
        int row = Globals.Grid.GetRowOfIndex(Index);
        int depth = 500 + 10 * row + 8 + (mHighlight ? 260 : 0);
        ObjectSprite.sortingOrder = depth;
    }

    public override void SetSprite()
    {
        // The sprite name carries the health, so health 2 loads "Frozen_2".
        ObjectSprite.sprite = ResourceManager.GetSprite("Frozen_" + Health.ToString());
    }

    public override void BoostDamage(ActionSet set, int amount = 1)
    {
        Signal.Send(SigType.IceDamage);
    }
    public override void NearDamage(int amount, GameTileType color, ActionSet set)
    {
        set.AddAction(new DamageIceAction(this, DamageType.Adjacent));
    }
    public override void DirectDamage(ActionSet set, int amount = 1)
    {
        set.AddAction(new DamageIceAction(this, DamageType.Direct));
    }

    public override void InstantDirectDamage(int amount = 1)
    {
        ApplyDamage(null);
    }

    public override string GetSettingsData()
    {
        return Health.ToString();
    }

    public override int GetSettingsInt()
    {
        return Health;
    }

    public void ApplyDamage(System.Action end)
    {
        Health -= 1;
        // A hit on ice already at zero goes negative and only ends the callback, without effects
        // or removal.
        if (Health < 0)
        {
            if (end != null) end();
            return;
        }
        ResourceManager.Create("FX_iceBreak", this.gameObject.transform.position);
        
        if (Health == 0)
        {
            GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_PLACEHOLDER");
            
            // The trapped tile is unlocked and cleared before the obstacle is destroyed.
            if (mTrapped != null)
            {
                mTrapped.Unlock();
                mTrapped.Trapped = false;
            }
            
            if (Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.Frozen))
            {
                GameObject burstObject = ResourceManager.Create("FX_IceCollectObjective", this.gameObject.transform.position);
                ObjectiveCollectionHandler burstHandler = burstObject.GetComponent<ObjectiveCollectionHandler>();
                burstHandler.Activate(ObjectiveType.Frozen);
            }
            
            AudioManager.Instance.PlayCue("Audio/Cues/TileIceBurst", 0, true);

            Game.Instance.CurrentLevel.Board.DestroyObstacle(this);
            
            // On destruction the callback is delayed 0.2 seconds; a crack ends it at once.
            if(end!= null)
            Wait.For(.2f, end);
        }
        else
        {
            SetSprite();
            AudioManager.Instance.PlayCue("Audio/Cues/TileIceCrack", 0, true);

            if(end != null)
            end();
        }
    }

    public override void SetTrap(GameTile tile)
    {
        mTrapped = tile;
        // A null tile leaves nothing trapped.
        if(mTrapped != null)
        {
            mTrapped.Trapped = true;
        }
    }
}

public class DamageIceAction : BaseAction
{
    FrozenObstacle Ice;
    DamageType Type;

    public DamageIceAction(FrozenObstacle ice, DamageType type)
    {
        Ice = ice;
        Type = type;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();
        Ice.ApplyDamage(End);
        return true;
    }
}
