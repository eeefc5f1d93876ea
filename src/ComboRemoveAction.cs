using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs one combo handler, chosen by Combo. Every handler must end the action: at once, after a
/// Wait, or when a tween completes.
/// </summary>
public class ComboRemoveAction : BaseAction
{
    public enum Type
    {
        DoublePurgeCombo,
        PurgeLineClearCombo,
        PurgeBombCombo,
        PurgeColorLineClearCombo,
        BombColorLineClearCombo,
        BombLineClearCombo,
        DoubleBombCombo,
        DoubeLineClearCombo,
        DoubleColorLineClearCombo,
        LineClearColorLineClearCombo,
        SimplePurge,
        SimpleBomb,
        SimpleLineClear,
    }

    public int Center;
    public int Other;
    public Type Combo;

    public GameTile CenterTile;
    public GameTile OtherTile;

    public float Time;

    /// <summary>
    /// Keys must match the Type member names exactly, because Start and CanStart look them up with
    /// Combo.ToString().
    /// </summary>
    public Dictionary<string, Action> Actions = new Dictionary<string, Action>();

    public ComboRemoveAction(int center, int other, Type combo, Action endAction = null, float time = 0.0f)
    {
        Time = time;
        Center = center;
        Other = other;
        Combo = combo;

        // These are resolved once, here. Either one is null if there is no tile at that index.
        CenterTile = Globals.Grid.GetGameTileAt(Center);
        OtherTile = Globals.Grid.GetGameTileAt(Other);

        EndCallback = endAction;
        SetActions();
    }

    public void SetActions()
    {
        Actions.Clear();
        Actions.Add("DoublePurgeCombo", DoublePurgeCombo);
        Actions.Add("PurgeLineClearCombo", PurgeLineClearCombo);
        Actions.Add("PurgeBombCombo", PurgeBombCombo);
        Actions.Add("PurgeColorLineClearCombo", PurgeColorLineClearCombo);
        Actions.Add("BombColorLineClearCombo", BombColorLineClearCombo);
        Actions.Add("BombLineClearCombo", BombLineClearCombo);
        Actions.Add("DoubleBombCombo", DoubleBombCombo);
        Actions.Add("DoubeLineClearCombo", DoubeLineClearCombo);
        Actions.Add("DoubleColorLineClearCombo", DoubleColorLineClearCombo);
        Actions.Add("LineClearColorLineClearCombo", LineClearColorLineClearCombo);
        Actions.Add("SimplePurge", SimplePurge);
        Actions.Add("SimpleBomb", SimpleBomb);
        Actions.Add("SimpleLineClear", SimpleLineClear);
    }

    public override bool Start()
    {
        
        if(CenterTile != null)
        {
            // Only the cascade animation is stopped before the combo effects start.
            CenterTile.StopCurrentCascadeAnimationOnly();
        }

        if (OtherTile != null)
        {
            OtherTile.StopCurrentCascadeAnimationOnly();
        }

        base.Start();
        // The result of base.Start is not checked before the handler runs.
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

    public override bool CanStart()
    {
        return Actions.ContainsKey(Combo.ToString());
    }

    /// <summary>
    /// Double Purge Combo 
    /// </summary>
    public void DoublePurgeCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }

