/*
 * Packs one grid cell into the single serialized int Data: random and edge-fall flags, board, deep
 * board, tile, boost and two settings values. Each property reads or writes its bits through
 * BitUtil, and the constructors only set properties, so Data is the only state.
 */
using System;

[Serializable]
	public class GameTileData
	{
		public int Data;

		public GameTileData()
		{
		}

		/// <summary>
		/// Copies the packed int unchanged, so every property reads the same bits the source held.
		/// </summary>
		public GameTileData(NewGameTileData data)
		{
			this.Data = data.Data;
		}

		public GameTileData(BoardTileType bt, GameTileType gt, BoardTileType deep, BoostType tb, bool rand, int obsSettings = 0, int deepSettings = 0, bool edgeFall = false)
		{
			this.Rand = rand;
			this.Board = bt;
			this.Deep = deep;
			this.Tile = gt;
			this.Boost = tb;
			this.ObstacleSettings = obsSettings;
			this.DeepSettings = deepSettings;
			this.IsEdgeFall = edgeFall;
		}

		public GameTileData(BoardTileType bt, GameTileType gt, BoardTileType deep, BoostType tb, bool rand, string settings, bool edgeFall = false)
		{
			this.Rand = rand;
			this.Board = bt;
			this.Deep = deep;
			this.Tile = gt;
			this.Boost = tb;
			// Settings arrive as text and are parsed with Utils.StringToInt; on this path
			// DeepSettings is always 0.
			this.ObstacleSettings = Utils.StringToInt(settings, 0);
			this.DeepSettings = 0;
			this.IsEdgeFall = edgeFall;
		}

		public bool Rand
		{
			get
			{
				return BitUtil.ReadBitsAsBool(0, this.Data);
			}
			set
			{
				BitUtil.SetBits(0, value, ref this.Data);
			}
		}

		public bool IsEdgeFall
		{
			get
			{
				return BitUtil.ReadBitsAsBool(1, this.Data);
			}
			set
			{
				BitUtil.SetBits(1, value, ref this.Data);
			}
		}

		public BoardTileType Board
		{
			get
			{
				// The argument pairs run end to end: 2+6=8, 8+6=14, 14+7=21, 21+5=26, 26+4=30 and
				// 30+2=32, so read as start and width they cover bits 0 to 31 of Data without
				// overlap.
				return BitUtil.ReadBitsAsEnum<BoardTileType>(2, 6, this.Data);
			}
			set
			{
				BitUtil.SetBits(2, 6, (int)value, ref this.Data);
			}
		}

		public BoardTileType Deep
		{
			get
			{
				return BitUtil.ReadBitsAsEnum<BoardTileType>(8, 6, this.Data);
			}
			set
			{
				BitUtil.SetBits(8, 6, (int)value, ref this.Data);
			}
		}

		public GameTileType Tile
		{
			get
			{
				return BitUtil.ReadBitsAsEnum<GameTileType>(14, 7, this.Data);
			}
			set
			{
				BitUtil.SetBits(14, 7, (int)value, ref this.Data);
			}
		}

		public BoostType Boost
		{
			get
			{
				return BitUtil.ReadBitsAsEnum<BoostType>(21, 5, this.Data);
			}
			set
			{
				BitUtil.SetBits(21, 5, (int)value, ref this.Data);
			}
		}

		public int ObstacleSettings
		{
			get
			{
				return BitUtil.ReadBitsAsInt(26, 4, this.Data);
			}
			set
			{
				BitUtil.SetBits(26, 4, value, ref this.Data);
			}
		}

		public int DeepSettings
		{
			get
			{
				return BitUtil.ReadBitsAsInt(30, 2, this.Data);
			}
			set
			{
				BitUtil.SetBits(30, 2, value, ref this.Data);
			}
		}

		/// <summary>
		/// Returns only ObstacleSettings; DeepSettings is not included.
		/// </summary>
		public int SettingsAsInt
		{
			get
			{
				return this.ObstacleSettings;
			}
		}
	}
