/*
 * Draws one board tile: a colour or special piece, an optional letter, a shadow and an overlay, or
 * a pooled Spine animation in place of the static sprite for animated types. Initialize caches the
 * renderers from fixed child positions, builds a three-state machine (Rest, Active, Moving) and
 * assigns Type, whose setter calls SetSprite, which first asks SetupSpineAnim whether an animation
 * takes over. SetDepth derives every sorting order from the grid row, the Active state and the
 * highlight flag, and is re-run by the state enter hooks, Highlight, SetLetter and animation
 * setup. Damage, drop, settle and swap hooks hand off to board operations, and CollectLetter feeds
 * the level's quote.
 */
using UnityEngine;
using System;
 
public class GameTile : BaseTile 
{
	public LetterType Letter;
	
	public GameObject LetterMovesContainer;
	public SpriteRenderer Shadow;
	public SpriteRenderer mTileSprite;
	public SpriteRenderer mStarDustSprite;
	
	private MeshRenderer mLetterRenderer;
	private TextMesh mLetterText;
	private SpriteRenderer mOverlaySprite;

	private LetterMovesController mLetterMoves;
	private SpineAnim mSpineAnim;

	/// <summary>
	/// In this code it is written only through the Type setter, which refreshes the sprite whenever
	/// the value changes.
	/// </summary>
	private GameTileType mType;
	private BoostType mBoost;
	private bool mStarDust;

	private bool mIsEdgeFall;
	/// <summary>
	/// Reset to 0 in Initialize and raised by CountSwap; for a Snowball it decides IsDropItem
	/// (below 2) and which landing animation Settle plays.
	/// </summary>
	private int mSwaps;

	private bool mTrapped;
	/// <summary>
	/// Set by Arm and at the end of every cactus DropHit, so the first fall of a cactus that was
	/// never armed cannot break or sink it.
	/// </summary>
	private bool mArmed;

	/// <summary>
	/// When true, SetDepth adds 360 to the tile, letter, overlay and letter-move orders (260 for
	/// the Spine animation) so the tile draws above its neighbours.
	/// </summary>
	private bool mHighlight;

	private TileCascadeAction mCascadeAction;

	public bool LetterExpired
	{
		get
		{
			return false;
		}
	}

	public GameTile()
	{
	}
	
	public bool Random;
	public bool BoostUsed;

	#region Properties

	//Helpers
	public GameObject TileObj
	{
		// The prefab layout is fixed: child 0 is the control object, and its children 0, 1 and 2
		// are the tile sprite, the letter and the overlay; reordering them breaks these getters
		// and Initialize.
		get { return gameObject.transform.GetChild(0).GetChild(0).gameObject; }
	}
	
	public GameObject LetterObj
	{
		get { return gameObject.transform.GetChild(0).GetChild(1).gameObject; }
	}

	public GameObject ControlObj
	{
		get { return gameObject.transform.GetChild(0).gameObject; }
	}

	public GameObject OverlayObj
	{
		get { return gameObject.transform.GetChild(0).GetChild(2).gameObject; }
	}

	public SpineAnim SpineAnimObj
	{
		get { return mSpineAnim; }
	}

	public SpriteRenderer TileError
	{
		get { return mStarDustSprite; }
	}


	//Tile Properties - Should never be updated without calling SetSprite()
	public GameTileType Type
	{
		get { return mType; }
		set
		{
			// Assigning the same type again skips SetSprite, so no sprite or animation work is
			// repeated.
			if (mType != value)
			{
				mType = value;
				SetSprite();
			}
		}
	}

	public BoostType Boost
	{
		get { return mBoost; }
		set { mBoost = value; }
	}

	public int Swaps
	{
		get { return mSwaps; }
		set { mSwaps = value; }
	}

	public bool Trapped
	{
		get { return mTrapped; }
		set
		{
			// Both branches run SetSprite first; SetTrap then freezes and repositions any Spine
			// animation, UnTrap resumes it and restores its transform.
			mTrapped = value;
			if (mTrapped)
			{
				SetTrap();
			}
			else
			{
				UnTrap();
			}
		}
	}

