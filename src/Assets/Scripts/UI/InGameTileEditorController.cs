/*
 * In-game tile editor palette. Initialize anchors the panel relative to the game view, sizes a 12
 * by 5 button grid, creates one button per TileEditorData entry and listens for TileSelect.
 * Clicking a palette button records mSelected and moves the highlight. A TileSelect signal with a
 * grid index then applies the selected entry to that cell: SetSingleTile clears, replaces or adds
 * the board, game and obstacle tiles there. Enter locks the current level and Exit resumes it. The
 * remaining public methods forward debug actions to the level, the goals or the dialog manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InGameTileEditorController : DialogController
{
	public GameObject TilesContainer;
	
	private TilesReference	mData;
	private float		buttonHeight;
	private float		buttonWidth;
	/// <summary>
	/// Palette index of the chosen tile. It starts at 0, so the first entry applies before any
	/// click.
	/// </summary>
	private int			mSelected;
	private float		refWidth			= 0;
	private bool		mShowingLog			= false;
	
	private TileEditorData						mEditTiles;
	
	/// <summary>
	/// Both dictionaries are keyed by palette index, so a button and its data share a key.
	/// </summary>
	private Dictionary<int, TileEditData> 		tilesData 	  = new Dictionary<int, TileEditData>();
	private Dictionary<int, GameObject> 			tileButtons   = new Dictionary<int, GameObject>();

	/// <summary>
	/// Gaps are fractions of the container. Width per button is (1 - 0.01*11)/12 = 0.0742, and
	/// height per button is (1 - 0.005*4)/5 = 0.196.
	/// </summary>
	private float		vertGap				= 0.005f;
	private float		horzGap				= 0.01f;
	private int			columns				= 12;
	private int			rows				= 5;
	
	public InGameTileEditorController()
	{
		
	}
	
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		
		Signal.AddListener<int>(SigType.TileSelect, SetTileHandler, true);
		
		mEditTiles = new TileEditorData();
		
		float wTRight = Utils.WorldTopRight("Game").y;
		float wBLeft = Utils.WorldBottomLeft("Game").y;
		// 1 - anchor is where world y 0 falls, as a fraction of height from the bottom. For
		// example, top 5 and bottom -5 give anchor 0.5 and anchorMin.y 0.52, putting the panel's
		// lower edge 0.02 above that line.
		float anchor = wTRight / (wTRight - wBLeft);
		RectTransform rt = gameObject.GetComponent<RectTransform>();
		rt.anchorMin = new Vector2(0, 1.0f - (anchor - 0.02f));
		
		mData = Game.Instance.Tiles;
		
		buttonWidth = (1.0f - (horzGap * (columns-1))) / columns;
		buttonHeight = (1.0f - (vertGap * (rows-1))) / rows;
		
		CreateEditorButtons();
		
		return true;
	}
	
	public override void Terminate()
	{
		Signal.RemoveListener<int>(SigType.TileSelect, SetTileHandler);
		
		base.Terminate();
	}
	
	public override void Enter()
	{
		base.Enter();

		Game.Instance.CurrentLevel.Lock();
		Entered();
	}
	
	public override void Exit(bool terminate = false)
	{
		base.Exit(terminate: terminate);

		Game.Instance.CurrentLevel.Resume(true, false);
		
		
		
		Exited();
	}
	
	public void SetTileHandler(int i)
	{
		// Grid clicks are ignored while a modal dialog is up or when the index is negative.
		if(DialogManager.Instance.ModalActive == true)
			return;
		
		if(i < 0)
			return;
		
		if(!tilesData.ContainsKey(mSelected))
		{
			Logger.Log("Tiles Data does not contain: " + mSelected, 3, LogTag.Default);
			return;
		}
		
		TileEditData selected = tilesData[mSelected];
		
		BoardTile   prevBoard    = Game.Instance.CurrentLevel.Board.Grid.GetBoardTileAt(i);
		ObstacleTile prevObs     = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(i);
		GameTile    prevGame     = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(i);

		// if the same obs as game tile, view options
		if(prevGame == null && prevObs != null && prevObs.Type == selected.BoardType)
		{
			Logger.Log("View Options on: " + selected.Type + " at index " + i, 1, LogTag.Default);

			ShowOptions(i, prevObs);
			return;
		}

		
		SetSingleTile(i, selected, prevBoard, prevGame, prevObs);
	}

	private void ShowOptions(int index, ObstacleTile tile)
	{
	}
	
	private void RemoveBoardTile(BoardTile board)
	{
		board.Type = BoardTileType.Empty;
		board.SetSprite();
	}
	
	private void RemoveGameTile(GameTile tile)
	{
		if(tile == null)
			return;
		
		Globals.Board.DestroyTileObject(tile, tile.Index, true);
	}
	
	private void RemoveObstacle(ObstacleTile obstacle)
	{
		if(obstacle == null)
			return;
		
		Globals.Grid.ClearObstacleTile(obstacle.Index);
		Destroy(obstacle.gameObject);
	}
	
	private void SetSingleTile(int index, TileEditData selected, BoardTile previousBT, GameTile previousGT, ObstacleTile previousOT)
	{
		// if the same obs as game tile
		if(previousGT == null && previousOT != null && previousOT.Type == selected.BoardType)
		{
			Logger.Log("Same Tile type.", 1, LogTag.Default);
			return;
		}
		
		// if type is empty
		if(selected.BoardType == BoardTileType.Empty)
		{
			RemoveBoardTile(previousBT);
			RemoveGameTile(previousGT);
			RemoveObstacle(previousOT);
			return;
		}
		
		// turn on board tile for everything
		previousBT.Type = BoardTileType.Normal;
		previousBT.SetSprite();
		
		// if game tile
		if(selected.BoardType == BoardTileType.Normal)
		{
			// skip if letter tile type has been checked and no letters left
			if(selected.Type == GameTileType.Item || selected.Type == GameTileType.ItemStrong)
			{
				bool hasSpace = Game.Instance.CurrentLevel.Quote.CorrectGuessableLettersCount > 0;

				if(!hasSpace)
				{
					Logger.Log("A letter item cannot be created right now.", 2, LogTag.Default);

					return;
				}
			}
			
			// if previous is solid remove it as we are replacing it
			if(previousOT != null && previousOT.Intrusive)
			{
				RemoveObstacle(previousOT);
				RemoveGameTile(previousGT);
			}
			
			Game.Instance.CurrentLevel.Board.SetGameTile(index, selected.BoardType, selected.Type, selected.Boost, selected.Rand);
			
		}
		// I am an obstacle tile!
		else
		{
			// remove previous game tile if it is not null and if current type is not secondary
			if(selected.BoardType != BoardTileType.Net && selected.BoardType != BoardTileType.Dirty && selected.BoardType != BoardTileType.Frozen)
				RemoveGameTile(previousGT);
			
			// remove previous obstacle
			RemoveObstacle(previousOT);
			
			// create a new one!
			Globals.Board.CreateObstacleOnGrid(index, selected.BoardType, selected.ObsSettings);
		}
	}
	
	private void CreateEditorButtons()
	{
		for(int i = 0; i < mEditTiles.Tiles.Count; i++)
		{
			AddNewButtonTile(i, mEditTiles.Tiles[i].Image);
			// Keys follow the same index as the button, so SelectEditTile(index) finds matching
			// data.
			tilesData.Add(i,     mEditTiles.Tiles[i]);
		}
	}
	
	private void AddNewButtonTile(int index, Sprite sprite)
	{
		/// create a new button tile
		DialogController dialog = DialogManager.Instance.AddModule("TileEditButton", this, TilesContainer);
		GameObject obj = dialog.gameObject;
		
		/// add tile to grid
		tileButtons.Add(index, obj);
		
		/// set rect transform properties
		RectTransform buttonRT = obj.GetComponent<RectTransform>();
		buttonRT.anchoredPosition = Vector2.zero;
		// A zero sizeDelta makes each button fill exactly the anchor box computed below.
		buttonRT.sizeDelta = new Vector2(0,0);
		buttonRT.localScale = new Vector3(1,1,1);
		buttonRT.anchorMin = GetAnchoredMin(index);
		buttonRT.anchorMax = GetAnchoredMax(index);
		
		Button button = obj.GetComponent<Button>();

		// Depends on the prefab's child order: child 1 shows the tile image and child 2 is the
		// highlight toggled by ChangeSpriteAt.
		Image backsquare = obj.transform.GetChild(1).gameObject.GetComponent<Image>();
		backsquare.sprite = sprite;
		
		button.onClick.AddListener(() => 
		                           {
			SelectEditTile(index);
		});
	}
	
	private void AddNewButtonTile(int index, TileEditData td)
	{
		// Looks up the sprite by the name GetTileSpriteName builds from type and boost, then uses
		// the sprite overload.
		Sprite sprite = ResourceManager.GetSprite(Utils.GetTileSpriteName(td.Type, td.Boost));
		AddNewButtonTile(index, sprite);
	}
	
	private Vector2 GetAnchoredMin(int i)
	{
		// Index 13 is column 1, row 1: min (0.0842, 0.603) and max (0.1583, 0.799). Indices of 60
		// or more would fall below the fifth row.
		float x = (i % columns) * (buttonWidth + horzGap);
		float y = 1.0f - buttonHeight - ((i / columns) * (buttonHeight + vertGap));
		
		return new Vector2(x, y);
	}
	
	private Vector2 GetAnchoredMax(int i)
	{
		Vector2 anchor = GetAnchoredMin(i);
		anchor.x += buttonWidth;
		anchor.y += buttonHeight;
		
		return anchor;
	}
	
	public void SelectEditTile(int index)
	{
		// Removes the highlight from the previous choice before highlighting the new one.
		if(tilesData.ContainsKey(mSelected))
		{
			ChangeSpriteAt(mSelected, true);
		}
		
		mSelected = index;
		ChangeSpriteAt(mSelected, false);
	}
			
	private void ChangeSpriteAt(int id, bool rest)
	{
		// The indexer throws KeyNotFoundException for an id with no button.
		GameObject obj = tileButtons[id];
		obj.transform.GetChild(2).gameObject.GetComponent<Image>().enabled = !rest;
	}
	
	public void Suffle()
	{
		Logger.Log("Shuffle", 0, LogTag.Default);
		
		// Shuffling is requested by sending the NoMoves signal rather than by acting on the board
		// directly.
		Signal.Send(SigType.NoMoves);
	}
	
	public void FillMoves()
	{
		Game.Instance.CurrentLevel.Goals.FillMoves();
	}
	
	public void EmptyMoves()
	{
		Game.Instance.CurrentLevel.Goals.EmptyMoves();
	}

	public void ShowLog()
	{
		if(mShowingLog)
			DialogManager.Instance.Remove("LogDialog", null);
		else
			DialogManager.Instance.Show("LogDialog");

		// Successive calls alternate between showing and removing LogDialog.
		mShowingLog = !mShowingLog;
	}

	public void ShowDebugBoard()
	{
		Logger.Log("Show Debug tiles Mode", 0, LogTag.Default);
	}
	
	public void Close()
	{
		DialogManager.Instance.Remove("InGameTileEditorDialog", null);
	}
	
	public void JustWin()
	{
		Game.Instance.CurrentLevel.Goals.JustBeatTheFingLevel();
	}
}
