/*
 * Converts and holds one level in the packed format: grid cells and spawn tiles are rebuilt as
 * packed objects, while the remaining settings are carried over from the old LevelData. Spawners
 * stays null until ConvertSpawnerData is called.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// LEVEL PACKING DATA
/// </summary>
[Serializable]
public class NewLevelData
{
    public List<NewSpawnData> SpawnTiles;
    public NewSpawnerData Spawners;
    public List<NewGameTileData> Grid;
    public List<PowerUpType> BlockedPowers;

    public long ID;

    public int Version;
    public string Name;
    public int Height;
    public int Width;

    public ThemeType Theme;

    public List<ObjectiveData> Objectives;

    public NewGamePlayData GamePlay;

    public List<int> StarGoals;

    public LevelModeType Mode;

    public int ExcludeBoosters;

    public NewLevelData()
    {

    }

    /// <summary>
    /// Copies board into a fresh list but stores the objective and star lists as given, so later
    /// changes to the caller's lists show here. Null lists become empty and GamePlay gets a
    /// default; SpawnTiles and BlockedPowers stay null.
    /// </summary>
    public NewLevelData(long id, string name, int area, int width, int height, List<NewGameTileData> board, List<ObjectiveData> obj, List<int> stars)
    {
        ID = id;
        Name = name;
        Width = width;
        Height = height;
        Grid = new List<NewGameTileData>();
        Grid.AddRange(board);
        if(obj == null)
        {
            Objectives = new List<ObjectiveData>();
        }
        else
        {
            Objectives = obj;
        }
        if(stars == null)
        {
            StarGoals = new List<int>();
        }
        else
        {
            StarGoals = stars;
        }
        if(GamePlay == null)
        {
            GamePlay = new NewGamePlayData();
        }
    }

    public NewLevelData(LevelData data)
    {
        ID = data.ID;
        Version = data.Version;
        Name = data.Name;
        Height = data.Height;
        Width = data.Width;
        // BlockedPowers, Objectives and StarGoals share the source's list objects rather than
        // copying them.
        BlockedPowers = data.BlockedPowers;
        Theme = data.Theme;
        Objectives = data.Objectives;
        GamePlay = new NewGamePlayData(data.GamePlay);
        StarGoals = data.StarGoals;
        Mode = data.Mode;
        ExcludeBoosters = data.ExcludeBoosters;

        Grid = new List<NewGameTileData>();
        for(int i = 0; i < data.Grid.Count; i++)
        {
            Grid.Add(new NewGameTileData(data.Grid[i]));
        }

        SpawnTiles = new List<NewSpawnData>();
        for(int i = 0; i < data.SpawnTiles.Count; i++)
        {
            SpawnTiles.Add(new NewSpawnData(data.SpawnTiles[i]));
        }
    }

    /// <summary>
    /// Creates a new NewSpawnerData on each call, replacing any earlier one, and sets the active
    /// flag of each listed column.
    /// </summary>
    public void ConvertSpawnerData(List<SpawnerData> data)
    {
        Spawners = new NewSpawnerData();
        for(int i = 0; i < data.Count; i++)
        {
            Spawners.SetColumn(data[i].Column, data[i].Active);
        }
    }
}