	public bool IsSpecial
	{
		get { return Game.Instance.Tiles.IsSpecial(Type); }
	}

	public bool IsSpine
	{
		get { return mSpineAnim != null; }
	}

	public bool IsDropItem
	{
		get
		{
			// A Snowball counts as a drop item only while it has 0 or 1 swaps; from the second
			// swap on it does not.
			return Type == GameTileType.Item ||
					Type == GameTileType.ItemStrong ||
					Type == GameTileType.SeedDrop ||
					Type == GameTileType.Cactus ||
					(Type == GameTileType.Snowball && mSwaps < 2);
		}
	}

	public bool IsColorTile
	{
		get
		{
			return Type == GameTileType.Blue ||
					Type == GameTileType.Red ||
					Type == GameTileType.Green ||
					Type == GameTileType.Yellow ||
					Type == GameTileType.Pink ||
					Type == GameTileType.Purple;
		}
	}

	public bool StarDust
	{
		get { return mStarDust; }
		set { mStarDust = value; }
	}	

	public BoostType BoostedHitBy { get; set; }

	#endregion

	public TileCascadeAction CurrentCascadeAction
	{
		get { return mCascadeAction; }
		set { mCascadeAction = value; }
	}
	
	public BaseAction InterruptableAction { get; set; }

	public void InterruptAction()
	{
		if (InterruptableAction != null)
		{
			InterruptableAction.Interrupt();
		}
	}

	void OnDestroy()
	{
		// GameControl may already be gone when the tile is destroyed, so the state machine is only
		// deregistered while it exists.
		if (GameControl.Instance != null)
		{
			GameControl.Instance.RemoveStateMachine(mStates);
		}
	}

	public void StopCurrentCascade()
	{
		if (mCascadeAction != null)
		{
			mCascadeAction.Cancel();
			// Clearing the field makes a second stop call a no-op; the animation-only variant
			// below kills the tween instead of cancelling the action.
			mCascadeAction = null;
		}
	}

	public void StopCurrentCascadeAnimationOnly()
	{
		if (mCascadeAction != null)
		{
			mCascadeAction.KillAnimation();
			mCascadeAction = null;
		}
	}

	
	public override void Initialize(GameTileData data)
	{
		// These renderers are cached before Type is assigned below, because the setter's SetSprite
		// path uses them.
		mTileSprite			= TileObj.GetComponent<SpriteRenderer>();
		mLetterRenderer		= LetterObj.GetComponent<MeshRenderer>();
		mLetterText			= LetterObj.GetComponent<TextMesh>();
		mOverlaySprite		= OverlayObj.GetComponent<SpriteRenderer>();

		Shadow.transform.localPosition = new Vector3(0, 0, -0.005f);
		
		// Missing renderers are only logged at level 3; initialization carries on.
		if (mTileSprite == null || mLetterRenderer == null)
		{
			Logger.Log("Error - Game Tile Sprites Missing on Tile " + Type, 3);
		}

		// States are keyed by TileState names as strings; Rest and Active re-sort the tile, Moving
		// rebuilds its sprite.
		mStates = new StateMachine("GameTile");

		mStates.CreateState(TileState.Rest.ToString());
		mStates.CreateState(TileState.Active.ToString());
		mStates.CreateState(TileState.Moving.ToString());

		mStates.GetState(TileState.Rest.ToString()).OnEnter = EnterRest;
		mStates.GetState(TileState.Active.ToString()).OnEnter = EnterActive;
		mStates.GetState(TileState.Moving.ToString()).OnEnter = EnterMoving;

		mSwaps = 0;
		mLetterMoves = LetterMovesContainer.GetComponent<LetterMovesController>();

		// The state machine and mLetterMoves must exist before this line, because SetSprite can
		// reach SetDepth, which reads the current state and calls mLetterMoves.
		Type				= data.Tile;
		
		Letter				= LetterType.None;
		LetterObj.SetActive(false);
		
		Boost				= BoostType.Normal;
		BoostUsed			= false;
		ChainEvaluate		= false;
		// Assigning false calls UnTrap, which runs SetSprite again and resets any Spine animation
		// to speed 1 and its default transform.
		Trapped				= false;
		Random				= data.Rand;

		mHighlight			= false;

		mArmed				= false;

		Unlock();
		
		OverlayObj.SetActive(false);

		mIsEdgeFall			= data.IsEdgeFall;

		mStarDustSprite.gameObject.SetActive(false);

		BoostedHitBy		= BoostType.Normal;
		// Entering Rest already sets depth once; the SetDepth call after it runs it again.
		mStates.Begin(TileState.Rest.ToString());

		SetDepth();
	}

