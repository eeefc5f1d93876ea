/*
 * Serializable description of one level: size, packed grid tiles, spawn tile settings, spawner
 * columns, objectives, star goals and gameplay settings. It is built from a NewLevelData, from
 * explicit arguments, or by deserialization followed by InitializeLists, which fills any null
 * collection with a default. The spawner helpers forward to NewSpawnerData, and the dispenser
 * helpers scan SpawnTiles.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class LevelData
	{
		public long ID;
		public int Version;
		public string Name;
		public int Height;
		public int Width;
		public List<SpawnData> SpawnTiles;
		public NewSpawnerData Spawners;
		public List<GameTileData> Grid;
		public List<PowerUpType> BlockedPowers;
		public ThemeType Theme;
		public List<ObjectiveData> Objectives;
		public GamePlayData GamePlay;
		public List<int> StarGoals;
		public LevelModeType Mode;
		public int ExcludeBoosters;

		public LevelData()
		{
		}

		/// <summary>
		/// BlockedPowers, Objectives, StarGoals and the Spawners object are assigned by reference
		/// and so shared with data, while Grid, SpawnTiles and GamePlay are rebuilt as new objects.
		/// </summary>
		public LevelData(NewLevelData data)
		{
			this.ID = data.ID;
			this.Version = data.Version;
			this.Name = data.Name;
			this.Height = data.Height;
			this.Width = data.Width;
			this.BlockedPowers = data.BlockedPowers;
			this.Theme = data.Theme;
			this.Objectives = data.Objectives;
			this.GamePlay = new GamePlayData(data.GamePlay);
			this.StarGoals = data.StarGoals;
			this.Mode = data.Mode;
			this.ExcludeBoosters = data.ExcludeBoosters;
			this.Grid = new List<GameTileData>();
			this.Spawners = data.Spawners;
			for (int i = 0; i < data.Grid.Count; i++)
			{
				this.Grid.Add(new GameTileData(data.Grid[i]));
			}
			this.SpawnTiles = new List<SpawnData>();
			for (int j = 0; j < data.SpawnTiles.Count; j++)
			{
				this.SpawnTiles.Add(new SpawnData(data.SpawnTiles[j]));
			}
		}

		public LevelData(long id, string name, int area, int width, int height, List<GameTileData> board, List<ObjectiveData> obj, List<int> stars)
		{
			this.ID = id;
			this.Name = name;
			this.Width = width;
			this.Height = height;
			this.Grid = new List<GameTileData>();
			// Grid is a new list but holds the same GameTileData objects as board.
			this.Grid.AddRange(board);
			if (obj == null)
			{
				this.Objectives = new List<ObjectiveData>();
			}
			else
			{
				this.Objectives = obj;
			}
			if (stars == null)
			{
				this.StarGoals = new List<int>();
			}
			else
			{
				this.StarGoals = stars;
			}
			if (this.GamePlay == null)
			{
				this.GamePlay = new GamePlayData();
			}
		}

		/// <summary>
		/// Call after deserialization and before use: each list or object that came back null gets
		/// an empty or default value, and existing values stay as they are.
		/// </summary>
		public void InitializeLists()
		{
			if (this.Objectives == null)
			{
				this.Objectives = new List<ObjectiveData>();
			}
			if (this.StarGoals == null)
			{
				this.StarGoals = new List<int>();
			}
			if (this.Grid == null)
			{
				this.Grid = new List<GameTileData>();
			}
			if (this.BlockedPowers == null)
			{
				this.BlockedPowers = new List<PowerUpType>();
			}
			// Without spawn settings the level falls back to seven colors, each active with
			// GrossInterval 0 and Weight 10 through the four-argument SpawnData constructor.
			if (this.SpawnTiles == null)
			{
				this.SpawnTiles = new List<SpawnData>();
				this.SpawnTiles.Add(new SpawnData(GameTileType.Blue, true, 0, 10));
				this.SpawnTiles.Add(new SpawnData(GameTileType.Yellow, true, 0, 10));
				this.SpawnTiles.Add(new SpawnData(GameTileType.Green, true, 0, 10));
				this.SpawnTiles.Add(new SpawnData(GameTileType.Orange, true, 0, 10));
				this.SpawnTiles.Add(new SpawnData(GameTileType.Pink, true, 0, 10));
				this.SpawnTiles.Add(new SpawnData(GameTileType.Purple, true, 0, 10));
				this.SpawnTiles.Add(new SpawnData(GameTileType.Red, true, 0, 10));
			}
			if (this.GamePlay == null)
			{
				this.GamePlay = new GamePlayData();
			}
			if (this.Spawners == null)
			{
				this.Spawners = new NewSpawnerData();
			}
		}

		public void SetDefaultSpawners()
		{
			// Requires a non-null Spawners, as after InitializeLists; writes the same value that
			// the NewSpawnerData constructor sets.
			this.Spawners.Spawners = 511;
		}

		public NewSpawnerData GetSpawnData()
		{
			return this.Spawners;
		}

		public void SetSpawnerData(int col, bool val)
		{
			this.Spawners.SetColumn(col, val);
		}

		public bool IsSpawnerAt(int col)
		{
			return this.Spawners.IsSpawnerAt(col);
		}

		public void ClearDispensers()
		{
			// Walks backwards so that RemoveAt cannot shift an unvisited entry past the loop and
			// skip a dispenser.
			for (int i = this.SpawnTiles.Count - 1; i >= 0; i--)
			{
				if (this.SpawnTiles[i].IsDispenser)
				{
					this.SpawnTiles.RemoveAt(i);
				}
			}
		}

		public void AddDispenser(SpawnData dispenser)
		{
			this.SpawnTiles.Add(dispenser);
		}

		public SpawnData GetDispenserAt(int index)
		{
			// Scanning from the end returns the most recently added dispenser with this index, or
			// null if there is none.
			for (int i = this.SpawnTiles.Count - 1; i >= 0; i--)
			{
				if (this.SpawnTiles[i].IsDispenser && this.SpawnTiles[i].DispenserIndex == index)
				{
					return this.SpawnTiles[i];
				}
			}
			return null;
		}
	}
