/*
 * Runs one animated step on a single tile, chosen by ActionType: line-clear pulses, boost damage,
 * a generator splash, butterfly removal or a star comet. Constructors store the tile, indices,
 * delay and callbacks, cache the board grid and call Initialize, which sets Scale from the inner
 * grid size. CanStart binds the action to its tile through CurrentAction, ending any action
 * already bound there, and refuses to start without a tile. Start stops a game tile's cascade and
 * dispatches. Each handler ends the action from a timer, tween or effect callback, and End clears
 * the tile's CurrentAction.
 */
using UnityEngine;
using System;

// ACTION ORDER

// - TileAction
//		- TileAction Method [Type]
//		[Start]
// - BaseAction
// 		[Initialize]
//
//				(Existing Sets)
//				
// 				[ActiveUpdate] - [PauseUpdate][EndUpdate][Update]
//      			(Implemented by TileAction)
//
// 				[End]
//              (CleanUp)

public class TileAction : BaseAction
{
	public BaseTile Tile;
	public Vector3 TargetPos;
	public int TargetIndex;

	public int OriginIndex;
	public ActionType Type;
	public float Delay;
    public Vector3 Scale;
	
	/// <summary>
	/// Cached from the current level's board when the action is constructed.
	/// </summary>
	private Grid mGrid;
	
    //
    // Constructors
    //
	// Index Target
	public TileAction(BaseTile tile, int origin, ActionType type, int index, string tag = "action", float delay = 0, Action end = null, Action start = null)
	{
        Tile = tile;
        Type = type;
        OriginIndex = origin;
        TargetIndex = index;
        Tag = tag;
        Delay = delay;
        EndCallback = end;
        StartCallback = start;
        mGrid = Game.Instance.CurrentLevel.Board.Grid;
		Initialize();
	}

	// Position Target
	public TileAction(BaseTile tile, int origin, ActionType type, Vector3 pos, string tag = "action", float delay = 0, Action end = null, Action start = null)
	{
        Tile = tile;
        Type = type;
        OriginIndex = origin;
        TargetPos = pos;
        Tag = tag;
        Delay = delay;
        EndCallback = end;
        StartCallback = start;
        mGrid = Game.Instance.CurrentLevel.Board.Grid;
		Initialize();
	}

	/// <summary>
	/// No tile is stored here, so CanStart returns false unless Tile is set before the action is
	/// started.
	/// </summary>
	public TileAction(int origin, ActionType type, float delay = 0, Action end = null, Action start = null)
	{
        Type = type;
        OriginIndex = origin;
        Delay = delay;
        EndCallback = end;
        StartCallback = start;
        mGrid = Game.Instance.CurrentLevel.Board.Grid;
		Initialize();
	}