	public void DefaultColor()
	{
		Shadow.color = Color.white;
		mTileSprite.color = Color.white;
	}

	/// <summary>
	/// Gives the pooled Spine animation back to SpineAnimManager, clears the reference, and ends
	/// the letter-move display.
	/// </summary>
	public override void Terminate()
	{
		if (mSpineAnim != null)
		{
			SpineAnimManager.Instance.ReturnSpineAnim(mSpineAnim);
			mSpineAnim = null;
		}

		if (mLetterMoves != null)
		{
			mLetterMoves.Terminate();
		}
	}
	
	public void EnterRest()
	{
		SetDepth();
	}

	public void EnterActive()
	{
		SetDepth();
	}
	
	public void EnterMoving()
	{
		SetSprite();
	}

	public void EnterLocked()
	{
	}

	public void Cover()
	{
		// Locking makes Damage return early; the overlay is shown half grey at 75% opacity.
		Lock();
		
		OverlayObj.SetActive(true);

		mOverlaySprite.sprite = ResourceManager.GetSprite("BoardBase_Center_Temp");
		mOverlaySprite.color = new Color(0.5f, 0.5f, 0.5f, 0.75f);
	}
	
	public void UnCover()
	{
		Unlock();

		OverlayObj.SetActive(false);
		
		mOverlaySprite.sprite = null;
		mOverlaySprite.color = Color.white;
	}

	public void Highlight(bool b)
	{
		mHighlight = b;
		SetDepth();
	}

	public override void Damage(DamageType type, GameTileType color, int amount, ActionSet set)
	{
		// Locked and trapped tiles ignore damage; otherwise only Water (destroyed by the board)
		// and Blossom (broken by the board) react here.
		if (Locked)
		{
			return;
		}
		else if (Trapped)
		{
			return;
		}
		else if (Type == GameTileType.Water)
		{
			Globals.Board.DestroyTileObject(this, Index, true);

			return;
		}
		else if (Type == GameTileType.Blossom)
		{
			Globals.Board.BreakBlossom(this);

			return;
		}
	}
	
	public override void InstantDamage(DamageType type, GameTileType color, int amount)
	{
		// Applies the Water rule of Damage at once, without the Blossom case.
		if (Type == GameTileType.Water && !Locked && !Trapped)
		{
			Globals.Board.DestroyTileObject(this, Index, true);
		}
	}

	public void SetOpacity(float opacity)
	{
		// The letter keeps its RGB and only takes the new alpha, while shadow and tile sprite are
		// reset to white with that alpha, dropping any earlier tint.
		Color letterColor = mLetterText.color;
		Color newLetterColor = new Color(letterColor.r, letterColor.g, letterColor.b, opacity);
		mLetterText.color = newLetterColor;
		
		Shadow.color = new Color(1f, 1f, 1f, opacity);
		mTileSprite.color = new Color(1f, 1f, 1f, opacity);
	}

	public void Arm()
	{
		mArmed = true;
	}

