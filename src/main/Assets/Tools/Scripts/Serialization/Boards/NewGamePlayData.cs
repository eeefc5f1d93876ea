/*
 * Holds a level's gameplay settings as plain fields: letter-spawn limits, chances, lifespan and
 * tile and move intervals, the matching set for colored letters, plus moves, seconds, play mode
 * and fill limit. Unlike the spawn and tile models, nothing here is bit-packed.
 */
using System;

/// <summary>
/// A level data model that contains all values related the gameplay portion of
/// a level.
/// </summary>
[Serializable]
public class NewGamePlayData
{
    public bool LetterSpawnActive;
    public int LetterSpawnMaxTotal;
    public int LetterSpawnMaxAtOnce;
    public int LetterSpawnUseableChance;
    public int LetterSpawnWildChance;
    public int LetterSpawnLifeSpan;

    public int LetterSpawnNetTileInterval;
    public int LetterSpawnGrossTileInterval;
    public int LetterSpawnNetMovesInterval;
    public int LetterSpawnGrossMovesInterval;

    public int ColorLetterMaxAtOnce;
    public bool ColorLetterDrop;
    public int ColorLetterNetTileInterval;
    public int ColorLetterGrossTileInterval;
    public int ColorLetterNetMovesInterval;
    public int ColorLetterGrossMovesInterval;
    public int ColorLetterUseableChance;
    public int ColorLetterLifeSpan;

    public int Moves;
    public int Seconds;
    public GamePlayMode Mode;
    public int FillLimit;

    /// <summary>
    /// Empty constructor for serializers; every field keeps its default value (false or 0).
    /// </summary>
    public NewGamePlayData()
    {
    }

    /// <summary>
    /// Copies each field from the old GamePlayData one to one, with no capping or conversion, so
    /// both models hold the same values. All fields are value types, so later changes to the source
    /// do not reach this copy.
    /// </summary>
    public NewGamePlayData(GamePlayData data)
    {
        LetterSpawnActive = data.LetterSpawnActive;
        LetterSpawnMaxTotal = data.LetterSpawnMaxTotal;
        LetterSpawnMaxAtOnce = data.LetterSpawnMaxAtOnce;
        LetterSpawnUseableChance = data.LetterSpawnUseableChance;
        LetterSpawnWildChance = data.LetterSpawnWildChance;
        LetterSpawnLifeSpan = data.LetterSpawnLifeSpan;
        LetterSpawnNetTileInterval = data.LetterSpawnNetTileInterval;
        LetterSpawnGrossTileInterval = data.LetterSpawnGrossTileInterval;
        LetterSpawnNetMovesInterval = data.LetterSpawnNetMovesInterval;
        LetterSpawnGrossMovesInterval = data.LetterSpawnGrossMovesInterval;

        ColorLetterMaxAtOnce = data.ColorLetterMaxAtOnce;
        ColorLetterDrop = data.ColorLetterDrop;
        ColorLetterNetTileInterval = data.ColorLetterNetTileInterval;
        ColorLetterGrossTileInterval = data.ColorLetterGrossTileInterval;
        ColorLetterNetMovesInterval = data.ColorLetterNetMovesInterval;
        ColorLetterGrossMovesInterval = data.ColorLetterGrossMovesInterval;
        ColorLetterUseableChance = data.ColorLetterUseableChance;
        ColorLetterLifeSpan = data.ColorLetterLifeSpan;

        Moves = data.Moves;
        Seconds = data.Seconds;
        Mode = data.Mode;
        FillLimit = data.FillLimit;
    }
}
