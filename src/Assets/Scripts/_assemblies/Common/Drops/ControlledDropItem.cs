/*
 * Decides, for one spawn tile type, whether a newly falling tile becomes that item. HandleMove,
 * DropNewItem and TallyOtherItemDrops raise the move and tile counters. AddItem clears the tile
 * counters and the net move counter when an item drops. EvaluateItemDrop and EvaluateItemDrops
 * check Active, Max and MaxAtOnce first, then ask DropNewItem, which for color letters defers to
 * the level's LetterManager. When the gross move interval runs out, DropNewItem sets the shared
 * DropItemManager.MercyTile, and a later EvaluateItemDrop for that type then drops without further
 * checks.
 */
using System.Collections.Generic;

public class ControlledDropItem
	{
		public SpawnData Data;
		public int GrossMovesCount;
		public int NetMovesCount;
		public int GrossTilesCount;
		public int NetTilesCount;
		/// <summary>
		/// Items of this type counted as on the board, raised by CountExisting and AddItem and
		/// lowered by ItemRemoved; TotalCount counts drops since Clear and is compared with
		/// Data.Max.
		/// </summary>
		public int Count;
		public int TotalCount;
		public bool Active;

		public ControlledDropItem(SpawnData data)
		{
			this.Data = data;
			this.GrossMovesCount = 0;
			this.NetMovesCount = 0;
			this.GrossMovesCount = 0;
			this.NetMovesCount = 0;
			this.Count = 0;
			this.TotalCount = 0;
			this.Active = true;
		}

		/// <summary>
		/// Adds matching grid tiles to Count instead of replacing it, so calling it twice without
		/// Clear counts tiles twice; for ColorLetter, any valid color tile with a letter counts.
		/// </summary>
		public void CountExisting()
		{
			for (int i = 0; i < Globals.Grid.Size; i++)
			{
				if (this.Data.Type == GameTileType.ColorLetter)
				{
					if (Globals.Grid.IsValid(i) && Globals.Grid.GetGameTileAt(i).IsColorTile && Globals.Grid.GetGameTileAt(i).Letter != LetterType.None)
					{
						this.Count++;
					}
				}
				else if (Globals.Grid.IsValid(i) && Globals.Grid.GetGameTileAt(i).Type == this.Data.Type)
				{
					this.Count++;
				}
			}
		}

		public void Clear()
		{
			this.GrossMovesCount = 0;
			this.NetMovesCount = 0;
			this.GrossTilesCount = 0;
			this.NetTilesCount = 0;
			this.Count = 0;
			this.TotalCount = 0;
		}

		public void ItemRemoved(int count)
		{
			// Clamps at zero: with Count 1, ItemRemoved(3) leaves 0.
			this.Count -= count;
			if (this.Count < 0)
			{
				this.Count = 0;
			}
		}

		public void HandleMove()
		{
			// Net moves only build up while there is room for another item; with MaxAtOnce 2 and
			// Count 2, only GrossMovesCount rises.
			if (this.Count < this.Data.MaxAtOnce)
			{
				this.NetMovesCount++;
			}
			this.GrossMovesCount++;
		}

		public void ResetTileCounts()
		{
			this.GrossTilesCount = 0;
			this.NetTilesCount = 0;
			this.NetMovesCount = 0;
		}

		public void AddItem()
		{
			this.Count++;
			this.TotalCount++;
			// Intervals count from the latest drop, so the tile counters and NetMovesCount restart
			// here; callers reset GrossMovesCount themselves.
			this.ResetTileCounts();
		}

		public void ObjectiveMet()
		{
			if (this.Data.StopWhenObjectiveIsMet)
			{
				this.Active = false;
			}
		}

		public bool EvaluateItemDrop()
		{
			if (!this.Active)
			{
				return false;
			}
			// A pending mercy drop skips the Max, MaxAtOnce and interval checks, and the first
			// item of that type to be evaluated uses it up.
			if (Game.Instance.CurrentLevel.DropItemManager.MercyTile == this.Data.Type)
			{
				Game.Instance.CurrentLevel.DropItemManager.MercyTile = GameTileType.None;
				this.AddItem();
				return true;
			}
			if (this.TotalCount >= this.Data.Max)
			{
				return false;
			}
			if (this.Count >= this.Data.MaxAtOnce)
			{
				this.GrossTilesCount++;
				return false;
			}
			if (this.DropNewItem())
			{
				this.AddItem();
				this.GrossMovesCount = 0;
				return true;
			}
			return false;
		}

		public void EvaluateItemDrops(int newDropCount, List<GameTileType> dropItems)
		{
			if (!this.Active)
			{
				return;
			}
			if (this.TotalCount >= this.Data.Max)
			{
				return;
			}
			if (this.Count >= this.Data.MaxAtOnce)
			{
				this.GrossTilesCount += newDropCount;
				return;
			}
			// Max and MaxAtOnce are checked once, above; inside the loop only DropNewItem's own
			// MaxAtOnce check stops further drops, and any success clears the mercy tile whatever
			// its type.
			bool flag = false;
			for (int i = 0; i < newDropCount; i++)
			{
				if (this.DropNewItem())
				{
					if (Game.Instance.CurrentLevel.DropItemManager.MercyTile != GameTileType.None)
					{
						Game.Instance.CurrentLevel.DropItemManager.MercyTile = GameTileType.None;
					}
					flag = true;
					dropItems.Add(this.Data.Type);
					this.AddItem();
				}
			}
			if (flag)
			{
				this.GrossMovesCount = 0;
			}
		}

		public bool DropNewItem()
		{
			// Every call counts as one gross tile, even one that returns false.
			this.GrossTilesCount++;
			if (this.Count >= this.Data.MaxAtOnce)
			{
				return false;
			}
			if (this.Data.GrossInterval == 0)
			{
				if (!this.ConfirmDropWithLetterManager())
				{
					return false;
				}
				return true;
			}
			else if (this.Data.GrossInterval == 1 && this.GrossMovesCount >= 1)
			{
				if (!this.ConfirmDropWithLetterManager())
				{
					return false;
				}
				this.GrossMovesCount = 0;
				return true;
			}
			else
			{
				// Once GrossMovesCount reaches GrossInterval, nothing drops now: the counter
				// restarts and this type is queued as the mercy tile for EvaluateItemDrop.
				if (this.GrossMovesCount >= this.Data.GrossInterval)
				{
					this.GrossMovesCount = 0;
					Game.Instance.CurrentLevel.DropItemManager.MercyTile = this.Data.Type;
					return false;
				}
				this.NetTilesCount++;
				// All three thresholds must be met; with GrossTileInterval 10, NetTileInterval 3
				// and NetInterval 2, counts of 10, 3 and 2 pass, while 10, 2 and 2 fail.
				if (this.GrossTilesCount < this.Data.GrossTileInterval || this.NetTilesCount < this.Data.NetTileInterval || this.NetMovesCount < this.Data.NetInterval)
				{
					return false;
				}
				if (!this.ConfirmDropWithLetterManager())
				{
					return false;
				}
				return true;
			}
		}

		private bool ConfirmDropWithLetterManager()
		{
			if (this.Data.Type == GameTileType.ColorLetter)
			{
				if (Game.Instance.CurrentLevel.DropItemManager.HintPhaseActive)
				{
					return Game.Instance.CurrentLevel.LetterManager.CheckDropHint();
				}
				return Game.Instance.CurrentLevel.LetterManager.CheckDropColorLetter();
			}
			else
			{
				if (this.Data.Type == GameTileType.Snowball)
				{
					return true;
				}
				return true;
			}
		}

		/// <summary>
		/// Follows the branches of DropNewItem without dropping: GrossTilesCount grows by qty, but
		/// NetTilesCount grows by one only on the interval path, so qty 4 adds 4 and 1.
		/// </summary>
		public void TallyOtherItemDrops(int qty)
		{
			this.GrossTilesCount += qty;
			if (this.Count >= this.Data.MaxAtOnce)
			{
				return;
			}
			if (this.Data.GrossInterval == 0)
			{
				return;
			}
			if (this.Data.GrossInterval == 1 && this.GrossMovesCount >= 1)
			{
				return;
			}
			if (this.GrossMovesCount >= this.Data.GrossInterval)
			{
				return;
			}
			this.NetTilesCount++;
		}
	}