	public void SetLetter(LetterType t = LetterType.None, bool letterTile = false)
	{
		// No letters on color purge
		if (Type == GameTileType.ColorPurge ||
			Type == GameTileType.Box)
		{
			return;
		}

		Letter = t;
		
		// Clearing the letter hides it, ends the letter moves and turns a Letter boost back to
		// Normal before the sprite is rebuilt, so the sprite name loses its Letter suffix.
		if (t == LetterType.None)
		{
			LetterObj.SetActive(false);
			mLetterMoves.Terminate();

			if (Boost == BoostType.Letter)
			{
				Boost = BoostType.Normal;
			}
			SetSprite();
		}
		else
		{
			if (IsSpine)
			{
				// spine animations hide the letter
				LetterObj.SetActive(false);
				// Letter stays stored even though nothing is shown, so CollectLetter still works
				// for animated tiles; text, sprite and depth are left untouched.
				return;
			}
			else
			{
				SetLetterColor();
				LetterObj.SetActive(true);
			}
			
			// Wild shows "?"; every other letter shows its enum name.
			if (t == LetterType.Wild)
			{
				mLetterText.text = "?";
			}
			else
			{
				mLetterText.text = t.ToString();
			}
			
			SetSprite();

			// Runs after SetSprite, so it overrides the 0.1 offset SetSprite gives Item tiles:
			// letter tiles sit 0.1 units up, others at the centre.
			LetterObj.transform.localPosition = ((letterTile) ? 0.1f : 0) * Vector3.up;
			SetDepth();
		}
	}

	/// <summary>
	/// Sorting orders come in bands of 10 per grid row starting at 400, with the parts stacked
	/// inside the band.
	/// </summary>
	public void SetDepth(bool forceOver = false)
	{
		//The Depth of every tile is based on its row in the grid
		int pos                         = Globals.Grid.GetRowOfIndex(Index); // Values 0-8
		bool grow                       = (mStates.CurrentState == TileState.Active.ToString() && Type != GameTileType.Snowball) || forceOver;
		// An Active tile that is not a Snowball, or any tile with forceOver, uses row 9 so it
		// draws above every board row.
		int scalepos                    = (grow ? 9 : pos) * 10;

		bool spcl                       = (Type == GameTileType.Box) || Type == GameTileType.ColorPurge;
		bool pop                        = mHighlight;

		// Example: row 3, not active, not highlighted gives tile 430 (431 for Box or ColorPurge),
		// shadow 429, letter 432, overlay 434, letter moves 436; highlighting adds 360, so the
		// tile becomes 790.
		mTileSprite.sortingOrder        = 400 + scalepos + (spcl ? 1 : 0) +(pop ? 360 : 0);
		Shadow.sortingOrder             = mTileSprite.sortingOrder - 1;

		mLetterRenderer.sortingOrder    = 400 + scalepos + 2             +(pop ? 360 : 0);
		mOverlaySprite.sortingOrder     = 400 + scalepos + 4             +(pop ? 360 : 0);

		mLetterMoves.SetDepth(           400 + scalepos + 6             +(pop ? 360 : 0));

		// The Spine animation uses its own band from 500, e.g. row 3 gives 534, or 794 when
		// highlighted.
		if(mSpineAnim != null)
		  mSpineAnim.SetDepth(           500             + scalepos + 4             +(pop ? 260 : 0));
	}

	public void CountSwap()
	{
		// Every tile counts swaps, but only a Snowball asks the board to grow; the new count feeds
		// IsDropItem and Settle.
		++mSwaps;

		if (Type == GameTileType.Snowball)
		{
			Logger.Log("Snowball has " + mSwaps + " Swaps", 1, LogTag.Interactions);

			Game.Instance.CurrentLevel.Board.GrowSnowball(this);
		}
	}

	private void SetLetterColor()
	{
		// The current alpha is kept so an opacity set by SetOpacity survives a recolour; colour
		// tiles get a per-colour text colour, all others a fixed default.
		float opacity = mLetterText.color.a;
		Color letterColor = Utils.PSDColor(72, 57, 35, 255);
		if (Game.Instance.Tiles.IsColor(Type))
		{
			letterColor = Utils.GetTextColorForColorLetter(Type);
		}
		mLetterText.color = new Color(letterColor.r, letterColor.g, letterColor.b, opacity);
	}

