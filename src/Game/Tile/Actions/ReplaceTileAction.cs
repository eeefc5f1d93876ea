/*
 * Changes the tile at one grid index in one of several ways picked by ReplaceType. It can turn a
 * match result into a special boost tile, recolor, change a boost, add or break virus thorns, or
 * damage a rock. Each constructor fills only the fields its kind needs and sets ReplaceType, and
 * Start dispatches on it. Every handler ends the action itself: at once, after a 0.1 s Wait, after
 * an optional delay, or from a ColorChangeEffect completion callback. The shake fields jitter the
 * Shaker object in ActiveUpdate, but only for Virus actions and only after ShakeInitialize has set
 * Shaker.
 */
using System;
using UnityEngine;

public class ReplaceTileAction : BaseAction
{
    /// <summary>
    /// Each value picks a handler in Start; Match goes on to a second switch over the MatchType.
    /// </summary>
    public enum Type
    {
        Match,
        Boost,
        Color,
        Virus,
        RemoveVirus,
        DamageRock,
        ColorAndBoost
    }

    public int Index;

    public MatchType Match;

    public GameTileType FromType;
    public GameTileType ToType;
    public BoostType ToBoost;
    public Type ReplaceType;

    public GameObject Shaker;
    public float LastShake;

    /// <summary>
    /// Eases shake amplitude from zero up to its maximum; set in ShakeInitialize.
    /// </summary>
    private Easing.Function mEasingFunc;

    /// <summary>
    /// The Color constructor stores a start delay in seconds here; ShakeInitialize overwrites it
    /// with the shake start time.
    /// </summary>
    private float mStartTime;
    private Vector3 mTileOrigin;

    /// <summary>
    /// FromType is the matched color, which the four-in-a-row handlers keep on the new tile. For
    /// example, index 12 with HFour gives the Tag "ReplaceTile12-HFour". MatchType.None maps to
    /// Type.Boost instead of Type.Match.
    /// </summary>
    public ReplaceTileAction(int i, MatchType mt, GameTileType color, Action end = null)
    {
        EndCallback = end;
        Index = i;
        Match = mt;
        FromType = color;
        Tag = "ReplaceTile" + Index + "-" + Match;

        if (mt == MatchType.None)
        {
            ReplaceType = Type.Boost;
        }
        else
        {
            ReplaceType = Type.Match;
        }
    }

    /// <summary>
    /// A delay above 0.01 s postpones the recolor by that many seconds; a smaller one recolors at
    /// once.
    /// </summary>
    public ReplaceTileAction(int i, GameTileType toType, Action end = null, float delay = 0.0f)
    {
        EndCallback = end;
        Index = i;
        ToType = toType;
        ReplaceType = Type.Color;

        mStartTime = delay;
    }

    public ReplaceTileAction(int i, BoostType boostType, Action end = null)
    {
        EndCallback = end;
        Index = i;
        ToBoost = boostType;
        ReplaceType = Type.Boost;
    }

    public ReplaceTileAction(int i, GameTileType toType, BoostType boostType, Action end = null)
    {
        EndCallback = end;
        Index = i;
        ToBoost = boostType;
        ToType = toType;
        ReplaceType = Type.ColorAndBoost;
    }

    /// <summary>
    /// The Tag uses the enum name; for example, index 3 with Virus gives "ReplaceTile3-Virus".
    /// </summary>
    public ReplaceTileAction(int index, Type type, Action end = null)
    {
        EndCallback = end;
        Index = index;
        ReplaceType = type;
        Tag = "ReplaceTile" + Index + "-" + ReplaceType;
    }

