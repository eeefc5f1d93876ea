/// <summary>
/// A dispenser on the board: the tiles of its column come out of it (DropData, PropogateData). It counts the tiles it
/// lets out; once it has let out its interval of tiles it is full, and the next tile it lets out is its payload.
/// </summary>
public class Dispenser
{
	private DispenserObstacle mObstacle;
	private SpawnData mSettings;
	private int mTileCount;

	public Dispenser(DispenserObstacle obstacle, SpawnData settings)
	{
		mObstacle = obstacle;
		mSettings = settings;
		// Starting full makes the very first tile let out the payload.
		mTileCount = settings.StartDispenserFull ? settings.GrossTileInterval : 0;
	}

	/// <summary>
	/// The board index of the dispenser.
	/// </summary>
	public int Index
	{
		get { return mObstacle.Index; }
	}

	/// <summary>
	/// The grid position the dispensed tiles start from: the dispenser's own; they land below it.
	/// </summary>
	public Direction CreationPos
	{
		get { return Globals.Grid.GetDirectionAt(mObstacle.Index); }
	}

	/// <summary>
	/// True when no board cell lies above the dispenser, so that the tiles it lets out in one cascade queue up above it
	/// like the tiles of a spawner, rather than coming out of it one after another.
	/// </summary>
	public bool Top
	{
		get
		{
			Direction pos = CreationPos;
			// Scans every row above the dispenser up to row 0 in the same column.
			for (int y = pos.y - 1; y >= 0; y--)
			{
				if (Globals.Grid.IsOnBoard(Globals.Grid.GetIndexAt(new Direction(pos.x, y), false)))
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// The tile type of the payload.
	/// </summary>
	public GameTileType TileType
	{
		get { return GameUtils.GetGameTileTypeFromDispenseType(mSettings.PayloadType); }
	}

	/// <summary>
	/// Counts one tile let out. Returns true when it is the payload: the dispenser was full (then it starts counting
	/// again), and it has a payload to give.
	/// </summary>
	public bool Tally()
	{
		// With no payload, or MaxAtOnce 0, the count never advances.
		if (mSettings.MaxAtOnce == 0 || mSettings.PayloadType == DispenseType.None)
		{
			return false;
		}
		// The payload is every (interval + 1)th tile. For example, interval 3 from empty returns
		// false three times and then true. Interval 0 makes every tile a payload.
		if (mTileCount >= mSettings.GrossTileInterval)
		{
			mTileCount = 0;
			return true;
		}
		mTileCount++;
		return false;
	}
}