	public override void SetSprite()
	{
		// When an animation takes over, the static tile and shadow are hidden and the rest of the
		// method is skipped.
		if (SetupSpineAnim())
		{
			TileObj.SetActive(false);
			Shadow.gameObject.SetActive(false);
			return;
		}

		TileObj.SetActive(true);
		SetLetterColor();

		//You gotta have a letter to have the color tile for item
		if (Type == GameTileType.Item || Type == GameTileType.ItemStrong)
		{
			mLetterText.gameObject.transform.localPosition = new Vector3(0, 0.1f, 0);
		}
		else
		{
			mLetterText.gameObject.transform.localPosition = new Vector3(0, 0, 0);
		}
		// hasLetter picks the "_Letter" variant: a Red tile with a letter gives "Red_Letter",
		// without one and with Boost Normal it gives "Red_Normal".
		bool hasLetter = Type == GameTileType.Item || Type == GameTileType.ItemStrong ||
						Boost == BoostType.Letter || Letter != LetterType.None;
		
		string boostName = Type.ToString() + "_" + (hasLetter ? "Letter" : Boost.ToString());
		// Special types and the None type replace that name; None shows the editor random-colour
		// art when Random is set, otherwise "Empty".
		if (IsSpecial)
		{
			boostName = GameUtils.GetSpriteNameForTileType(Type);
		}
		else if (Type == GameTileType.None)
		{
			if (!Random)
			{
				boostName = "Empty";
			}
			else
			{
				boostName = "Editor_RandomColor";
				Shadow.sprite = ResourceManager.GetSprite("Blue_Shadow");
				Shadow.gameObject.SetActive(true);
			}
		}



		mTileSprite.sprite = ResourceManager.GetSprite(boostName);
		
		// This check runs after the None branch, so it decides whether the shadow that branch
		// turned on stays visible.
		if (Game.Instance.Tiles.IsMatchable(Type) && !Game.Instance.Tiles.IsSpecial(Type))
		{
			Shadow.sprite = ResourceManager.GetSprite(Type.ToString() + "_Shadow");
			Shadow.gameObject.SetActive(true);
		}
		else
		{
			Shadow.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// The animation is paused and shrunk and offset per type; LineClear, Box and ColorPurge are
	/// also frozen at a fixed time, while Water, Item and ItemStrong only move and scale. Tiles
	/// without an animation just get the refreshed sprite.
	/// </summary>
	private void SetTrap()
	{
		SetSprite();

		if (mSpineAnim == null)
		{
			return;
		}

		mSpineAnim.SetSpeed(0);

		if (Type == GameTileType.LineClear)
		{
			mSpineAnim.GameObj.transform.localPosition = new Vector3(0, 0.1f, 0);
			mSpineAnim.GameObj.transform.localScale =  0.75f * Vector3.one;

			mSpineAnim.SetAnimationTime(2);
		}
		else if (Type == GameTileType.Box)
		{
			mSpineAnim.GameObj.transform.localPosition = new Vector3(0, 0.08f, 0);
			mSpineAnim.GameObj.transform.localScale = 0.7f * Vector3.one;

			mSpineAnim.SetAnimationTime(1.49f);
		}
		else if (Type == GameTileType.ColorPurge)
		{
			mSpineAnim.GameObj.transform.localPosition = new Vector3(0, 0.05f, 0);
			mSpineAnim.GameObj.transform.localScale = 0.7f * Vector3.one;

			mSpineAnim.SetAnimationTime(3);
		}
		else if (Type == GameTileType.Water)
		{
			mSpineAnim.GameObj.transform.localPosition = new Vector3(0, 0.05f, 0);
			mSpineAnim.GameObj.transform.localScale = 0.85f * Vector3.one;
		}
		else if (Type == GameTileType.Item)
		{
			mSpineAnim.GameObj.transform.localPosition = new Vector3(0, 0, 0);
			mSpineAnim.GameObj.transform.localScale = 0.75f * Vector3.one;
		}
		else if (Type == GameTileType.ItemStrong)
		{
			mSpineAnim.GameObj.transform.localPosition = new Vector3(-.05f, 0.05f, 0);
			mSpineAnim.GameObj.transform.localScale = 0.75f * Vector3.one;
		}
	}

	public void UnTrap()
	{
		SetSprite();
		
		if (mSpineAnim == null)
		{
			return;
		}

		// Undoes SetTrap: speed back to 1, animation at the local origin at unit scale.
		mSpineAnim.SetSpeed(1);

		mSpineAnim.GameObj.transform.localPosition = new Vector3(0, 0, 0);
		mSpineAnim.GameObj.transform.localScale =  Vector3.one;
	}
	
	public override void SetSpriteTo(string spriteName)
	{
		Sprite spr = ResourceManager.GetSprite(spriteName);
		
		// A missing sprite is logged and the current sprite kept.
		if (spr == null)
		{
			Logger.Log("Sprite is NULL", 0);
			return;
		}
		
		mTileSprite.sprite = spr;
	}

	public void SetOverlay()
	{
		// The overlay is shown before the lookup, so a missing "<Type>_Overlay" sprite leaves it
		// visible with its previous sprite.
		OverlayObj.SetActive(true);

		string spriteName = Type.ToString() + "_Overlay";
		Sprite spr = ResourceManager.GetSprite(spriteName);
		
		if (spr == null)
		{
			Logger.Log("Sprite is NULL " + spriteName, 0);
			return;
		}
		
		mOverlaySprite.sprite = spr;
	}
	
	public void SetOveralyTo(string spriteName)
	{
		Sprite spr = ResourceManager.GetSprite(spriteName);
		
		if (spr == null)
		{
			Logger.Log("Sprite is NULL", 0);
			return;
		}

		mOverlaySprite.sprite = spr;
	}

	public void SetOverlayColor(Color color)
	{
		// Tinting is skipped while no overlay sprite is set, for example after UnCover cleared it.
		if(mOverlaySprite != null && mOverlaySprite.sprite != null)
		{
			mOverlaySprite.color = color;
		}
	}
	
	public void CollectLetter(bool delay = true)
	{
		if (Letter == LetterType.None)
		{
			return;
		}

		// Unity's overloaded null check, which is also true for a destroyed object.
		if (null==gameObject)
		{
			Logger.Log("Tried to access a null GameObject", 2);
			return;
		}

		Vector3 position = gameObject.transform.position;
		LetterType letter = Letter;
		
		// A Wild letter triggers a guess; any other letter fills the quote only while it is still
		// untried, so a letter already tried does nothing.
		if (letter == LetterType.Wild)
		{
			Game.Instance.CurrentLevel.MakeGuess(false);
		}
		
		else if (letter != LetterType.None)
		{
			if (Game.Instance.CurrentLevel.Quote.IsUntried(letter))
			{
				Game.Instance.CurrentLevel.Quote.FillAllAvailableLetters(letter, position, delay);
				
				// Item tiles only report telemetry; other tiles also play the letter-move collect.
				if (Type == GameTileType.Item)
				{
					TelemetryManager.ProcessCollectLetterItem(letter, Index);
				}
				else
				{
					mLetterMoves.Collect();
					TelemetryManager.ProcessCollectColorLetter(letter, Index);
				}
			}
		}
	}
	
	public void MoveComplete()
	{
		// Entering Rest re-sorts the tile, then EndAction is signalled with this tile's id.
		mStates.SetState(TileState.Rest.ToString());
		
		Signal.Send<int>(SigType.EndAction, id);
	}
	
	public void DestroyComplete()
	{
		Logger.Log("Destroy Complete on " + Index + " " + Type + " Letter: " + Letter, 0);

		// The tile is collected and EndAction sent before the GameObject is destroyed; Unity
		// finishes the destroy later in the frame, and OnDestroy then deregisters the state
		// machine.
		Game.Instance.CollectTile(this);

		Signal.Send<int>(SigType.EndAction, id);
		
		UnityEngine.Object.Destroy(gameObject);
	}
	
	public void UpdateColorLetter()
	{
		mLetterMoves.Hit();
	}

	public void SetState(TileState s)
	{
		// Does nothing before Initialize has created the state machine.
		if (mStates == null) return;
		mStates.SetState(s.ToString());
	}

	public void Settle(TileCascadeAction action)
	{
		// Item and ItemStrong play a one-shot "drop" and then loop "idle"; a Snowball plays "drop"
		// with no swaps and "drop2" after any, without returning to idle; other types do nothing.
		if (Type == GameTileType.Item)
		{
			mSpineAnim.PlayAnimation("drop", false, () =>
														{
															mSpineAnim.PlayAnimation("idle", true, null);
														});
		}
		else if (Type == GameTileType.ItemStrong)
		{
			mSpineAnim.PlayAnimation("drop", false, () =>
														{
															mSpineAnim.PlayAnimation("idle", true, null);
														});
		}
		else if (Type == GameTileType.Snowball)
		{
			if (Swaps == 0)
			{
				mSpineAnim.PlayAnimation("drop", false);
			}
			else
			{
				mSpineAnim.PlayAnimation("drop2", false);
			}
		}
	}

	public void DropHit(int fallDist, TileCascadeAction action)
	{
		if (Type == GameTileType.Cactus)
		{
			Logger.Log("Cactus Fell " + fallDist + " indices.", 1, LogTag.Cascade);
			
			// Example: an unarmed cactus that falls 3 only plays the light drop sound and
			// animation and then becomes armed; its next fall of 2 or more breaks or sinks it.
			if (fallDist > 1 && mArmed)
			{
				// I'm on the edge
				if (Globals.Grid.IsEdgeFall(Index))
				{
					// At an edge the tile's own cascade is stopped and the board sinks the cactus;
					// elsewhere the cascade action passed in is cancelled and the board breaks it.
					StopCurrentCascade();

					Game.Instance.CurrentLevel.Board.QuickSinkCactus(this);
				}
				else
				{
					action.Cancel();
					Game.Instance.CurrentLevel.Board.BreakCactus(this);
				}
			}
			else
			{
				AudioManager.Instance.PlayCue("Audio/Cues/Cactus_fall", 0, null, true);

				if (mSpineAnim != null)
				{
					mSpineAnim.PlayAnimation("dropLight", false, () =>
																	{
																		mSpineAnim.PlayAnimation("idle", false);
																	});
				}
			}

			mArmed = true;
		}
	}

	public void SpineSwap(Direction dir)
	{
		string direction = string.Empty;
		// Positive x maps to "Left" and negative to "Right", vertical moves by the sign of y; e.g.
		// (1,0) plays "swapLeft" and (0,0) plays "swapDown".
		if (dir.x == 0)
		{
			if (dir.y > 0)
			{
				direction = "Up";
			}
			else
			{
				direction = "Down";
			}
		}
		else
		{
			if (dir.x > 0)
			{
				direction = "Left";
			}
			else
			{
				direction = "Right";
			}
		}

		string swap = "swap" + direction;
		// Only a Cactus plays the swap animation, returning to a single "idle" afterwards.
		if (Type == GameTileType.Cactus)
		{
			mSpineAnim.PlayAnimation(swap, false, () =>
			                                      	{
			                                      		mSpineAnim.PlayAnimation("idle", false);
			                                      	});
		}
	}


	/// <summary>
	/// Returns true for every animated type. If the held animation already has the matching prefab
	/// name it returns at once, so repeated SetSprite calls do not restart it; otherwise a new one
	/// is fetched and started, parented under the control object at unit scale, the letter renderer
	/// hidden and depth set. Other types return any held animation to the pool and report false.
	/// </summary>
	private bool SetupSpineAnim()
	{
		if (Type == GameTileType.ColorPurge)
		{
			if (mSpineAnim != null &&
			    mSpineAnim.Name == "ButterflyPrefab")
			{
				return true;
			}

			mSpineAnim = GetNewSpineAnim("ButterflyPrefab");
			mSpineAnim.PlayAnimation("idle", true);
		}
		else if (Type == GameTileType.Box)
		{
			if (mSpineAnim != null &&
			    mSpineAnim.Name == "SunflowerPrefab")
			{
				return true;
			}

			mSpineAnim = GetNewSpineAnim("SunflowerPrefab");
			
			mSpineAnim.PlayAnimation("appear", false, () =>
			                           	{
			                           		LoopAnimation("idle");
			                           	});
		}
		else if (Type == GameTileType.LineClear)
		{
			if (mSpineAnim != null &&
			    mSpineAnim.Name == "LineClearPrefab")
			{
				return true;
			}

			mSpineAnim = GetNewSpineAnim("LineClearPrefab");

			mSpineAnim.PlayAnimation("appear", false, null);
		}
		else if (Type == GameTileType.Water)
		{
			if (mSpineAnim != null &&
			    mSpineAnim.Name == "WaterDropPrefab")
			{
				return true;
			}

			mSpineAnim = GetNewSpineAnim("WaterDropPrefab");
			mSpineAnim.PlayAnimation("idle", true);
		}
		else if (Type == GameTileType.Item)
		{
			if (mSpineAnim != null &&
			    mSpineAnim.Name == "ShellPrefab")
			{
				return true;
			}

			mSpineAnim = GetNewSpineAnim("ShellPrefab");
			mSpineAnim.PlayAnimation("idle", true);
		}
		else if (Type == GameTileType.ItemStrong)
		{
			if (mSpineAnim != null &&
			    mSpineAnim.Name == "AcornPrefab")
			{
				return true;
			}
			
			mSpineAnim = GetNewSpineAnim("AcornPrefab");
			mSpineAnim.PlayAnimation("idle", true);
		}
		else if (Type == GameTileType.Snowball)
		{
			if (mSpineAnim != null &&
			    mSpineAnim.Name == "SnowballPrefab")
			{
				return true;
			}

			mSpineAnim = GetNewSpineAnim("SnowballPrefab");
			mSpineAnim.PlayAnimation("drop", false);

			// Snowball and Cactus start paused at speed 0 after their first animation is queued.
			mSpineAnim.SetSpeed(0);
		}
		else if (Type == GameTileType.Cactus)
		{
			if (mSpineAnim != null &&
			    mSpineAnim.Name == "CactusPrefab")
			{
				return true;
			}
			
			mSpineAnim = GetNewSpineAnim("CactusPrefab");
			mSpineAnim.PlayAnimation("dropLight", false, () =>
			                                    	{
			                                    		mSpineAnim.PlayAnimation("idle", false);
			                                    	});

			mSpineAnim.SetSpeed(0);
		}
		else
		{
			if (mSpineAnim != null)
			{
				SpineAnimManager.Instance.ReturnSpineAnim(mSpineAnim);
				mSpineAnim = null;
			}

			return false;
		}

		if (mSpineAnim != null)
		{
			// Parenting keeps local values, then the world position is matched to this tile.
			mSpineAnim.GameObj.transform.SetParent(ControlObj.transform, false);
			mSpineAnim.GameObj.transform.position = transform.position;
			mSpineAnim.GameObj.transform.localScale = Vector3.one;

			mSpineAnim.GameObj.SetActive(true);
			mLetterRenderer.gameObject.SetActive(false);

			SetDepth();

			return true;
		}

		return false;
	}

	/// <summary>
	/// Resets the animation before looping the new one; used once Box's "appear" has finished.
	/// </summary>
	private void LoopAnimation(string s)
	{
		mSpineAnim.Reset();
		mSpineAnim.PlayAnimation(s, true);
	}

	private SpineAnim GetNewSpineAnim(string name)
	{
		// Any held animation goes back to SpineAnimManager first, so the tile never keeps two
		// pooled animations.
		if (mSpineAnim != null)
		{
			SpineAnimManager.Instance.ReturnSpineAnim(mSpineAnim);
			mSpineAnim = null;
		}
		return SpineAnimManager.Instance.GetSpineAnim(name, null, false);
	}
}