    public override bool Start()
    {
        base.Start();
        switch (ReplaceType)
        {
            // Type.Color has no case of its own and reaches the recolor through this default
            // branch.
            default:
                HandleColorReplacement();
                break;

            case Type.Virus:
                HandleVirusReplacement();
                break;
            
            case Type.RemoveVirus:
                HandleVirusRemove();
                break;

            case Type.DamageRock:
                HandleRockDamage();
                break;

            case Type.Match:
                switch (Match)
                {
                    // A match type with no case below returns false from Start and runs no
                    // handler.
                    default:
                        return false;
                        
                    case MatchType.VFive:
                    case MatchType.HFive:
                    case MatchType.HSix:
                    case MatchType.HSeven:
                    case MatchType.HEight:
                    case MatchType.HNine:
                    case MatchType.VSix:
                    case MatchType.VSeven:
                    case MatchType.VEight:
                    case MatchType.VNine:
                        HandleColorPurge();
                        break;
                        
                    case MatchType.ShapeL:
                        HandleBomb();
                        break;

                    case MatchType.HorzT:
                        HandleNeutralHorz();
                        break;
                        
                    case MatchType.VertT:
                        HandleNeutralVert();
                        break;

                    // A vertical four-match makes a horizontal-clearing tile (BoostType.Horz), and
                    // a horizontal four-match a vertical one, both in the matched color.
                    case MatchType.VFour:
                        HandleColorHorz();
                        break;
                        
                    case MatchType.HFour:
                        HandleColorVert();
                        break;

                    case MatchType.None:
                        HandleLineClearReplacement();
                        break;
                }
                break;
            
            case Type.Boost:
                HandleLineClearReplacement();
                break;
            
            case Type.ColorAndBoost:
                HandleColorAndBoostReplacement();
                break;
        }
        return true;
    }

    public override bool CanStart()
    {
        return true;
    }

    /// <summary>
    /// Clears whatever game tile is at Index, if any, so the handlers that follow can create a
    /// fresh tile in that cell.
    /// </summary>
    private void RemoveOldTile()
    {
        var oldTile = Globals.Grid.GetGameTileAt(Index);
        if (oldTile != null)
        {
            Globals.Board.DestroyTileObject(oldTile, oldTile.Index, true);
        }
    }

    /// <summary>
    /// An L-shaped match becomes a Box-typed tile with the Bomb boost. The type is set again after
    /// creation, achievement progress is reported, and the action ends 0.1 s later.
    /// </summary>
    private void HandleBomb()
    {
        RemoveOldTile();
        var newTile = Globals.Board.CreateTileOnGrid(GameTileType.Box, Index, BoostType.Bomb);
        newTile.Type = GameTileType.Box;
        GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_MAKE_A_BOMB");
        Wait.For(0.1f, End);
    }

    /// <summary>
    /// Matches of five to nine in either direction all produce a ColorPurge tile with the
    /// ColorPurge boost.
    /// </summary>
    private void HandleColorPurge()
    {        
        RemoveOldTile();
        var newTile = Globals.Board.CreateTileOnGrid(GameTileType.ColorPurge, Index, BoostType.ColorPurge);
        newTile.Type = GameTileType.ColorPurge;
        GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_MAKE_A_COLOR_BOMB");
        Wait.For(0.1f, End);
    }

    private void HandleNeutralVert()
    {
        RemoveOldTile();
        var newTile = Globals.Board.CreateTileOnGrid(GameTileType.LineClear, Index, BoostType.Cross);
        newTile.Type = GameTileType.LineClear;
        newTile.SetSprite();
        GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_MAKE_A_NEUTRAL_COL");
        Wait.For(0.1f, End);
    }

    /// <summary>
    /// Same steps as HandleNeutralVert: either T orientation yields a LineClear tile with the Cross
    /// boost and reports the same achievement.
    /// </summary>
    private void HandleNeutralHorz()
    {
        RemoveOldTile();
        var newTile = Globals.Board.CreateTileOnGrid(GameTileType.LineClear, Index, BoostType.Cross);
        newTile.Type = GameTileType.LineClear;
        newTile.SetSprite();
        GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_MAKE_A_NEUTRAL_COL");
        Wait.For(0.1f, End);
    }