    public override void Initialize()
	{
		base.Initialize();

        Scale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1.0f);
	}

	/// <summary>
	/// Reports whether the game's autoplay is engaged.
	/// </summary>
	public bool QuickPlay
	{
		get
		{
			return Game.Instance.AutoPlayEngaged;
		}
	}

	//
	// BaseAction Implementation
	//
	public override bool CanStart()
	{
		// The binding runs before the null check; with no tile, nothing is bound and the action
		// cannot start.
		AssignActionToTile();
        if (Tile == null)
        {
            return false;
        }
        return true;
	}

	// Called when an action is included in our current proccesing list
	public override void ActiveUpdate()
	{
    }

	// Only called once when this action is invoked.
	public override bool Start()
	{
        // A game tile's running cascade is stopped before its action plays; other tile kinds skip
        // this.
        GameTile gt = Tile as GameTile;
        if (gt != null)
        {
            gt.StopCurrentCascade();
        }
        base.Start();
        // An ActionType without a case here runs no handler, so nothing in Start ends the action.
        switch (Type)
		{
			case ActionType.BoostDamageAction:		BoostDamageAction();	break;

	    	case ActionType.BoostRemoveVertical:	BoostRemoveVertical();	break;
			
			case ActionType.BoostRemoveHorizontal:	BoostRemoveHorizontal();break;

			case ActionType.GeneratorSplash:		GeneratorSplash();		break;

			case ActionType.BecomeButterfly: 		BecomeButterfly(); 		break;

			case ActionType.BecomeButterflyQuick:   BecomeButterflyQuick(); break;

			case ActionType.BecomeButterflyInstant: BecomeButterflyInstant(); break;

			case ActionType.StarFall:               StarFall();             break;

			case ActionType.EndStarFall:            EndStarFall();          break;
		}
	    return true;
	}

    public override void End()
    {
        // Unbinding the tile lets its next action start without being treated as an overlap.
        if (Tile != null)
        {
            Tile.CurrentAction = null;
        }
        base.End();
    }

	public void RemoveAttractor()
	{
        // The attractor id is OriginIndex plus 79234; for example, origin 5 gives 79239, matching
        // GetAttractorId.
        int id = OriginIndex + 79234;
		VFXEffectManager.Instance.DeactivateAttractor(id);
	}

	public int GetAttractorId()
	{
		return OriginIndex + 79234;
	}

	private void AssignActionToTile()
	{
        if (Tile != null)
        {
            // Only one action per tile: the one already bound is ended, with a warning logged,
            // before this one takes its place.
            if (Tile.CurrentAction != null)
            {
                Logger.Log("Attempting to play multiple TileActions on the same tile. Ending current: " + Tile.CurrentAction.Type.ToString() + ", Starting New: " + Type.ToString(), 1, LogTag.Default);
                Tile.CurrentAction.End();
            }
            // Don't continue on.
            if (Tile == null)
            {
                Logger.Log("Attempting to play an action (" + Type.ToString() + ") on a tile that has been deleted.", 1, LogTag.Default);
                Tile = null;
                MySet.EndAction(this);
            }
            else
            {
                Tile.CurrentAction = this;
            }
        }
	}
    private void StarFall()
    {
        // Fires a comet from the origin cell, colored by the game tile there or Blue if the cell
        // is empty. StarFall passes false and EndStarFall passes true; otherwise the two are the
        // same, and the comet calls End when it finishes.
        GameObject starObj = ResourceManager.Create("StarComet");
        StarCometEffect star = starObj.GetComponent<StarCometEffect>();
        Vector3 source = Globals.Grid.GetPositionOf(OriginIndex);
        var gt = Globals.Grid.GetGameTileAt(OriginIndex);
        GameTileType type = GameTileType.Blue;
        if (gt != null)
        {
            type = gt.Type;
        }
        star.Initialize(source, type, End, false);
    }

    private void EndStarFall()
    {
        GameObject starObj = ResourceManager.Create("StarComet");
        StarCometEffect star = starObj.GetComponent<StarCometEffect>();
        Vector3 source = Globals.Grid.GetPositionOf(OriginIndex);
        var gt = Globals.Grid.GetGameTileAt(OriginIndex);
        GameTileType type = GameTileType.Blue;
        if (gt != null)
        {
            type = gt.Type;
        }
        star.Initialize(source, type, End, true);
    }

    private void BoostDamageAction()
	{
        // After Delay seconds, one point of instant boost damage is applied at OriginIndex. If no
        // level is current by then, the action ends without damage.
        Wait.For(Delay, () =>
        {
            if (Game.Instance.CurrentLevel == null)
            {
                End();
                return;
            }
            Globals.Grid.ApplyInstantDamage(OriginIndex, DamageType.Boost, GameTileType.LineClear, 1);
            End();
        });
	}

	/// <summary>
	/// Copies the live particles out, sets each one's velocity to 4 units straight up, and writes
	/// back the l particles that were read.
	/// </summary>
	private void TestEffect(ParticleSystem ps)
	{
		if (ps == null)
			return;

        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
        int l = ps.GetParticles(particles);
		
		for (int i = 0; i < l; i++) 
		{
			particles[i].velocity = new Vector3(0.0f, 4.0f, 0.0f);
		}
		ps.SetParticles(particles, l);
	}

	/// <summary>
	/// The effect is placed at the tile's x and the bottom edge of the board. The tile shrinks to
	/// 80% over 0.15 s, then grows to 125% over 0.3 s, and the sequence calls End when done. The
	/// tile must be a GameTile for the cast.
	/// </summary>
	private void BoostRemoveVertical()
	{
		var dest = Tile.gameObject.transform.localScale;
        GameObject remObj = ResourceManager.Create("LineClearEffect");
        remObj.transform.position = new Vector3(Tile.gameObject.transform.position.x, -Globals.Grid.BoardDimensions.y * 0.5f, Tile.gameObject.transform.position.z);
        remObj.GetComponent<LineClearEffect>().Activate(false, Tile.gameObject.transform.position, ((GameTile)Tile).Type);

        TweenSequence seq = Tween.CreateComp("RemoveVert").AddSequence(Tile.gameObject, End);
        seq.AddClip(Tween.ScaleTo(dest * 0.8f, 0.15f, EaseType.EaseOutQuad));
        seq.AddClip(Tween.ScaleTo(dest * 1.25f, 0.3f, EaseType.EaseInOutQuad));
        seq.Play();
        AudioManager.Instance.PlayCue("Audio/Cues/ReactionColumnClear", 0, (GameObject)null, true);                
    }
    
    /// <summary>
    /// The effect is placed at the game camera's x and the tile's y. The tile shrinks to 80%, then
    /// grows to 150% with EaseInQuad before End.
    /// </summary>
    private void BoostRemoveHorizontal()
	{
		var dest = Tile.gameObject.transform.localScale;
        GameObject remObj = ResourceManager.Create("LineClearEffect");
        remObj.transform.position = new Vector3(CameraManager.Instance.GetCameraObject("Game").transform.position.x,
                                               Tile.gameObject.transform.position.y,
                                               Tile.gameObject.transform.position.z);
        remObj.GetComponent<LineClearEffect>().Activate(true, Tile.gameObject.transform.position, ((GameTile)Tile).Type);

        TweenSequence seq = Tween.CreateComp("RemoveHorz").AddSequence(Tile.gameObject, End);
        seq.AddClip(Tween.ScaleTo(dest * 0.8f, 0.15f, EaseType.EaseOutQuad));
        seq.AddClip(Tween.ScaleTo(dest * 1.5f, 0.3f, EaseType.EaseInQuad));
        seq.Play();
        AudioManager.Instance.PlayCue("Audio/Cues/ReactionLineClear", 0, (GameObject)null, true);                
    }
    
    /// <summary>
    /// The three butterfly variants differ only in how they play and when they end. This one plays
    /// with 1.0, Quick plays with 2.0 and ends right after the tile is destroyed, and Instant plays
    /// a burst. This one and Instant end 0.5 s after the tile is destroyed.
    /// </summary>
    private void BecomeButterfly()
    {
        var TileSprite = (GameTile)Tile;
        GameObject go = ResourceManager.Create("ColoredButterfly");
        ColoredButterfly cb = go.GetComponentInChildren<ColoredButterfly>();
        cb.Initialize(TileSprite.Type, TileSprite.transform.position, ()=>            
        {
            Game.Instance.CurrentLevel.Board.DestroyTileObject(TileSprite, TileSprite.Index, true);
            Wait.For(0.5f, End);
        });    
        cb.Play(1.0f);
    }

	private void BecomeButterflyQuick()
	{
		var TileSprite = (GameTile)Tile;
        GameObject go = ResourceManager.Create("ColoredButterfly");
		ColoredButterfly cb = go.GetComponentInChildren<ColoredButterfly>();
		cb.Initialize(TileSprite.Type, TileSprite.transform.position, ()=>            
		{
			Game.Instance.CurrentLevel.Board.DestroyTileObject(TileSprite, TileSprite.Index, true);
			End();
		});    
		cb.Play(2.0f);
	}

	private void BecomeButterflyInstant()
	{
		var TileSprite = (GameTile)Tile;
        GameObject go = ResourceManager.Create("ColoredButterfly");
		ColoredButterfly cb = go.GetComponentInChildren<ColoredButterfly>();
		cb.Initialize(TileSprite.Type, TileSprite.transform.position, ()=>   
		{
            Game.Instance.CurrentLevel.Board.DestroyTileObject(TileSprite, TileSprite.Index, true);
			Wait.For(0.5f, End);
		});    
		cb.PlayBurst();
	}

    private void GeneratorSplash()
    {
		// The board tile at OriginIndex must be a GeneratorBoardTile for this cast.
		GeneratorBoardTile gen = (GeneratorBoardTile)Game.Instance.CurrentLevel.Board.Grid.GetBoardTileAt(OriginIndex);
		GameTileType generatorType = gen.GenerateType;
		Vector3 source = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(OriginIndex);
		Vector3 dest = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(Tile.Index);
		// The curve bends one way or the other depending on where the target lies. For example, a
		// source x of 2 and a target x of 1 give 0.5; a target to the right of the source gives
		// -0.5.
		float multiplier = (source.x - dest.x) >= 0 ? 0.5f : -0.5f;
		// The emitter effect is named after the generator's type plus "Shooting" and starts at the
		// generator's position with z set to -0.5.
		VFXEmitter emitter = VFXEffectManager.Instance.PlayEmitterEffect(generatorType.ToString() + "Shooting", TargetIndex, "Default", new Vector3(source.x, source.y, -0.5f), 0.0f);
		Vector3[] path = VFXUtil.Create2DCurve(source, dest, multiplier, 5);
		// Moves the emitter along the 5-point curve over one second. This method never calls End;
		// on completion, iTween sends "ActionOnComplete" to the TileActions object, passing this
		// action.
		iTween.MoveTo(emitter.EmitterTransform.mGameObject, iTween.Hash("path", path, "time", 1.0f, "easetype", iTween.EaseType.easeOutQuad, "oncompletetarget", Game.Instance.TileActions.gameObject, "onComplete", "ActionOnComplete", "oncompleteparams", this));
    }
}
