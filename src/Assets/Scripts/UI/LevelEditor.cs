using System.Collections.Generic;

/// <summary>
/// The in-game level editor. StartUp opens a new or an existing level on the board with the editor menu; the menu's
/// states (Tiles, Settings, Objectives, Board, Phrase, Play, Save) come here through Transition, which shows the
/// dialog of the state entered and removes the one of the state left. The settings dialogs read and write mThisLevel.
/// </summary>
public class LevelEditor
{
	static LevelEditor _instance;
	public static LevelEditor Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new LevelEditor();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The level being edited.
	/// </summary>
	public LevelData mThisLevel;

	/// <summary>
	/// Opens the editor on a new level, or on the level at the given index of the level list.
	/// </summary>
	public void StartUp(bool newLevel, int index)
	{
		Logger.Log("Level Editor Start Up - New Level: " + newLevel + " Index: " + index, 1, LogTag.Default);

		// The board is shown for editing, not played: with no level at the index (a new level) the game makes a new
		// one of the largest board size
		mThisLevel = Game.Instance.ShowBoardForEditor(newLevel ? -1 : index);
		if(mThisLevel == null)
		{
			mThisLevel = Game.Instance.CurrentLevel.Data;
		}

		DialogManager.Instance.Show("LevelEditorMenu");
		DialogManager.Instance.Show("GameEditorSimple");
	}

	/// <summary>
	/// Leaves the editor state 'from' and enters the state 'to'.
	/// </summary>
	public void Transition(string from, string to)
	{
		Logger.Log("Level Editor Transition: " + from + " -> " + to, 1, LogTag.Default);

		ExitState(from);
		EnterState(to);
	}

	public int GetMoves()
	{
		return mThisLevel.GamePlay.Moves;
	}

	public int GetSeconds()
	{
		return mThisLevel.GamePlay.Seconds;
	}

	/// <summary>
	/// The score needed for the given star (1 to 3); StarGoals[0] is the zero start.
	/// </summary>
	public int GetStarGoal(int star)
	{
		if(mThisLevel.StarGoals == null || mThisLevel.StarGoals.Count <= star)
		{
			return 0;
		}
		return mThisLevel.StarGoals[star];
	}

	private void EnterState(string state)
	{
		switch(state)
		{
		case "Tiles":
			DialogManager.Instance.Show("InGameTileEditorDialog");
			break;
		case "Settings":
			DialogManager.Instance.Show("LevelSettingsDialog");
			break;
		case "Objectives":
			DialogManager.Instance.Show("LevelObjectivesDialog");
			break;
		case "Board":
			DialogManager.Instance.Show("BoardSettingsDialog");
			break;
		case "Phrase":
			Logger.Log("The level's quote is assigned with the level in the chapter editor.", 1, LogTag.Default);
			break;
		case "Play":
			TestPlay();
			break;
		case "Save":
			SaveLevel();
			break;
		}
	}

	private void ExitState(string state)
	{
		switch(state)
		{
		case "Tiles":
			StoreBoard();
			DialogManager.Instance.Remove("InGameTileEditorDialog");
			// The tile editor resumes the level as it leaves; the board shown for editing is not played
			Game.Instance.CurrentLevel.Lock();
			break;
		case "Settings":
			DialogManager.Instance.Remove("LevelSettingsDialog");
			break;
		case "Objectives":
			DialogManager.Instance.Remove("LevelObjectivesDialog");
			break;
		case "Board":
			DialogManager.Instance.Remove("BoardSettingsDialog");
			break;
		case "Play":
			// Back from the test play to the board of the edited level
			Game.Instance.ShowBoardForEditor(mThisLevel);
			break;
		}
	}

	/// <summary>
	/// Plays the edited level as the player would.
	/// </summary>
	private void TestPlay()
	{
		AddToLevelsList();
		// Clear the board shown for editing and the HUD that the tile editor left over it, so that the level starts
		// as from the map (the HUD is made for the level's mode, moves or time)
		Game.Instance.ClearLevel(true, true);
		Game.Instance.StartLevel(Game.Instance.GetLevelIndexFromUnorderedList(mThisLevel.ID));
	}

	/// <summary>
	/// Writes the levels data with the edited level in it.
	/// </summary>
	private void SaveLevel()
	{
		AddToLevelsList();
		Game.Instance.WriteLevelsData();
	}

	private void AddToLevelsList()
	{
		if(Game.Instance.GetLevelDataByID(mThisLevel.ID) == null)
		{
			Game.Instance.LevelsList.Add(mThisLevel);
		}
	}

	/// <summary>
	/// Writes the tiles on the board (as the tile editor left them) into the level's grid data.
	/// </summary>
	private void StoreBoard()
	{
		if(Game.Instance.CurrentLevel == null)
		{
			return;
		}

		Grid grid = Game.Instance.CurrentLevel.Board.Grid;
		List<GameTileData> data = new List<GameTileData>();

		for(int i = 0; i < grid.Size; i++)
		{
			BoardTile board = grid.GetBoardTileAt(i);
			GameTile tile = grid.GetGameTileAt(i);
			ObstacleTile obstacle = grid.GetObstacleTileAt(i);
			ObstacleTile deep = grid.GetDeepTileAt(i);

			BoardTileType boardType = BoardTileType.Empty;
			int obstacleSettings = 0;
			if(obstacle != null)
			{
				boardType = obstacle.Type;
				obstacleSettings = obstacle.GetSettingsInt();
			}
			else if(board != null)
			{
				boardType = board.Type;
			}

			BoardTileType deepType = BoardTileType.Normal;
			int deepSettings = 0;
			if(deep != null)
			{
				deepType = deep.Type;
				deepSettings = deep.GetSettingsInt();
			}

			GameTileType tileType = GameTileType.None;
			BoostType boost = BoostType.Normal;
			bool rand = false;
			if(tile != null)
			{
				rand = tile.Random;
				tileType = rand ? GameTileType.None : tile.Type;
				boost = tile.Boost;
			}

			bool edgeFall = i < mThisLevel.Grid.Count && mThisLevel.Grid[i].IsEdgeFall;

			data.Add(new GameTileData(boardType, tileType, deepType, boost, rand, obstacleSettings, deepSettings, edgeFall));
		}

		mThisLevel.Grid = data;
	}
}