    private void HandleColorVert()
    {
        RemoveOldTile();
        var newTile = Globals.Board.CreateTileOnGrid(FromType, Index, BoostType.Vert);
        newTile.Type = FromType;
        newTile.SetSprite();
        GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_MAKE_A_NEUTRAL_ROW");
        Wait.For(0.1f, End);
    }

    private void HandleColorHorz()
    {
        RemoveOldTile();
        var newTile = Globals.Board.CreateTileOnGrid(FromType, Index, BoostType.Horz);
        newTile.Type = FromType;
        newTile.SetSprite();
        GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_MAKE_A_NEUTRAL_ROW");
        Wait.For(0.1f, End);
    }

    /// <summary>
    /// Unlike the handlers above, this keeps the existing tile and only swaps its boost to ToBoost.
    /// It needs a game tile to be at Index.
    /// </summary>
    private void HandleLineClearReplacement()
    {
        var newTile = Globals.Grid.GetGameTileAt(Index);
        newTile.Boost = ToBoost;
        newTile.SetSprite();
        Wait.For(0.1f, End);
    }

    private void HandleColorReplacement()
    {
        // For example, a delay of 0.5 waits half a second before ChangeColor, while 0.005 is
        // treated as no delay.
        if (mStartTime > 0.01f)
        {
            Wait.For(mStartTime, ()=> { ChangeColor(); });
        }
        else
        {
            ChangeColor();
        }
    }

	private void ChangeColor()
	{
		var tile = Globals.Grid.GetGameTileAt(Index);

		if (tile == null)
		{
		    End();
		    return;
		}

        // A tile with a Virus obstacle in the same cell keeps its color, and the action just ends.
        var othertile = Globals.Grid.GetObstacleTileAt(Index);

        if (othertile != null && othertile.Type == BoardTileType.Virus)
        {
            End();
            return;
        }

		var replacer = ResourceManager.Create("ColorChangeEffect");
		if (replacer == null)
		{
			End();
			return;
		}

		var effect = replacer.GetComponent<ColorChangeEffect>();
		if (effect == null)
		{
			End();
			return;
		}

		// The recolor happens in the effect's completion callback. It sets the type first, then
		// tells the grid the cell changed, then refreshes the sprite.
		effect.Initialize(Globals.Grid.GetPositionOf(tile.Index), () =>
		{
			tile.Type = ToType;
			
			Globals.Grid.Change(tile.Index);
			tile.SetSprite();

            // If the obstacle in this cell is a trap, the recolored tile is marked trapped.
            if (othertile != null && othertile.Trap)
            {
                tile.Trapped = true;
            }

			End();
		});
	}

    /// <summary>
    /// Follows the same effect-driven flow as ChangeColor but sets both the color and the boost. It
    /// has no null checks, so the tile, the effect object and its component must all exist.
    /// </summary>
    private void HandleColorAndBoostReplacement()
    {
        var tile = Globals.Grid.GetGameTileAt(Index);
        var replacer = ResourceManager.Create("ColorChangeEffect");
        var effect = replacer.GetComponent<ColorChangeEffect>();
        
        effect.Initialize(Globals.Grid.GetPositionOf(tile.Index), () => 
                          {
                            tile.Type = ToType;
                            tile.Boost = ToBoost;
                            Globals.Grid.Change(tile.Index);
                            tile.SetSprite();
                            End();
                          }); 
    }
	
    private void HandleVirusRemove()
    {
        // The cast requires the obstacle at Index to be a ThornsObstacle or null.
        var tile = (ThornsObstacle) Globals.Grid.GetObstacleTileAt(Index);
		if (tile == null)
		{
			End();
			return;
		}
        //Verify invulnerable status as a hedge against secondary virus removal
        if (tile.Invulnerable)
        {
            Logger.Log("VirusRemove action stopped because thorns are invulnerable!", 2, LogTag.Default);
            End();
            return;
        }

		// The thorns break, and the action ends at once without waiting for any animation.
		tile.BreakThorns();
		End();
    }
	
