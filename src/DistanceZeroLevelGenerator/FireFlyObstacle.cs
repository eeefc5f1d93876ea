/*
 * Runs a firefly obstacle whose Health cycles 0, 1, 2, 0 as it is hit. Each value maps to a spine
 * animation stage and a sound, after which the level's fly manager re-evaluates. Queued damage
 * adds a CycleFireFlyAction that calls ApplyDamage with the action's End callback, while instant
 * damage calls ApplyDamage directly. Disarm stops further cycling but still completes any callback
 * passed in.
 */
using System;
using UnityEngine;

public class FireFlyObstacle : ObstacleTile
{
    public GameObject ObjectAnim;

    private SpineAnim mAnimation;
    private bool mArmed;

    public override void Initialize(GameTileData data)
    {
        mType = data.Board;
        mActive = true;
        Intrusive = true;
        DeepIntrusive = true;
        Trap = false;

        SetUpSpine();
        SetHealth(data.ObstacleSettings);
        mArmed = true;
    }

    public override void SetDepth()
    {
        int row = Globals.Grid.GetRowOfIndex(Index);
        // Example: row 1 gives 514 without highlight and 774 with it.
        int depth = 500 + 10 * row + 4 + (mHighlight ? 260 : 0);
        mAnimation.SetDepth(depth);
    }

    void SetHealth(string settings)
    {
        int health = Utils.StringToInt(settings, 0);
        Health = health;
        AnimateToState(Health);
    }

    void SetHealth(int settings)
    {
        Health = settings;
        AnimateToState(Health);
    }

    public override void Terminate()
    {
    }

    void SetUpSpine()
    {
        mAnimation = SpineAnimManager.Instance.GetSpineAnim("FireFlyPrefab", ObjectAnim.transform, false);
        mAnimation.PlayAnimation("stage1", true);
        ObjectSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Branches on Health rather than the parameter. 0 and 1 play a transition animation and, when
    /// it finishes, loop the stage and re-evaluate the flies. Any other value loops "stage3" at
    /// once and re-evaluates after half a second.
    /// </summary>
    void AnimateToState(int i)
    {
        if (Health == 0)
        {
            AudioManager.Instance.PlayCue("Audio/Cues/FireFly_1_Single", 0, (GameObject)null, true);
            mAnimation.PlayAnimation("toStage1", false, () =>
            {
                mAnimation.PlayAnimation("stage1", true);
                Game.Instance.CurrentLevel.FlyManagerEvaluate();
            });
        }
        else if (Health == 1)
        {
            AudioManager.Instance.PlayCue("Audio/Cues/FireFly_1_Many", 0, (GameObject)null, true);
            mAnimation.PlayAnimation("toStage2", false, () =>
            {
                mAnimation.PlayAnimation("stage2", true);
                Game.Instance.CurrentLevel.FlyManagerEvaluate();
            });
        }
        else
        {
        
            mAnimation.PlayAnimation("stage3", true);
            AudioManager.Instance.PlayCue("Audio/Cues/FireFly_2_Single", 0, (GameObject)null, true);
            Wait.For(0.5f, delegate {
                Game.Instance.CurrentLevel.FlyManagerEvaluate();
            });
        }
    }

    public override void BoostDamage(ActionSet set, int amount = 1)
    {
        set.AddAction(new CycleFireFlyAction(this, DamageType.Boost));
    }

    public override void NearDamage(int amount, GameTileType color, ActionSet set)
    {
        set.AddAction(new CycleFireFlyAction(this, DamageType.Adjacent));
    }

    public override void InstantBoostDamage(int amount = 1)
    {
        ApplyDamage(null);
    }

    public override void InstantNearDamage(int amount, GameTileType color)
    {
        ApplyDamage(null);
    }

    public override string GetSettingsData()
    {
        return string.Empty;
    }

    public override int GetSettingsInt()
    {
        return Health;
    }

    public void Disarm()
    {
        mArmed = false;
    }

    public void ApplyDamage(System.Action end)
    {
        // When disarmed the callback still runs, so a queued action ends without changing the fly.
        if (!mArmed) { if (end != null) end(); return; }
        // Cycles 0 to 1 to 2 and back to 0 on the third hit.
        if (Health < 2)
        {
            Health += 1;
        }
        else
        {
            Health = 0;
        }
        AnimateToState(Health);
        
        // The callback runs as soon as the animation starts, not when it ends.
        if (end != null) end();
    }

    public void Collect()
    {
    }
}

/// <summary>
/// Queued action that cycles one firefly when started, passing End so the action finishes through
/// ApplyDamage.
/// </summary>
public class CycleFireFlyAction : BaseAction
{
    FireFlyObstacle Fly;
    DamageType Type;
    
    public CycleFireFlyAction(FireFlyObstacle ice, DamageType type)
    {
        Fly = ice;
        Type = type;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();
        Fly.ApplyDamage(End);
        return true;
    }
}
