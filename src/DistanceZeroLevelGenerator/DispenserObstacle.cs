/*
 * Draws a dispenser tile whose fill bar tracks how many tiles it has dispensed toward the interval
 * in its SpawnData, and animates its top container open and closed. SetEditorSpawnSettings
 * supplies the settings and the starting fill. Dispense then adds to the count or, once it is
 * full, wraps it through Reset, and every change is redrawn by SetSprite. A four-state machine
 * created in Initialize tracks the lid, and Open and Close share one tween field, killing the
 * other direction's in-flight tween before starting their own. The boost and near damage overrides
 * do nothing.
 */
using System;
using UnityEngine;

public class DispenserObstacle : ObstacleTile
{
    public GameObject ControlObject;
    public GameObject TopContainer;
    public SpriteRenderer IconSprite;
    public SpriteRenderer FloorSprite;

    private SpawnData Settings;
    private Dispenser myDispenser;
    /// <summary>
    /// Tiles dispensed since the last reset; the fill fraction is this divided by
    /// GrossTileInterval.
    /// </summary>
    private int TileCount;
    
    // Set in Editor for fullness fill
    public SpriteRenderer FillCover;
    public SpriteRenderer FillCoverRight;
    public SpriteRenderer Fill;
    public SpriteRenderer FillBase;
    
    public SpriteRenderer TopSprite;
    public SpriteRenderer BottomSprite;

    public StateMachine States;

    public TweenSequence OpenAnimation;
    
    public DispenserObstacle()
    {
    }

    public override void Initialize(GameTileData data)
    {
        mType = data.Board;
        mActive = true;
        Intrusive = true;
        DeepIntrusive = true;
        Trap = false;

        ObjectSprite.gameObject.SetActive(false);
        
        SetSprite();
        // The machine must exist before Open or Close is called, since both read CurrentState.
        SetStates();
    }

    void SetStates()
    {
        States = new StateMachine("DispenseStates");
        States.CreateState("Opening");
        States.CreateState("Open");
        States.CreateState("Closing");
        States.CreateState("Closed");

        States.Begin("Closed");
    }

    public override void SetDepth()
    {
        int row = Globals.Grid.GetRowOfIndex(Index);
        // Example: row 3 without highlight gives depth 530 and topBase 536. The layers then run
        // 536 down to 531 from the fill cover to the top sprite, and the bottom sprite goes to
        // 330; with highlight the bottom sprite stays at depth itself.
        int depth = 500 + 10 * row + (mHighlight ? 251 : 0);
        
        int topBase = depth + 6;
        FillCover.sortingOrder = topBase;
        FillCoverRight.sortingOrder = topBase - 1;
        Fill.sortingOrder = topBase - 2;
        FillBase.sortingOrder = topBase - 3;
        
        IconSprite.sortingOrder = topBase - 4;
        
        TopSprite.sortingOrder = topBase - 5;
        BottomSprite.sortingOrder = depth - (mHighlight ? 0 : 200);
    }

    public override void SetSprite()
    {
        // No redraw happens while the level state is "MoveResolve".
        if(Game.Instance.CurrentLevel.LevelState == "MoveResolve")
        {
            return;
        }
        if(Settings != null)
        {
            // A zero interval shows a full bar with both covers hidden, and returns before the
            // fraction below would divide by it.
            if (Settings.GrossTileInterval == 0)
            {
                Fill.gameObject.SetActive(true);
                FillCover.gameObject.SetActive(false);
                FillCoverRight.gameObject.SetActive(false);
                return;
            }

            // nothing to dispense
            if (Settings.MaxAtOnce == 0 || Settings.PayloadType == DispenseType.None)
            {
                Fill.gameObject.SetActive(false);
                FillCover.gameObject.SetActive(false);
                FillCoverRight.gameObject.SetActive(false);
                FillBase.gameObject.SetActive(false);
                return;
            }

                // show progress
            if (TileCount > 0)
            {
                Fill.gameObject.SetActive(true);
                
                // Example: 3 of 4 gives 0.75, so the cover shrinks to 0.25 wide and the right
                // cover stays. 4 of 4 gives 1.0, so the cover is gone and the right cover is
                // hidden because the value is above 0.95; Min caps any overfill at a full bar.
                float value = (float)TileCount / Settings.GrossTileInterval;
                value = Mathf.Min(value, 1);
                FillCover.transform.localScale = new Vector3(1 - value, 1, 1);
                if(value > .95f)
                {
                   FillCoverRight.gameObject.SetActive(false); 
                }
                else
                {
                    FillCoverRight.gameObject.SetActive(true);
                }
            }
            else
            {
                Fill.gameObject.SetActive(false);
            }
        }
        else
        {
            Fill.gameObject.SetActive(false);
            IconSprite.gameObject.SetActive(false);
        }
    }

