/*
 * Level-editor dialog for how colour tiles, special tiles and letters spawn on the level being
 * edited. Initialize copies the grid size and parks the panel 1100 units down. It then adds one
 * settings module per colour tile and per special droppable tile, each filled from the level's
 * spawn data, and copies the letter-spawn values into this dialog's properties. Enter slides the
 * panel up. Exit saves everything back into the level before sliding it down. Saving replaces
 * every non-dispenser spawn entry with entries built from the modules, and writes the letter
 * values back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoardSettingsController : DialogController
{
	public int LetterSpawnMaxTotal { get; set; }
	public int LetterSpawnMaxAtOnce { get; set; }
	public int LetterSpawnUseableChance { get; set; }
	public int LetterSpawnWildChance { get; set; }
	public int LetterSpawnLifeSpan { get; set; }
	public int LetterSpawnNetTileInterval { get; set; }
	public int LetterSpawnGrossTileInterval { get; set; }
	public int LetterSpawnNetMovesInterval { get; set; }
	public int LetterSpawnGrossMovesInterval { get; set; }

	public string LevelName { get; set; }
	public string LevelArea { get; set; }

	public int GridWidth { get; set; }
	public int GridHeight { get; set; }

	/// <summary>
	/// Empty while no level is loaded, otherwise "ID: " followed by the level's ID.
	/// </summary>
	public string ID { get { return LevelEditor.Instance.mThisLevel == null ? string.Empty : "ID: " + LevelEditor.Instance.mThisLevel.ID; } }

	/// <summary>
	/// Filled in Initialize and read back by SaveAll, so the values the modules hold are the ones
	/// that get saved.
	/// </summary>
	private List<GameTileSettingsController> GameTiles = new List<GameTileSettingsController>();
	private List<SpecialTileSettingsController> SpecialTiles = new List<SpecialTileSettingsController>();

	public GameObject TilesPanel;
	public GameObject SpecialPanel;

	public override bool Initialize(string name)
    {
        base.Initialize(name);

		GridWidth = LevelEditor.Instance.mThisLevel.Width;
		GridHeight = LevelEditor.Instance.mThisLevel.Height;

		// It starts 1100 units below its rest position, so the 1100-unit SlideUp in Enter brings
		// it back into place.
		MoveBy(gameObject, new Vector3(0, -1100, 0));

		FillGameTiles();
		FillSpecialTiles();

		FillColorLetters();

		PopulateNumberSliders();

        return true;
    }

	public override void Terminate()
    {
        base.Terminate();
    }

	public override void Enter ()
	{
		base.Enter ();

		InputManager.Instance.InputSelect();
		
		SlideUp(gameObject, 1100, 0.25f, Entered, 0, EaseType.EaseOutQuart);
	}
	
	public override void Entered ()
	{
		base.Entered ();
	}
	
	public override void Exit(bool terminate)
	{	
		InputManager.Instance.InputDeselect();

		// Saving runs before the slide starts, so the level data is updated as soon as Exit is
		// called, not when the animation ends.
		SaveAll();
		SlideDown(gameObject, 1100, 0.25f, Exited, 0, EaseType.EaseOutQuad);
		base.Exit(terminate);
	}

	void PopulateNumberSliders()
	{
		// Copies the level's letter-spawn settings into this dialog's properties; SaveAll writes
		// them back in the same order.
		LetterSpawnMaxTotal = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnMaxTotal;
		LetterSpawnMaxAtOnce = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnMaxAtOnce;
		LetterSpawnUseableChance = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnUseableChance;
		LetterSpawnWildChance = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnWildChance;
		LetterSpawnLifeSpan = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnLifeSpan;
		LetterSpawnNetTileInterval = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnNetTileInterval;
		LetterSpawnGrossTileInterval = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnGrossTileInterval;
		LetterSpawnNetMovesInterval = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnNetMovesInterval;
		LetterSpawnGrossMovesInterval = LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnGrossMovesInterval;
	}

	void FillGameTiles()
	{
		List<TileData> tiles = Game.Instance.Tiles.GetColors;

		for (int i = 0; i < tiles.Count; ++i)
		{
			var module = (GameTileSettingsController)DialogManager.Instance.AddModule("GameTileSettings", this, TilesPanel);
			var gameobject = module.gameObject;

			// Two modules per band: col picks the vertical third and row the left or right half.
			// For i = 3, col = 1 and row = 1, giving anchors x 0.5 to 1.0 and y 0.33 to 0.67.
			int col = i / 2;
			int row = i % 2;
			RectTransform rectTransform = gameobject.GetComponent<RectTransform>();
			rectTransform.anchorMin = new Vector2(row * 0.5f, 0.66f - col * 0.33f);
			rectTransform.anchorMax = new Vector2(row * 0.5f + 0.5f, 1f - col * 0.33f);

			// The sprite name is the tile type followed by the normal-tile suffix.
			module.TileSprite = ResourceManager.GetSprite(tiles[i].Type + Globals.NormalTileSuffix);
			module.TileType = tiles[i].Type;

			var data = GameUtils.GetLevelEditorSpawnData(tiles[i].Type);
			// A tile with no saved spawn data starts inactive, with zero weight and interval.
			if (data == null)
			{
				module.Weight = 0;
				module.Interval = 0;
				module.Active = false;
			}
			else
			{
				module.Weight = data.Weight;
				module.Interval = data.GrossInterval;
				module.Active = data.Active;
			}

			GameTiles.Add(module);
		}
	}

	void FillSpecialTiles()
	{
		List<TileData> tiles = Game.Instance.Tiles.GetSpecialDropables;

		for (int i = 0; i < tiles.Count; ++i)
		{
			var module = (SpecialTileSettingsController)DialogManager.Instance.AddModule("SpecialTileSettings", this, SpecialPanel);
			var gameobject = module.gameObject;

			RectTransform rectTransform = gameobject.GetComponent<RectTransform>();
			// Modules stack 65 units apart, each 65 units high: i = 2 sits at y = -130.
			rectTransform.anchoredPosition = new Vector2(0, -65 * i);
			rectTransform.sizeDelta = new Vector2(0, 65);

			module.TileSprite = ResourceManager.GetSprite(GameUtils.GetSpriteNameForTileType(tiles[i].Type));
			module.TileType = tiles[i].Type;

			var data = GameUtils.GetLevelEditorSpawnData(tiles[i].Type);
			// As with colour tiles, a missing spawn entry gives an inactive module with zero
			// limits.
			if (data == null)
			{
				module.Max = 0;
				module.MaxAtOnce = 0;
				module.GrossMovesInterval = 0;
				module.GrossTilesInterval = 0;
				module.NetTilesInterval = 0;
				module.Weight = 0;
				module.Active = false;
				module.ObjectiveStopDrop = false;
			}
			else
			{
				module.Max = data.Max;
				module.MaxAtOnce = data.MaxAtOnce;
				module.GrossMovesInterval = data.GrossInterval;
				module.GrossTilesInterval = data.GrossTileInterval;
				module.NetMovesInterval = data.NetInterval;
				module.NetTilesInterval = data.NetTileInterval;
				module.Weight = data.Weight;
				module.Active = data.Active;
				module.ObjectiveStopDrop = data.StopWhenObjectiveIsMet;
			}

			SpecialTiles.Add(module);
		}
	}

	void FillColorLetters()
	{

	}

	void SaveAll()
	{
		// Colour tiles use the short SpawnData constructor (type, active, interval, weight);
		// special tiles pass their full set of limits and intervals.
		List<SpawnData> spawns = new List<SpawnData>();
		for (int i = 0; i < GameTiles.Count; ++i )
		{
			var spawn = new SpawnData(GameTiles[i].TileType, GameTiles[i].Active, GameTiles[i].Interval, GameTiles[i].Weight);
			spawns.Add(spawn);
		}

		for (int i = 0; i < SpecialTiles.Count; ++i )
		{
			var spawn = new SpawnData(
				SpecialTiles[i].TileType,
				SpecialTiles[i].Active,
				SpecialTiles[i].Weight,
				SpecialTiles[i].Max,
				SpecialTiles[i].MaxAtOnce,
				SpecialTiles[i].GrossMovesInterval,
				SpecialTiles[i].NetMovesInterval,
				SpecialTiles[i].GrossTilesInterval,
				SpecialTiles[i].NetTilesInterval,
                SpecialTiles[i].ObjectiveStopDrop
				);
			spawns.Add(spawn);
		}

		// The loop walks backwards so RemoveAt doesn't shift entries not yet visited. Dispenser
		// entries are kept and all others are replaced, so saving twice does not duplicate spawn
		// entries.
		for (int i = LevelEditor.Instance.mThisLevel.SpawnTiles.Count - 1; i >= 0; --i)
		{
			if(!LevelEditor.Instance.mThisLevel.SpawnTiles[i].IsDispenser)
			{
				LevelEditor.Instance.mThisLevel.SpawnTiles.RemoveAt(i);
			}
		}

		LevelEditor.Instance.mThisLevel.SpawnTiles.AddRange(spawns);

		LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnMaxTotal = LetterSpawnMaxTotal;
		LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnMaxAtOnce = LetterSpawnMaxAtOnce;
		LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnUseableChance = LetterSpawnUseableChance;
		LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnWildChance = LetterSpawnWildChance;
		LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnLifeSpan = LetterSpawnLifeSpan;
		LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnNetTileInterval = LetterSpawnNetTileInterval;
		LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnGrossTileInterval = LetterSpawnGrossTileInterval;
		LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnNetMovesInterval = LetterSpawnNetMovesInterval;
		LevelEditor.Instance.mThisLevel.GamePlay.LetterSpawnGrossMovesInterval = LetterSpawnGrossMovesInterval;
	}
}