        // destroy the center tile object.
        Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);

        // destoy the other tile object.
        Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);


        // spawn the butterfly effect from the center...this will hit everything.
        GameObject butterflyFX = ResourceManager.Create("BigButterflyEffect");
        BigButterflyEffect bfe = butterflyFX.GetComponent<BigButterflyEffect>();
        // The effect is given this 5-second delay, rather than Time.
        float delayForDetonationSync = 5f;
        bfe.Initialize(CenterTile.Index, delayForDetonationSync);

        End();
    }

   

    /// <summary>
    /// Purge Line Clear Combo
    /// </summary>
    public void PurgeLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }

        // destroy the center tile object.
        Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);

        // destoy the other tile object.
        Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);

        Wait.For(.25f, End);
    }

    /// <summary>
    /// Purge Bomb Combo.
    /// </summary>
    public void PurgeBombCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }

        // destroy the center tile object.
        Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);

        // destoy the other tile object.
        Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);

        // Spawn a butterfly effect.
        GameObject butterflyFX = ResourceManager.Create("BigButterflyEffect");
        BigButterflyEffect bfe = butterflyFX.GetComponent<BigButterflyEffect>();
        // This uses the Time given to the constructor, which is 0 by default.
        bfe.Initialize(CenterTile.Index, Time);

        End();
    }

    /// <summary>
    /// Purge Color Line Clear Combo
    /// </summary>
    public void PurgeColorLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }

        // destroy the center tile object.
        Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);

        // destoy the other tile object.
        Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);

        Wait.For(.95f, End);
    }

    /// <summary>
    /// Bomb Color Line Clear Combo
    /// </summary>
    public void BombColorLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }

        // which type is it going to fire at.
        bool isVert = CenterTile.Boost == BoostType.Vert || OtherTile.Boost == BoostType.Vert ? true : false;

        GameObject lineClearExit = ResourceManager.Create("Sunflower_LineClear_Burst", Globals.Grid.GetPositionOf(CenterTile.Index));
        if(!isVert)
        {
            lineClearExit.transform.eulerAngles = new Vector3(0, 0, 90);
        }

        // The burst outlives the action: the action ends after 0.25 seconds, but the burst is
        // removed after 2 seconds.
        Wait.For(2f, () => 
        {
            ResourceManager.Destroy(lineClearExit);
        });

        // destroy the center tile object.
        Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);

        // destoy the other tile object.
        Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);

        Wait.For(.25f, End);

        AudioManager.Instance.PlayCue("Audio/Cues/ReactionSunflowerLineClear", 0, true);
    }

    /// <summary>
    /// Bomb Line Clear Combo
    /// </summary>
    public void BombLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }

        // Handle the animation before blowing the center tile.
        GameObject comboEffect = ResourceManager.Create("FlowerSun_Combo", CenterTile.gameObject.transform.position);

        // The effect is removed after 3 seconds, whether or not the tween has finished.
        Wait.For(3f, () =>
        {
            GameObject.Destroy(comboEffect);
        });

        // The tiles are destroyed, and the action ended, only when the 0.35-second grow to 1.5
        // times scale completes.
        TweenSequence flowerGrow = Tween.CreateSequence("grow", CenterTile.gameObject, () =>
        {
            // destroy the center tile object.
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);

            // destoy the other tile object.
            Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);

            // End this action.
            End();
        });

        flowerGrow.AddClip(Tween.ScaleTo(Vector3.one * 1.5f, 0.35f, EaseType.EaseOutBack, 0));
        flowerGrow.Play();

        AudioManager.Instance.PlayCue("Audio/Cues/ReactionSunflowerFlower", 0, true);
    }

    /// <summary>
    /// Double Bomb Combo
    /// </summary>
    public void DoubleBombCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }

        // reset the sorting order to make sure u see this animation.
        CenterTile.TileObj.GetComponent<SpriteRenderer>().sortingOrder = 1100;

        TweenSequence singleButterfly = Tween.CreateSequence("Bomb", CenterTile.gameObject, () =>
        {
            // destroy the center tile object.
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);

            // destoy the other tile object.
            Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);
        });

        singleButterfly.AddClip(Tween.ScaleTo((Vector3.one * 2.5f), .5f, EaseType.EaseInBack, 0));
        singleButterfly.Play();

        AudioManager.Instance.PlayCue("Audio/Cues/ReactionDoubleBomb", 0, null, true);

        // The action ends after 0.25 seconds, before the 0.5-second scale finishes. The tiles are
        // destroyed after the action has already ended.
        Wait.For(.25f, End);
    }

    public void DoubeLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }

        // Start the flower burst effect, this will clear a + pattern around the flower.
        GameObject tripleFlowerFx = ResourceManager.Create("TrippleCrossClearEffect");
        TrippleCrossClearEffect twfx = tripleFlowerFx.GetComponent<TrippleCrossClearEffect>();
        twfx.Initialize(CenterTile.Index);


        // set the sorting layer to be on top of all tiles.
        CenterTile.TileObj.GetComponent<SpriteRenderer>().sortingOrder = 1100;

        // start a tween sequence on the center tile, which is a flower.
        TweenSequence singleFlower = Tween.CreateSequence("Flower", CenterTile.gameObject, () =>
        {
            // destroy the center tile object.
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);

            // destoy the other tile object.
            Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);
        });
        singleFlower.AddClip(Tween.ScaleTo((Vector3.one * 3f), .4f, EaseType.EaseInBack, 0));
        singleFlower.Play();

        AudioManager.Instance.PlayCue("Audio/Cues/ReactionDoubleFlower", 0, true);

        // The action ends immediately. Tile destruction happens later, in the tween completion.
        End();
    }

    /// <summary>
    /// Double Color Line Clear Combo
    /// </summary>
    public void DoubleColorLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }

        // store the initial scale of the tile object.
        Vector3 initialScale = CenterTile.gameObject.transform.localScale;

        GameObject horzLineClear = ResourceManager.Create("LineClearEffect");
        // Placed in the center tile's column at y = minus half the board height. Example: a board
        // 8 units high gives y = -4.
        horzLineClear.transform.position = new Vector3(CenterTile.gameObject.transform.position.x, -Globals.Grid.BoardDimensions.y * 0.5f, CenterTile.gameObject.transform.position.z);
        horzLineClear.GetComponent<LineClearEffect>().Activate(false, CenterTile.gameObject.transform.position, CenterTile.Type);

        GameObject vertLineClear = ResourceManager.Create("LineClearEffect");
        // Placed in the center tile's row at x = half the board width.
        vertLineClear.transform.position = new Vector3(Globals.Grid.BoardDimensions.x * 0.5f, CenterTile.gameObject.transform.position.y, CenterTile.gameObject.transform.position.z);
        vertLineClear.GetComponent<LineClearEffect>().Activate(true, OtherTile.gameObject.transform.position, OtherTile.Type);

        // construct a tween sequence.
        TweenSequence seq = Tween.CreateComp("RemoveVert").AddSequence(CenterTile.gameObject, () => 
        {
            // destroy the center tile object.
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);

            // destroy the other tile object.
            Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);

            // end this action
            End();
        });
        // Shrinks to 0.8 times over 0.15 seconds, then grows to 1.25 times over 0.3 seconds. The
        // action ends after about 0.45 seconds.
        seq.AddClip(Tween.ScaleTo((initialScale) * .8f, .15f, EaseType.EaseOutQuad, 0));
        seq.AddClip(Tween.ScaleTo((initialScale) * 1.25f, .3f, EaseType.EaseInOutQuad, 0));
        seq.Play();

        AudioManager.Instance.PlayCue("Audio/Cues/ReactionLineClear", 0, true);
        AudioManager.Instance.PlayCue("Audio/Cues/ReactionColumnClear", 0, true);
    }

    /// <summary>
    /// LIne Clear And Color Clear Combo.
    /// </summary>
    public void LineClearColorLineClearCombo()
    {
        if (CenterTile == null || OtherTile == null)
        {
            End();
            return;
        }

        // which color type will this combo contain for the after effect.
        BoostType type = BoostType.Normal;
        GameTileType color = GameTileType.None;
        // If the other tile is the Cross, the boost and color come from the center tile. Otherwise
        // they come from the other tile.
        if (OtherTile.Boost == BoostType.Cross)
        {
            type = CenterTile.Boost;
            color = CenterTile.Type;
        }
        else
        {
            type = OtherTile.Boost;
            color = OtherTile.Type;
        }

        // fire off the effect.
        GameObject tripleFlowerFx = ResourceManager.Create("TrippleSingleCrossEffect");
        TrippleSingleCrossEffect twfx = tripleFlowerFx.GetComponent<TrippleSingleCrossEffect>();
        twfx.Initialize(CenterTile.Index, type == BoostType.Horz, color);

        AudioManager.Instance.PlayCue("Audio/Cues/ReactionFlowerLineClear", 0, true);

        // wait for the line swep ttto complete before continuing.
        Wait.For(.4f, () => 
        {
            // destroy the center tile object.
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);

            // destroy the other tile object.
            Globals.Board.DestroyTileObject(OtherTile, OtherTile.Index, true);

            End();
        });
    }

    public void SimplePurge()
    {
        Logger.Log("----- Aplying Simple Purge.", Logger.Level.WARNING);
        // Only CenterTile is needed here. OtherTile may be null.
        if(CenterTile == null)
        {
            End();
            return;
        }

        GameObject self = ResourceManager.Create("ColoredButterfly");
        ColoredButterfly cb = self.GetComponentInChildren<ColoredButterfly>();

        cb.Initialize(GameTileType.ColorPurge, CenterTile.TileObj.transform.position, () =>
        {
            // destroy the center tile object.
            Game.Instance.CurrentLevel.Board.DestroyTileObject(CenterTile, Center, true);

            End();
        });

        cb.Play(1f);

        AudioManager.Instance.PlayCue("Audio/Cues/ReactionButterfly", 0, null, true);
    }

    public void SimpleBomb()
    {
        // The position comes from the index, so the effect plays even when there is no tile there.
        Vector3 pos = Globals.Grid.GetPositionOf(Center);

        // destroy the tile
        if (CenterTile != null)
        {
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);
        }

        // Start Sunflwoer, Then Fire Effect

        SpineAnim anim = SpineAnimManager.Instance.GetSpineAnim("SunflowerPrefab", null, false);
        anim.Loop(false);

        // particle FX
        GameObject particleFx = ResourceManager.Create("Sunflower_ParticleBurst", pos);

        anim.GameObj.transform.position = pos;
        anim.PlayAnimation("burst", false, () => 
        {
            // The pooled anim and the particles are released only when the burst finishes, which
            // is after the action has ended.
            SpineAnimManager.Instance.ReturnSpineAnim(anim);
            ResourceManager.Destroy(particleFx);
        });
        
        End();

        AudioManager.Instance.PlayCue("Audio/Cues/ReactionBomb", 0, null, true);
    }

    public void SimpleLineClear()
    {
        if(CenterTile == null)
        {
            End();
            return;
        }
        
        Vector3 pos = Globals.Grid.GetPositionOf(Center);

        TweenSequence bounceTiny = Tween.CreateSequence("Bounce", CenterTile.gameObject, () =>
        {
            Globals.Board.DestroyTileObject(CenterTile, CenterTile.Index, true);

            // actor spine anim.
            SpineAnim anim = SpineAnimManager.Instance.GetSpineAnim("LineClearPrefab", null, false);
            anim.GameObj.transform.position = pos;
            anim.GameObj.transform.localScale = Vector3.one * 1.75f;
            anim.GameObj.SetActive(true);
            anim.PlayAnimation("disappear", false, () => 
            {
                SpineAnimManager.Instance.ReturnSpineAnim(anim);
            });
            
            End();
        });

        // Example: grid dimensions (1, 1) scale to 0.5 over 0.15 seconds, then to 1.2 over 0.2
        // seconds. The tile is destroyed at about 0.35 seconds.
        Vector3 scale = new Vector3(Game.Instance.GridDimensions.x, Game.Instance.GridDimensions.y, 1);
        bounceTiny.AddClip(Tween.ScaleTo((scale) * .5f, .15f, EaseType.EaseOutQuad, 0));
        bounceTiny.AddClip(Tween.ScaleTo(scale * 1.2f, .2f, EaseType.EaseInQuad, 0).SetOnStart(() =>
        {
            GameObject sunFlowerFx = ResourceManager.Create("CrossCometEffect");
            CrossCometEffect cfx = sunFlowerFx.GetComponent<CrossCometEffect>();
            // This reads OtherTile, but only CenterTile is checked above, so OtherTile must exist
            // for this combo.
            cfx.Initialize(OtherTile.Index);
        }));

        bounceTiny.Play();

        AudioManager.Instance.PlayCue("Audio/Cues/ReactionFlower", 0, null, true);
    }
}
