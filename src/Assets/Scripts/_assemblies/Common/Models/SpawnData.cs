/*
 * Serializable settings for one spawn tile type or dispenser, packed into two ints. Tile holds the
 * type, flags, weight and dispenser fields, and Drop holds the limits and intervals that
 * ControlledDropItem reads. Each property goes through BitUtil, and the constructors only set
 * properties, so the two ints are the only state.
 */
using System;

[Serializable]
	public class SpawnData
	{
		public int Tile;
		public int Drop;

		public SpawnData()
		{
			this.Tile = 0;
			this.Drop = 0;
		}

		/// <summary>
		/// Sets every drop field used by a controlled drop item; the dispenser fields stay 0.
		/// </summary>
		public SpawnData(GameTileType type, bool active, int weight, int max, int maxAtOnce, int gross, int net, int grossTiles, int netTiles, bool objectiveStop)
		{
			this.Type = type;
			this.Active = active;
			this.Weight = weight;
			this.Max = max;
			this.MaxAtOnce = maxAtOnce;
			this.GrossInterval = gross;
			this.NetInterval = net;
			this.GrossTileInterval = grossTiles;
			this.NetTileInterval = netTiles;
			this.StopWhenObjectiveIsMet = objectiveStop;
		}

		/// <summary>
		/// Copies both packed ints unchanged.
		/// </summary>
		public SpawnData(NewSpawnData data)
		{
			this.Tile = data.Tile;
			this.Drop = data.Drop;
		}

		/// <summary>
		/// Leaves Max, MaxAtOnce and the other intervals at 0; LevelData uses this for its default
		/// colors.
		/// </summary>
		public SpawnData(GameTileType type, bool active, int interval, int weight)
		{
			this.Type = type;
			this.Active = active;
			this.GrossInterval = interval;
			this.Weight = weight;
		}

		/// <summary>
		/// A dispenser keeps its interval in GrossTileInterval and its payload in MaxAtOnce.
		/// </summary>
		public SpawnData(int index, DispenseType type, int interval, int payload)
		{
			this.IsDispenser = true;
			this.DispenserIndex = index;
			this.PayloadType = type;
			this.GrossTileInterval = interval;
			this.MaxAtOnce = payload;
		}

		public GameTileType Type
		{
			get
			{
				// The Tile pairs run end to end: 0+7=7, bit 7, 8+6=14, bits 14 and 15, 16+7=23,
				// 23+8=31, then bit 31, so read as start and width they fill all 32 bits.
				return BitUtil.ReadBitsAsEnum<GameTileType>(0, 7, this.Tile);
			}
			set
			{
				BitUtil.SetBits(0, 7, (int)value, ref this.Tile);
			}
		}

		public bool Active
		{
			get
			{
				return BitUtil.ReadBitsAsBool(7, this.Tile);
			}
			set
			{
				BitUtil.SetBits(7, value, ref this.Tile);
			}
		}

		public int Weight
		{
			get
			{
				return BitUtil.ReadBitsAsInt(8, 6, this.Tile);
			}
			set
			{
				BitUtil.SetBits(8, 6, value, ref this.Tile);
			}
		}

		public bool StopWhenObjectiveIsMet
		{
			get
			{
				return BitUtil.ReadBitsAsBool(14, this.Tile);
			}
			set
			{
				BitUtil.SetBits(14, value, ref this.Tile);
			}
		}

		public bool IsDispenser
		{
			get
			{
				return BitUtil.ReadBitsAsBool(15, this.Tile);
			}
			set
			{
				BitUtil.SetBits(15, value, ref this.Tile);
			}
		}

		public int DispenserIndex
		{
			get
			{
				return BitUtil.ReadBitsAsInt(16, 7, this.Tile);
			}
			set
			{
				BitUtil.SetBits(16, 7, value, ref this.Tile);
			}
		}

		public DispenseType PayloadType
		{
			get
			{
				return BitUtil.ReadBitsAsEnum<DispenseType>(23, 8, this.Tile);
			}
			set
			{
				BitUtil.SetBits(23, 8, (int)value, ref this.Tile);
			}
		}

		public bool StartDispenserFull
		{
			get
			{
				return BitUtil.ReadBitsAsBool(31, this.Tile);
			}
			set
			{
				BitUtil.SetBits(31, value, ref this.Tile);
			}
		}

		public int Max
		{
			get
			{
				// The Drop pairs also run end to end, with 0+7, 7+5, 12+5, 17+4, 21+6 and 27+5
				// reaching 32; at those widths Max holds 0 to 127, NetInterval 0 to 15 and
				// GrossTileInterval 0 to 63.
				return BitUtil.ReadBitsAsInt(0, 7, this.Drop);
			}
			set
			{
				BitUtil.SetBits(0, 7, value, ref this.Drop);
			}
		}

		public int MaxAtOnce
		{
			get
			{
				return BitUtil.ReadBitsAsInt(7, 5, this.Drop);
			}
			set
			{
				BitUtil.SetBits(7, 5, value, ref this.Drop);
			}
		}

		public int GrossInterval
		{
			get
			{
				return BitUtil.ReadBitsAsInt(12, 5, this.Drop);
			}
			set
			{
				BitUtil.SetBits(12, 5, value, ref this.Drop);
			}
		}

		public int NetInterval
		{
			get
			{
				return BitUtil.ReadBitsAsInt(17, 4, this.Drop);
			}
			set
			{
				BitUtil.SetBits(17, 4, value, ref this.Drop);
			}
		}

		public int GrossTileInterval
		{
			get
			{
				return BitUtil.ReadBitsAsInt(21, 6, this.Drop);
			}
			set
			{
				BitUtil.SetBits(21, 6, value, ref this.Drop);
			}
		}

		public int NetTileInterval
		{
			get
			{
				return BitUtil.ReadBitsAsInt(27, 5, this.Drop);
			}
			set
			{
				BitUtil.SetBits(27, 5, value, ref this.Drop);
			}
		}
	}