    public void SetEditorSpawnSettings(SpawnData data)
    {
        Settings = data;
        // StartDispenserFull starts the count at the interval, so the bar begins full.
        TileCount = data.StartDispenserFull ? data.GrossTileInterval : 0;

        if(Settings.MaxAtOnce == 0 || Settings.PayloadType == DispenseType.None)
        {
            IconSprite.gameObject.SetActive(false);
        }
        else
        {
            IconSprite.gameObject.SetActive(true);
            string type = GameUtils.GetIconNameForDispenseType(Settings.PayloadType);
            IconSprite.sprite = ResourceManager.GetSprite(type);
        }

        SetSprite();
    }
    
    public override void Terminate()
    {
    }

    public override void BoostDamage(ActionSet set, int amount = 1)
    {
    }

    public override void NearDamage(int amount, GameTileType color, ActionSet set)
    {
    }

    public override void InstantBoostDamage(int amount = 1)
    {
        
    }

    public override void InstantNearDamage(int amount, GameTileType color)
    {
        
    }

    public override int GetSettingsInt()
    {
        return 0;
    }

    public void Open()
    {
        // Repeat calls while opening or open are ignored; a lid still closing has its tween killed
        // so the two moves do not fight.
        if (States.CurrentState == "Open" || States.CurrentState == "Opening") return;
        if (States.CurrentState == "Closing")
        {
            OpenAnimation.ForceKill();
        }
        // EndOpen runs when the sequence completes, setting "Open" and clearing the tween field
        // that Close checks.
        OpenAnimation = Tween.CreateSequence("DispenserOpen", TopContainer, () =>
        {
            EndOpen();
        });
        // Lifts the top container 0.15 units over 0.2 seconds.
        OpenAnimation.AddClip(Tween.LocalMoveTo(new Vector3(0, 0.15f, 0), 0.2f, EaseType.EaseOutBack));
        States.ForceSetState("Opening");
        OpenAnimation.Play();
    }

    public void EndOpen()
    {
        States.ForceSetState("Open");
        OpenAnimation = null;
    }

    public void Close()
    {
        // Mirrors Open: repeat calls are ignored, and an opening tween is killed before closing.
        if (States.CurrentState == "Closed" || States.CurrentState == "Closing") return;
        if (States.CurrentState == "Opening")
        {
            OpenAnimation.ForceKill();
        }

        OpenAnimation = Tween.CreateSequence("DispenserClose", TopContainer, () =>
        {
            EndClose();
        });
        // Returns the top container to its origin over 0.25 seconds.
        OpenAnimation.AddClip(Tween.LocalMoveTo(new Vector3(0, 0, 0), 0.25f, EaseType.EaseOutBack));
        States.ForceSetState("Closing");
        OpenAnimation.Play();
    }

    public void EndClose()
    {
        States.ForceSetState("Closed");
        OpenAnimation = null;
    }

    public void AttachDispenser(Dispenser d)
    {
        myDispenser = d;
    }

    public void Dispense(int qty)
    {
        // Reset if needed
        if (TileCount >= Settings.GrossTileInterval)
        {
            Reset();
        }
        else
        {
            TileCount += qty;
        }
        SetSprite();
    }

    public void Reset()
    {
        // Carries any overflow past the interval into the next cycle; an exact fill returns to
        // zero.
        if(TileCount > Settings.GrossTileInterval)
        {
            TileCount = TileCount - Settings.GrossTileInterval;
        }
        else
        {
            TileCount = 0;
        }
        SetSprite();
    }
}
