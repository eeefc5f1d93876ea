using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Joins each dispenser obstacle on the board to its settings in the level (the SpawnData marked IsDispenser, by board
/// index), and keeps the level's dispensers.
/// </summary>
public class DispenserManager
{
	private List<Dispenser> mDispensers = new List<Dispenser>();

	public List<Dispenser> Dispensers
	{
		get { return mDispensers; }
	}

	/// <summary>
	/// Builds the dispensers of the level; the board must be built.
	/// </summary>
	public void Initialize(LevelData level)
	{
		mDispensers.Clear();
		for (int i = 0; i < level.SpawnTiles.Count; i++)
		{
			SpawnData data = level.SpawnTiles[i];
			if (!data.IsDispenser)
			{
				continue;
			}
			DispenserObstacle obstacle = Globals.Grid.GetObstacleTileAt(data.DispenserIndex) as DispenserObstacle;
			if (obstacle == null)
			{
				Logger.Log("No dispenser on the board at " + data.DispenserIndex + " for its settings", Logger.Level.Warning, LogTag.Default);
				continue;
			}
			Dispenser dispenser = new Dispenser(obstacle, data);
			obstacle.SetEditorSpawnSettings(data);
			obstacle.AttachDispenser(dispenser);
			mDispensers.Add(dispenser);
		}
	}
}