    private void HandleVirusReplacement()
    {
        // The action ends straight away whether or not the Virus obstacle was created.
        var tile = (ThornsObstacle)Globals.Board.CreateObstacleOnGrid(Index, BoardTileType.Virus);

		if (tile == null)
		{
			End();
			return;
		}
		End();
    }

    private void HandleRockDamage()
    {
        // The cast requires the obstacle at Index to be a RockTile or null; one point of damage is
        // done through DoDamage, then the action ends.
        var tile = (RockTile) Globals.Grid.GetObstacleTileAt(Index);
        if (tile == null)
        {
            End();
            return;
        }
        
        tile.DoDamage();
        End();
    }
    
    /// <summary>
    /// Sets up the prefab's first child particle system before instantiating, so the spawned copy
    /// inherits those settings. Cycle count is 2 to 7 because the integer Range excludes its
    /// maximum, and start speed is 10 to 15. The copy is destroyed after 1.25 s.
    /// </summary>
    private void MakeRemoveSparkles(GameTile toRemove)
    {
        GameObject matchEffectPrefab = ResourceManager.Instance.GetPrefab("MatchEffect");
        
        if (matchEffectPrefab == null)
        {
            return;
        }
    
        GameObject match = matchEffectPrefab.transform.GetChild(0).gameObject;
        
        ParticleSystem ps = match.GetComponent<ParticleSystem>();
        ParticleSystem.TextureSheetAnimationModule parti = ps.textureSheetAnimation;
        parti.cycleCount = UnityEngine.Random.Range(2,8);
        ps.startSpeed = UnityEngine.Random.Range(10f,15f);
        ParticleSystemRenderer renderer = match.GetComponent<ParticleSystemRenderer>();
        
        // For a tile type named X, the path is VFX/Materials/MultiXStarMaterial.
        renderer.material = UnityEngine.Resources.Load("VFX/Materials/Multi" + toRemove.Type.ToString() + "StarMaterial") as Material;
        
        GameObject go = UnityEngine.Object.Instantiate(matchEffectPrefab, toRemove.gameObject.transform.position, Quaternion.identity) as GameObject;
        Wait.For(1.25f,()=> { UnityEngine.Object.Destroy(go); });
    }

    /// <summary>
    /// Records the object to shake, the start time, the easing function and the cell's resting
    /// position. ActiveUpdate only acts once Shaker is set.
    /// </summary>
    private void ShakeInitialize(GameObject toShake)
    {
        Shaker = toShake;
        LastShake = Time.time;

        mStartTime = Time.time;
        mEasingFunc = Easing.EaseFunction(EaseType.EaseOutQuad);

        mTileOrigin = Globals.Grid.GetPositionOf(Index);
    }
    
    public override void ActiveUpdate()
    {
        if (ReplaceType != Type.Virus || Shaker == null)
        {
            return;
        }

        var initAngle = 10.0f;
        var initY = 0.07f;
        var initX = 0.07f;
        var shakeDelay = 0.02f;
        bool shake = true;
        float inTime = 0.5f;
        
        // Shakes at most once every 0.02 s. The amplitude eases in over 0.5 s: 0.25 s after the
        // start, percent is 0.5, and x, y and z are eased toward their maxima of 0.07, 0.07 and 10
        // degrees.
        if (shake && (LastShake + shakeDelay < Time.time))
        {
            var percent = (Time.time - mStartTime) / inTime;
            var z = mEasingFunc(0, initAngle, percent);
            var x = mEasingFunc(0, initX, percent);
            var y = mEasingFunc(0, initY, percent);

            // Each shake is a fresh random offset from the cell's resting position, not from the
            // previous shake, and z is forced to 0.
            Shaker.transform.position = new Vector3((mTileOrigin.x) + UnityEngine.Random.Range(-x, x), (mTileOrigin.y) + UnityEngine.Random.Range(-y, y), 0.0f);
            Shaker.transform.eulerAngles = new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(-z, z));

            LastShake = Time.time;
        }
    }
}
