/*
 * Static builders that turn swaps, boost activations, boost combos, matches, shuffles, power-ups
 * and obstacle rewards into queued actions on ActionSet and ActionGroup objects, locking tiles,
 * consuming boosts and applying damage as they go. Most boost getters gather grid indices, record
 * the hitting direction with SetBoostHit, and take a count before NullOrLockedFilter. They then
 * consume the source with UseBoost and pass the list to a private Remove helper that queues
 * removals and a Boost special action. Returned index lists can feed GetChainReactionActions,
 * which fires still-unused boosts among them with growing delays. Two static fields carry state
 * across calls: the remaining double-purge colors and the number of running burst-all groups.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionGetters 
{
	#region Boost Combos

	/// <summary>
	/// Colors still to be purged by the double purge in progress. StartDoublePurgeActions refills
	/// it from the level's tile colors and ContinueDoublePurge removes one color per step. Both
	/// purge continuations empty it when the level state reads Stopped, so the next run starts from
	/// a fresh list.
	/// </summary>
	static List<GameTileType> mDoublePurgeColors = new List<GameTileType>();

	/// <summary>
	/// Builds the swap actions for a color purge combo: t1 jumps over to t2's spot
	/// while t2 slides under to t1's spot.
	/// </summary>
	/// <param name="t1">T1.</param>
	/// <param name="t2">T2.</param>
	/// <param name="actionSet">Action set.</param>
	public static void GetColorPurgeSwapActions(GameTile t1, GameTile t2, ActionSet actionSet)
	{
		t1.Lock ();
		t2.Lock ();

		// Indices are captured up front and each action gets both the start and the target index,
		// so t1 travels t1i to t2i while t2 travels t2i to t1i.
		int t1i = t1.Index;
		int t2i = t2.Index;

		// order important for swapping
		actionSet.AddAction (new TileJumpOverAction (t1, t1i, t2i, false));
		actionSet.AddAction (new TileSlideUnderAction (t2, t2i, t1i, false));
	}

	/// <summary>
	/// Builds the swap actions for a bomb combo. When both tiles are bombs a
	/// double bomb effect is spawned at t2.
	/// </summary>
	/// <param name="t1">T1.</param>
	/// <param name="t2">T2.</param>
	/// <param name="actionSet">Action set.</param>
	public static void GetBombSwapActions(GameTile t1, GameTile t2, ActionSet actionSet)
	{
		t1.Lock ();
		t2.Lock ();

		int t1i = t1.Index;
		int t2i = t2.Index;

		// order important for swapping
		actionSet.AddAction (new TileJumpOverAction (t1, t1i, t2i, false));
		actionSet.AddAction (new TileSlideUnderAction (t2, t2i, t1i, false));

		// Tested on the tiles' Boost values at build time, while the swap is only queued. When
		// both are bombs the DoubleBombEffect is created immediately and initialized with t2's
		// index, the spot t1 is jumping to.
		if(t1.Boost == BoostType.Bomb && t2.Boost == BoostType.Bomb)
		{
			GameObject go = ResourceManager.Create ("DoubleBombEffect");
			DoubleBombEffect dbEffect = go.GetComponent<DoubleBombEffect>();
			dbEffect.Initialize (t2.Index);
		}
	}

	/// <summary>
	/// Builds the swap actions for a line clear combo.
	/// If t2 is a line clear and this is a combo, only t1 moves.
	/// </summary>
	/// <param name="t1">T1.</param>
	/// <param name="t2">T2.</param>
	/// <param name="actionSet">Action set.</param>
	public static void GetLineClearSwapActions(GameTile t1, GameTile t2, ActionSet actionSet, bool combo)
	{
		t1.Lock ();
		t2.Lock ();

		int t1i = t1.Index;
		int t2i = t2.Index;

		// order important for swapping
		if(t2.Type == GameTileType.LineClear && combo)
		{
			// In a combo where t2 is itself a line clear only t1 jumps onto t2's spot; t2 gets no
			// move action and stays put.
			actionSet.AddAction (new TileJumpOverAction (t1, t1i, t2i, false));
		}
		else
		{
			// Any other case is a full swap: t1 jumps over to t2's spot and t2 slides under to
			// t1's.
			actionSet.AddAction (new TileJumpOverAction (t1, t1i, t2i, false));
			actionSet.AddAction (new TileSlideUnderAction (t2, t2i, t1i, false));
		}
	}

	/// <summary>
	/// Builds the actions for a regular swap
	/// </summary>
	/// <param name="t1">T1.</param>
	/// <param name="t2">T2.</param>
	public static void GetNormalSwapActions(GameTile t1, GameTile t2, ActionSet actionSet)
	{
		t1.Lock();
		t2.Lock();

		// set up movement path for snowball
		int t1i = t1.Index;
		int t2i = t2.Index;

		// A snowball always gets the roll action and the other tile jumps, whichever of the two
		// was selected. t1 is tested first, so if both are snowballs t1 is the one that rolls.
		if(t1.Type == GameTileType.Snowball)
		{
			actionSet.AddAction (new SnowballRollAction (t1, t1i, t2i, false));
			actionSet.AddAction (new TileJumpOverAction (t2, t2i, t1i, false));
		}
		else if(t2.Type == GameTileType.Snowball)
		{
			actionSet.AddAction (new SnowballRollAction (t2, t2i, t1i, false));
			actionSet.AddAction (new TileJumpOverAction (t1, t1i, t2i, false));
		}
		else
		{
			// Set up movement path for basic tiles
			actionSet.AddAction (new SelectedTileJumpOverAction (t1, t1i, t2i, false));
			// Plain tiles: t1, the selected tile, uses the selected-jump variant while t2 slides
			// under it.
			actionSet.AddAction (new TileSlideUnderAction(t2, t2i, t1i, false));

		}
	}

	/// <summary>
	/// Builds the actions for returning an invalid swap
	/// </summary>
	/// <param name="t1">T1.</param>
	/// <param name="t2">T2.</param>
	public static void GetReturnSwapActions(GameTile t1, GameTile t2, ActionSet actionSet)
	{
		t1.Lock();
		t2.Lock();

		int t1i = t1.Index;
		int t2i = t2.Index;

		// set up movement path for snowball
		if(t1.Type == GameTileType.Snowball)
		{
			// Same roles as in GetNormalSwapActions, but the snowball's roll gets true as its last
			// argument for the return move, while the jumping tile still gets false.
			actionSet.AddAction (new SnowballRollAction (t1, t1i, t2i, true));
			actionSet.AddAction (new TileJumpOverAction (t2, t2i, t1i, false));
		}
		else if(t2.Type == GameTileType.Snowball)
		{
			actionSet.AddAction (new SnowballRollAction (t2, t2i, t1i, true));
			actionSet.AddAction (new TileJumpOverAction (t1, t1i, t2i, false));
		}
		else
		{
			// For plain tiles the roles flip relative to GetNormalSwapActions: t1 slides under and
			// t2 jumps, and both get true as their last argument.
			actionSet.AddAction (new TileSlideUnderAction(t1, t1i, t2i, true));
			actionSet.AddAction (new TileJumpOverAction (t2, t2i, t1i, true));
		}
	}

	/// <summary>
	/// Two neutral line clears combine to clear the rows and columns
	/// around the center.
	/// </summary>
	/// <returns>The double line clear actions.</returns>
	/// <param name="center">Center.</param>
	/// <param name="other">Other.</param>
	public static List<int> GetDoubleLineClearActions(int center, int other, ActionGroup ag)
	{
		List<int> affected = new List<int> ();
		affected.AddRange (Globals.Board.Grid.GetIndicesAtRows(Globals.Board.Grid.GetRowOfIndex (center), center));

		List<int> cols = Globals.Board.Grid.GetIndicesAtCols(Globals.Board.Grid.GetColOfIndex (center), center);
		// Rows are marked as hit horizontally, then columns vertically. A tile in both sets
		// therefore ends with BoostedHitBy set to Vert, which GetChainBoostActions reads to choose
		// the direction a chained line boost fires in.
		SetBoostHit (BoostType.Horz, affected);
		SetBoostHit (BoostType.Vert, cols);
		// Union without duplicates: a column index is added only if the rows did not already
		// contain it, so a shared tile is handled once.
		for(int i = 0; i < cols.Count; i++)
		{
			if (!affected.Contains (cols [i]))
				affected.Add (cols [i]);
		}

		GameTile t1 = Globals.Grid.GetGameTileAt (center);
		GameTile t2 = Globals.Grid.GetGameTileAt (other);
		// The use set consumes both boosts, one damage layer each, and carries the combo
		// animation. The removal set and a closing 0.5 s wait are then appended with
		// AddActionSetToBack.
		ActionSet useActs = ag.AddActionSet ();
		UseBoost (useActs, t1, t2);
		ComboRemoveAction cra = new ComboRemoveAction (center, other, ComboRemoveAction.Type.DoubeLineClearCombo, null);
		useActs.AddAction (cra);
		ActionSet remActs = ag.AddActionSetToBack ();
		// The count is taken before filtering and adds one for the source. For example, 17
		// gathered indices give 18, even if NullOrLockedFilter later drops some of them.
		int count = affected.Count + 1;
		affected = Globals.Board.NullOrLockedFilter (affected);
		// Removal ripples out from the center. A tile at orthogonal distance d waits 0.3 + (d − 1)
		// × 0.12 s, so d = 3 waits 0.54 s. The helper prunes the list in place, and that pruned
		// list is what gets returned.
		RemoveBoostedTilesSequentially (affected, remActs, t1.Boost, t1.Type, center, count, 0.3f, 0.12f);
		ActionSet combo = ag.AddActionSetToBack ();
		combo.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));
		return affected;
	}

	/// <summary>
	/// Line clear combined with a colored line clear. The color tile's own direction gets the
	/// multi-line set (GetIndicesAtRows or GetIndicesAtCols) and the other axis gets a single line,
	/// both taken around center with lc as the second argument.
	/// </summary>
	public static List<int> GetLineClearColorLineClearActions(int lc, int clc, int center, ActionGroup ag)
	{
		GameTile lcTile = Globals.Grid.GetGameTileAt (lc);
		GameTile clcTile = Globals.Grid.GetGameTileAt (clc);
		// colorBoost decides the orientation: Horz widens the rows, and any other value widens the
		// columns.
		BoostType colorBoost = clcTile.Boost;

		List<int> horzs = new List<int> ();
		List<int> vers = new List<int> ();
		if(colorBoost == BoostType.Horz)
		{
			horzs = Globals.Board.Grid.GetIndicesAtRows (Globals.Board.Grid.GetRowOfIndex (center), lc);
			vers = Globals.Board.Grid.GetIndicesAtCol (Globals.Board.Grid.GetColOfIndex (center), lc);

			// Walks backwards so RemoveAt does not shift entries not yet visited. Indices already
			// present in the wide set are dropped from the narrow one, so no tile appears twice in
			// affected.
			for (int i = vers.Count - 1; i >= 0; i--) 
			{
				if (horzs.Contains (vers [i]))
					vers.RemoveAt (i);
			}
		}
		else
		{
			vers = Globals.Board.Grid.GetIndicesAtCols (Globals.Board.Grid.GetColOfIndex (center), lc);
			horzs = Globals.Board.Grid.GetIndicesAtRow (Globals.Board.Grid.GetRowOfIndex (center), lc);

			for (int i = horzs.Count - 1; i >= 0; i--) 
			{
				if (vers.Contains (horzs [i]))
					horzs.RemoveAt (i);
			}

		}
		SetBoostHit (BoostType.Horz, horzs);
		SetBoostHit (BoostType.Vert, vers);

		List<int> affected = new List<int> (horzs);
		affected.AddRange (vers);

		ActionSet useActs = ag.AddActionSet ();
		UseBoost (useActs, lcTile, clcTile);
		// The second index is whichever of lc and clc is not the center.
		ComboRemoveAction cra = new ComboRemoveAction (center, 
			(center == lc ? clc : lc), ComboRemoveAction.Type.LineClearColorLineClearCombo, null);
		useActs.AddAction (cra);
		ActionSet remActs = ag.AddActionSetToBack ();

		// The count is taken before filtering, plus one for the source. The ripple is centered on
		// lc rather than on center, starting at 0.25 s and adding 0.08 s per extra step.
		int count = affected.Count + 1;
		affected = Globals.Board.NullOrLockedFilter (affected);
		RemoveBoostedTilesSequentially (affected, remActs, lcTile.Boost, lcTile.Type, lc, count, 0.25f, 0.08f);
		ActionSet combo = ag.AddActionSetToBack ();
		combo.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));
		return affected;
	}

	public static List<int> GetDoubleBombComboActions(int centerBomb, int otherBomb, ActionGroup actionGroup, int radius)
	{
		ActionSet useActs = actionGroup.AddActionSet ();
		GameTile t1 = Globals.Grid.GetGameTileAt (centerBomb);
		GameTile t2 = Globals.Grid.GetGameTileAt (otherBomb);
		UseBoost (useActs, t1, t2);

		useActs.AddAction (new ComboRemoveAction (centerBomb, otherBomb, ComboRemoveAction.Type.DoubleBombCombo, null));

		// The blast area is the surrounding set at distance 3 of the center bomb. It is filtered
		// before anything else reads it, so the Boost signal carries the filtered size.
		List<int> affected = Globals.Board.Grid.GetIndicesSurrounding (centerBomb, 3);
		affected = Globals.Board.NullOrLockedFilter (affected);

		// The Boost signal is sent at build time, before any removal animation plays.
		Signal.Send<Boost>(SigType.Boost, new Boost (affected, centerBomb, BoostType.Bomb, affected.Count));

		ActionSet remActs = actionGroup.AddActionSetToBack ();
		// Delays here follow scaled world distance rather than grid steps: 0 s initial plus 0.18 s
		// per scaled unit.
		RemoveBombComboWithDistanceDelay (affected, remActs, centerBomb, affected.Count, 0f, 0.18f);

		ActionSet combo = actionGroup.AddActionSetToBack ();
		combo.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));
		return affected;
	}

	private static List<int> VerifyAndLock(List<int> toVerify, List<int> blacklist = null)
	{
		if (blacklist == null)
			blacklist = new List<int> ();
		
		List<int> verified = new List<int> ();
		for (int i = 0; i < toVerify.Count; i++) 
		{
			if (!blacklist.Contains (toVerify [i])) 
			{
				verified.Add (toVerify [i]);
				blacklist.Add (toVerify [i]);
			} 
			else 
			{
				GameTile t = Globals.Grid.GetGameTileAt (toVerify [i]);
				if (t != null)
					t.Lock ();
			}
		}

		return verified;
	}

	public static List<int> GetBombColorLineClearComboActions(int center, int other, BoostType direction, ActionGroup group)
	{
		List<int> removal = new List<int> ();

		GameTile bomb = Globals.Grid.GetGameTileAt (center);
		GameTile line = Globals.Grid.GetGameTileAt (other);

		// Returns an empty list before queuing anything when either tile is missing, so no boost
		// is consumed.
		if (bomb == null || line == null)
			return removal;
		
		ActionSet useActs = group.AddActionSet ();
		UseBoost (useActs, bomb, line);
		ComboRemoveAction cra = new ComboRemoveAction (center, other, ComboRemoveAction.Type.BombColorLineClearCombo, null);
		useActs.AddAction (cra);

		// The direction picks multi-row or multi-column coverage around the bomb.
		if (direction == BoostType.Horz)
			removal = Globals.Board.Grid.GetIndicesAtRows (Globals.Board.Grid.GetRowOfIndex(center), center);
		else
			removal = Globals.Board.Grid.GetIndicesAtCols (Globals.Board.Grid.GetColOfIndex(center), center);
		
		SetBoostHit (direction, removal);
		// The count is the unfiltered line size. After filtering, the tile at other is taken out,
		// so the removal helper does not handle the tile that UseBoost already consumed.
		int count = removal.Count;
		removal = Globals.Board.NullOrLockedFilter (removal);
		removal.Remove (other);

		ActionSet remActs = group.AddActionSetToBack ();
		// Removal is tagged as a Bomb with no color and is centered on the bomb.
		RemoveBoostedTiles (removal, remActs, BoostType.Bomb, GameTileType.None, center, count);

		return removal;
	}

	public static void StartDoublePurgeActions(GameTile purge1, GameTile purge2, int center, ActionGroup actionGroup)
	{
		// The color list is rebuilt on every start from the current tile colors;
		// ContinueDoublePurge then consumes it one color per step.
		mDoublePurgeColors.Clear ();
		List<TileData> colors = Game.Instance.Tiles.GetColors;
		for(int i = 0; i < colors.Count; i++)
		{
			mDoublePurgeColors.Add (colors [i].Type);
		}

		ActionSet purgeActs = actionGroup.AddActionSet ();
		UseBoost (purgeActs, purge1, purge2);
		// The second index is the purge tile that is not at center.
		ComboRemoveAction cra = new ComboRemoveAction (center, 
			(purge1.Index == center ? purge2.Index : purge1.Index), 
			ComboRemoveAction.Type.DoublePurgeCombo, null);
		purgeActs.AddAction (cra);

		// The first color step begins right away, as this call builds it, rather than waiting for
		// the use set above to play.
		ContinueDoublePurge ();
	}

	public static void ContinueDoublePurge()
	{
		// A stopped level ends the sequence and empties the remaining colors.
		if (Game.Instance.CurrentLevel.LevelState == "Stopped")
		{
			mDoublePurgeColors.Clear ();
			return;
		}
		
		// With no colors left the level is resumed and a full cascade runs, which ends the
		// sequence.
		if (mDoublePurgeColors.Count == 0) {
			Game.Instance.CurrentLevel.Resume (true, false);
			CascadeUtil.CascadeTiles ();
			return;
		}

		// Unity's integer Random.Range excludes its maximum, so next is always a valid index. The
		// picked color is removed, so each color is purged at most once per sequence.
		int next = Random.Range (0, mDoublePurgeColors.Count);
		GameTileType current = mDoublePurgeColors [next];
		mDoublePurgeColors.RemoveAt (next);
		List<int> decolor = Globals.Board.Grid.GetIndicesOfColor (current, false);
		decolor = Game.Instance.CurrentLevel.Board.NullOrLockedFilter (decolor);
		// A color with no usable tiles is skipped by recursing straight away. The recursion ends
		// because every call removes one color, at worst emptying the list.
		if (decolor.Count == 0)
		{
			// pick another color instead
			ContinueDoublePurge ();
		} else {
			int count = decolor.Count;
			ActionGroup decolorGroup = Game.Instance.TileActions.CreateGroup ("colorPurge_" + current.ToString ());
			ActionSet damageTilesSet = decolorGroup.AddActionSetToBack ();
			Signal.Send<Boost> (SigType.Boost, new Boost (decolor, 0, BoostType.ColorPurge, count));

			// handle adjacent tiles
			List<int> unTrapped = new List<int> ();
			// Only tiles that IsUnTrapped accepts spread adjacent damage and can turn into
			// butterflies; trapped tiles take only the direct damage below.
			for (int i = 0; i < decolor.Count; i++) {
				if (Globals.Grid.IsUnTrapped (decolor [i]))
					unTrapped.Add (decolor [i]);
			}

			// Adjacent damage goes to the neighbours of the untrapped group first. Then every
			// purged tile takes direct damage of the current color, all in the same set.
			Globals.Board.ApplyBulkDamage (Globals.Board.Grid.GetIndicesAdjacentToGroup (unTrapped), DamageType.Adjacent, GameTileType.None, damageTilesSet);
			Globals.Board.ApplyBulkDamage (decolor, DamageType.Direct, current, damageTilesSet);
			for (int i = 0; i < unTrapped.Count; i++) {
				GameTile t = Globals.Board.Grid.GetGameTileAt (unTrapped [i]);
				if (t == null)
					continue;
				// Boosted tiles are damaged but not destroyed here.
				if (t.Boost != BoostType.Normal && t.Boost != BoostType.Letter)
					continue;
				t.Lock ();
				t.CollectLetter ();
				int ti = unTrapped [i];
				// t and ti are captured per iteration, so each callback destroys its own tile
				// object.
				TileAction destroyTileAction = new TileAction (t, ti, ActionType.BecomeButterflyQuick, ti, "ColorPurged", 0f, new System.Action (() => {
					Globals.Board.DestroyTileObject (t, ti);
				}), null);
				damageTilesSet.AddAction (destroyTileAction);
			}

			// When this color's group finishes, a light cascade runs and then
			// ContinueDoublePurgeRecursive picks the next color. Colors are therefore purged one
			// after another, never in parallel.
			decolorGroup.AddCallback (() => {
				CascadeUtil.CascadeLite (ContinueDoublePurgeRecursive);
			});
			decolorGroup.Play ();

			// play sfx for color purge swap
			int analyticsId = 500;
			int numberOfCueOptions = 5;
			// Random.Range(0, 5) + 1 selects a cue suffix from 1 to 5.
			int cueOption = Random.Range (0, numberOfCueOptions) + 1;
			string cue = "Audio/Cues/ReactionDoubleButterflyClear" + cueOption;
			AudioManager.Instance.PlayCue (cue, analyticsId, true);
		}
	}

	/// <summary>
	/// Callback target for CascadeLite. It repeats the stopped-level check because the level may
	/// have stopped while the previous color's group and cascade were playing.
	/// </summary>
	public static void ContinueDoublePurgeRecursive()
	{
		if (Game.Instance.CurrentLevel.LevelState == "Stopped")
		{
			mDoublePurgeColors.Clear ();
			return;
		}

		ContinueDoublePurge ();
	}

	/// <summary>
	/// Purge plus bomb. Up to three random colored, untrapped tiles outside the bomb's surrounding
	/// ring are turned into bomb boxes one after another, and then the bomb itself fires with
	/// radius 1.
	/// </summary>
	public static List<int> GetPurgeBombActions(GameTile purge, GameTile bomb, int center, ActionGroup actionGroup)
	{
		List<int> pattern = Globals.Grid.GetIndicesSurrounding (bomb.Index, 1, false);
		List<int> affected = new List<int> ();
		List<int> colored = Globals.Grid.GetAllColoredIndices (false);

		// Tiles in the bomb's own ring are removed from the candidates.
		for (int i = 0; i < pattern.Count; i++) {
			if (colored.Contains (pattern [i]))
				colored.Remove (pattern [i]);
		}
		for (int i = colored.Count - 1; i >= 0; i--) {
			if (!Globals.Grid.IsUnTrapped (colored [i]))
				colored.RemoveAt (i);
		}

		// Each pick also removes its adjacent indices from the candidates, so no two picks are
		// neighbours. Fewer than three are picked when candidates run out.
		while (colored.Count > 0 && affected.Count < 3) {
			int next = Random.Range (0, colored.Count);
			int value = colored [next];
			affected.Add (value);
			colored.Remove (value);
			List<int> adjacents = Globals.Grid.GetIndicesAdjacent (value);
			for (int i = 0; i < adjacents.Count; i++) {
				if (colored.Contains (adjacents [i]))
					colored.Remove (adjacents [i]);
			}
		}

		ActionSet useActs = actionGroup.AddActionSet ();
		UseBoost (useActs, purge, bomb);

		// The combo animation lasts count × 0.35 + 0.35 s; for example, three picks give 1.4 s.
		// This matches the wait queued on doubleBoostSet below.
		ComboRemoveAction cra = new ComboRemoveAction (center, (purge.Index == center ? bomb.Index : purge.Index), ComboRemoveAction.Type.PurgeBombCombo, null, ((float)affected.Count * 0.35f) + 0.35f);
		useActs.AddAction (cra);

		for (int i = 0; i < affected.Count; i++) {
			GameTile t = Globals.Grid.GetGameTileAt (affected [i]);
			int index = affected [i];
			// Each pick gets its own fall group, played immediately, that first waits i × 0.35 s
			// (0, 0.35, 0.7). A star fall then replaces the tile with a Box carrying a Bomb boost.
			// When the group finishes it sends a ColorPurge Boost signal with the full picked
			// list.
			ActionGroup fallGroup = Game.Instance.TileActions.CreateGroup ("fall");
			ActionSet preDelaySet = fallGroup.AddActionSet ();
			preDelaySet.AddAction (new SpecialAction (SpecialAction.Type.Wait, i * 0.35f));
			GetFlowerFallActions (t, 0f, fallGroup, GameTileType.Box, BoostType.Bomb);
			fallGroup.AddCallback (() => {
				Signal.Send<Boost> (SigType.Boost, new Boost (affected, index, BoostType.ColorPurge, 5));
			});
			fallGroup.Play ();
		}

		ActionSet doubleBoostSet = actionGroup.AddActionSetToBack ();
		doubleBoostSet.AddAction (new SpecialAction (SpecialAction.Type.Wait, ((float)affected.Count * 0.35f) + 0.35f));

		// The bomb's own blast is appended to the caller's group after the wait, and only the
		// bomb's affected list is returned.
		List<int> affectedBomb = GetBombActions (bomb.Index, actionGroup, 1);
		return affectedBomb;
	}

	public static List<int> GetPurgeLineClearActions(GameTile purge, GameTile bomb, int center, ActionGroup actionGroup)
	{
		// Same flow as GetPurgeBombActions, with two differences. The excluded area is the bomb
		// tile's row and column, with bomb.Index itself removed once from the row part. Picks
		// become Cross line clears instead of bomb boxes.
		List<int> linesRow = Globals.Grid.GetIndicesAtRow (Globals.Grid.GetRowOfIndex (bomb.Index), 1, false);
		linesRow.Remove (bomb.Index);
		linesRow.AddRange (Globals.Grid.GetIndicesAtCol (Globals.Grid.GetColOfIndex (bomb.Index), 1, false));

		List<int> affected = new List<int> ();
		List<int> colored = Globals.Grid.GetAllColoredIndices (false);

		for (int i = 0; i < linesRow.Count; i++) {
			if (colored.Contains (linesRow [i]))
				colored.Remove (linesRow [i]);
		}
		for (int i = colored.Count - 1; i >= 0; i--) {
			if (!Globals.Grid.IsUnTrapped (colored [i]))
				colored.RemoveAt (i);
		}

		while (colored.Count > 0 && affected.Count < 3) {
			int next = Random.Range (0, colored.Count);
			int value = colored [next];
			affected.Add (value);
			colored.Remove (value);
			List<int> adjacents = Globals.Grid.GetIndicesAdjacent (value);
			for (int i = 0; i < adjacents.Count; i++) {
				if (colored.Contains (adjacents [i]))
					colored.Remove (adjacents [i]);
			}
		}

		ActionSet useActs = actionGroup.AddActionSet ();
		UseBoost (useActs, purge, bomb);

		ComboRemoveAction cra = new ComboRemoveAction (center, (purge.Index == center ? bomb.Index : purge.Index), ComboRemoveAction.Type.PurgeBombCombo, null, ((float)affected.Count * 0.35f) + 0.35f);
		useActs.AddAction (cra);

		for (int i = 0; i < affected.Count; i++) {
			GameTile t = Globals.Grid.GetGameTileAt (affected [i]);
			int index = affected [i];
			ActionGroup fallGroup = Game.Instance.TileActions.CreateGroup ("fall");
			ActionSet preDelaySet = fallGroup.AddActionSet ();
			preDelaySet.AddAction (new SpecialAction (SpecialAction.Type.Wait, i * 0.35f));
			GetFlowerFallActions (t, 0f, fallGroup, GameTileType.LineClear, BoostType.Cross);
			fallGroup.AddCallback (() => {
				Signal.Send<Boost> (SigType.Boost, new Boost (affected, index, BoostType.ColorPurge, 5));
			});
			fallGroup.Play ();
		}

		ActionSet doubleBoostSet = actionGroup.AddActionSetToBack ();
		doubleBoostSet.AddAction (new SpecialAction (SpecialAction.Type.Wait, ((float)affected.Count * 0.35f) + 0.35f));

		// Ends with a neutral line clear at bomb.Index, and that clear's list is returned.
		List<int> affectedBomb = GetNeutralLineClearActions (bomb.Index, actionGroup);
		return affectedBomb;
	}

	/// <summary>
	/// Purge plus colored line clear: every tile of the line tile's color becomes a horizontal or
	/// vertical line clear, chosen at random, and each fires its own group once its transformation
	/// finishes.
	/// </summary>
	public static List<int> GetPurgeColorLineClearActions(GameTile purge, GameTile line, int center, ActionGroup group)
	{
		GameTileType targetColor = line.Type;

		// The use actions go into a separate group that is played at the end of this method. Only
		// the tile replacements go into the caller's group, through afterRemoval.
		ActionGroup removalActions = Game.Instance.TileActions.CreateGroup("PurgeColorLineClearRemoval");
		ActionSet useActs = removalActions.AddActionSet ();
		UseBoost (useActs, purge, line);
		ComboRemoveAction cra = new ComboRemoveAction (center, (purge.Index == center ? line.Index : purge.Index), ComboRemoveAction.Type.PurgeColorLineClearCombo, null);
		useActs.AddAction (cra);

		// handle affected targets
		List<int> affected = Globals.Board.Grid.GetIndicesOfColor (targetColor, false);
		// The signal carries the color list before filtering.
		Signal.Send<Boost>(SigType.Boost, new Boost (affected, center, purge.Boost, affected.Count));
		affected = Globals.Board.NullOrLockedFilter (affected);
		List<int> affectedRows = new List<int> ();

		ActionSet afterRemoval = group.AddActionSetToBack ();

		// lock all tiles of same type, play remove animations
		for (int i = 0; i < affected.Count; i++) {
			// All targets are locked in this first pass, before any line is built. As a result,
			// the locked check in the line loop below skips the other targets of this purge.
			GameTile lockGemTile = Globals.Grid.GetGameTileAt (affected [i]);
			lockGemTile.Lock ();
		}

		// cycle through, assigning a row or column clear to each affected tile
		for (int i = 0; i < affected.Count; i++) 
		{
			GameTile aff = Globals.Grid.GetGameTileAt (affected [i]);
			aff.CollectLetter ();
			int capAff = affected [i];
			int idx = i;

			// random orientation
			int randRoll = Random.Range(0, 100);
			bool horizontal = randRoll < 50;

			// create an action group specific to the boosted tile at this spot
			ActionGroup boostedTileGroup = Game.Instance.TileActions.CreateGroup ("PurgeColorLineClearBoosted");
			ActionSet transBoostSet = boostedTileGroup.AddActionSet ();
			ActionSet remBoostSet = boostedTileGroup.AddActionSetToBack ();

			// The replacement's completion callback plays boostedTileGroup, so each line fires
			// only after its tile has turned into a line clear.
			ReplaceTileAction replaceAction = new ReplaceTileAction(affected[i], 
				                                  horizontal ? BoostType.Horz : BoostType.Vert, 
				                                  ()=>
				                                  {
					// on transformation completion, play boosted action
					boostedTileGroup.Play();
				                                  });
			afterRemoval.AddAction (replaceAction);

			// A trapped target only loses one layer and is unlocked again. Its boosted group stays
			// empty, so no line is cleared from it.
			if (aff.Trapped) {
				// if trapped take off only a single layer
				Globals.Grid.ApplyDamage (affected [i], DamageType.Direct, aff.Type, 1, afterRemoval);
				aff.Unlock ();
			}
			else {
				// perform row or column clear
				List<int> boosted;
				if (horizontal) {
					boosted = Globals.Board.Grid.GetIndicesAtRow (Globals.Board.Grid.GetRowOfIndex (capAff), capAff);
				} else {
					boosted = Globals.Board.Grid.GetIndicesAtCol (Globals.Board.Grid.GetColOfIndex (capAff), capAff);
				}
				// Boost damage of the target color is applied to the whole line before filtering.
				// The filtered lines are what the method returns, so overlapping lines can add the
				// same index more than once.
				Globals.Board.ApplyBulkDamage (boosted, DamageType.Boost, targetColor, remBoostSet);
				boosted = Globals.Board.NullOrLockedFilter (boosted);
				affectedRows.AddRange (boosted);

				for (int j = 0; j < boosted.Count; j++) {
					GameTile bt = Globals.Board.Grid.GetGameTileAt (boosted [j]);
					// Tiles that are missing, locked, trapped, not boost-breakable, or boosted
					// themselves are damaged above but not removed.
					if (bt == null || bt.Locked || bt.Trapped || !Game.Instance.Tiles.IsBoostBreakable (bt.Type))
						continue;
					if (bt.Boost != BoostType.Normal && bt.Boost != BoostType.Letter)
						continue;
					bt.Lock ();
					bt.CollectLetter ();
					remBoostSet.AddAction (new TileRemoveAction (bt, null));
				}


				// Transformations are staggered by position in the list: the fourth target starts
				// its boost action after 0.45 s.
				transBoostSet.Delay = idx * 0.15f;
				TileAction boostAction = new TileAction (aff, capAff, horizontal ? ActionType.BoostRemoveHorizontal : ActionType.BoostRemoveVertical, capAff, "HorizontalBoostAction", 0f, null, null);
				transBoostSet.AddAction (boostAction);

				// The target itself becomes a butterfly after 0.1 s, and its object is destroyed
				// in the callback.
				TileAction removeAffectedAction = new TileAction (aff, capAff, ActionType.BecomeButterflyInstant, capAff, "ColorPurged", .1f, new System.Action (() => {
					Globals.Board.DestroyTileObject (aff, capAff);
				}), null);
				remBoostSet.AddAction (removeAffectedAction);

				// register boosted tiles
				Globals.Board.RegisterActiveChainActionCallback (boostedTileGroup);
			}
		}

		removalActions.Play ();
		return affectedRows;
	}

	public static List<int> GetDoubleColorLineClearActions(int index1, int index2, ActionGroup group)
	{
		// lock and use
		GameTile t1 = Globals.Grid.GetGameTileAt (index1);
		GameTile t2 = Globals.Grid.GetGameTileAt (index2);

		// Returns an empty list before consuming anything when either tile is missing.
		if (t1 == null || t2 == null)
			return new List<int> ();

		ActionSet useActs = group.AddActionSet ();
		UseBoost (useActs, t1, t2);
		useActs.AddAction (new ComboRemoveAction (index1, index2, ComboRemoveAction.Type.DoubleColorLineClearCombo, null));

		// handle affected targets
		List<int> affected = Globals.Board.Grid.GetIndicesAtCol (Globals.Board.Grid.GetColOfIndex (index1), index1);
		affected.AddRange (Globals.Board.Grid.GetIndicesAtRow (Globals.Board.Grid.GetRowOfIndex (index1), index1));
		// The column and row of index1 are concatenated without deduplication. count is their
		// unfiltered total, and index2 is taken out after filtering.
		int count = affected.Count;
		affected = Globals.Board.NullOrLockedFilter (affected);
		affected.Remove (index2);

		// Removal is tagged Horz with t1's color and is centered on index1.
		ActionSet remActs = group.AddActionSetToBack ();

		// remove all affected, dec damage, award boosts
		RemoveBoostedTiles (affected, remActs, BoostType.Horz, t1.Type, index1, count);

		return affected;
	}

	/// <summary>
	/// Targets every index that GetAllIndicesOnBoard returns around center. No UseBoost is queued
	/// here, only the combo animation, a distance-timed removal and a 0.5 s wait.
	/// </summary>
	public static List<int> GetBombLineClearActions(int center, int other, ActionGroup group)
	{
		// affected targets
		List<int> affected = Globals.Grid.GetAllIndicesOnBoard (center);
		affected = Globals.Board.NullOrLockedFilter (affected);

		// setup remove
		ActionSet comboActions = group.AddActionSetToBack ();
		ComboRemoveAction cra = new ComboRemoveAction (center, other, ComboRemoveAction.Type.BombLineClearCombo, null);
		comboActions.AddAction (cra);

		ActionSet removeActs = group.AddActionSetToBack ();
		RemoveBombComboWithDistanceDelay (affected, removeActs, center, affected.Count, 0f, .18f);

		ActionSet delay = group.AddActionSetToBack ();
		delay.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));
		return affected;
	}

	public static List<int> GetSoftBombActions(int source, int bombIndex, ActionSet actionSet, int radius)
	{
		List<int> affected = new List<int> ();
		affected = Globals.Board.Grid.GetIndicesSurrounding (bombIndex, radius);
		// The count is taken before filtering. An empty filtered list returns early, so neither
		// removal nor the ring effect is created.
		int affectedCount = affected.Count;
		affected = Globals.Board.NullOrLockedFilter (affected);
		if (affected.Count == 0)
			return affected;

		int distance = Globals.Grid.GetOrthogonalDistanceBetween (source, bombIndex);
		// The start delay grows with the orthogonal distance from source to this bomb: distance 1
		// gives 0.3 s and distance 3 gives 0.3 + 2 × 0.12 = 0.54 s. From there, tiles ripple out
		// from the bomb at 0.1 s per step.
		float delay = (.3f + (distance - 1) * 0.12f);
		RemoveBoostedTilesSequentially(affected, actionSet, BoostType.Bomb, GameTileType.None, bombIndex, affectedCount, delay, 0.1f);

		// spawn a bomb swell effect
		GameObject go = ResourceManager.Create ("FX_SoftBombRingEffect", Globals.Grid.GetPositionOf(bombIndex));
		SoftBombEffect sbEffect = go.GetComponent<SoftBombEffect> ();
		// The ring effect is timed to 0.25 s after the blast's start delay.
		sbEffect.Initialize (delay + 0.25f);

		return affected;
	}
		
	public static List<int> GetBombActions(int bombIndex, ActionGroup actionGroup, int radius = 1)
	{
		List<int> affected = new List<int> ();
		affected = Globals.Board.Grid.GetIndicesSurrounding (bombIndex, radius);
		// The extra one counts the bomb itself.
		int affectedCount = affected.Count + 1;
		affected = Globals.Board.NullOrLockedFilter (affected);

		ActionSet comboActions = actionGroup.AddActionSetToBack ();
		GameTile gt = Globals.Board.Grid.GetGameTileAt (bombIndex);

		// The bomb is consumed and its animation queued even when nothing around it survives the
		// filter. In that case the early return skips the removal and the 0.3 s wait.
		UseBoost (comboActions, gt);

		ComboRemoveAction cra = new ComboRemoveAction (bombIndex, -1, ComboRemoveAction.Type.SimpleBomb, null);
		comboActions.AddAction (cra);

		if (affected.Count == 0)
			return affected;

		ActionSet removeActions = actionGroup.AddActionSetToBack ();
		RemoveBoostedTiles (affected, removeActions, BoostType.Bomb, GameTileType.None, bombIndex, affectedCount);
		ActionSet delay = actionGroup.AddActionSetToBack ();
		delay.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.3f));
		return affected;
	}

	public static List<int> BurstSurroundingTiles(int center, ActionGroup actionGroup, int radius = 1)
	{
		GameTile burstTile = Globals.Grid.GetGameTileAt (center);
		burstTile.Unlock ();  // bypass the power up restriction
		List<int> surroundingIndices = new List<int> ();
		surroundingIndices = Globals.Board.Grid.GetIndicesSurrounding (center, radius);
		surroundingIndices = Globals.Board.NullOrLockedFilter (surroundingIndices);
		// The center is added after filtering, so it is always part of the burst. It was unlocked
		// above so that the locked check in the loop does not skip it.
		surroundingIndices.Add (center);  // self burst

		if (surroundingIndices.Count == 0)
			return surroundingIndices;

		ActionSet removeActions = actionGroup.AddActionSetToBack ();
		List<int> toRemove = new List<int> ();
		for (int i = 0; i < surroundingIndices.Count; i++) 
		{
			GameTile t = Globals.Board.Grid.GetGameTileAt (surroundingIndices [i]);
			if (t == null || t.Locked || !Game.Instance.Tiles.IsBoostBreakable (t.Type) || t.Trapped) {
				// List positions, not board indices, are recorded so those entries can be dropped
				// after damage is applied. Boosted tiles stay in the list but get no remove
				// action.
				toRemove.Add (i);
				continue;
			}

			if (t.Boost != BoostType.Normal && t.Boost != BoostType.Letter)
				continue;
			t.Lock ();
			removeActions.AddAction (new TileRemoveAction (t, null));
		}
		// Damage sees the full list; the skipped positions are pruned back to front afterwards.
		Globals.Board.ApplyBulkDamage (surroundingIndices, DamageType.Boost, GameTileType.None, removeActions);
		for (int i = toRemove.Count - 1; i >= 0; i--) 
		{
			surroundingIndices.RemoveAt (toRemove [i]);
		}
		// The StarFall special action carries the pruned list, tagged BoostType.Guess.
		removeActions.AddAction (new SpecialAction (SpecialAction.Type.StarFall, new Boost(surroundingIndices, center, BoostType.Guess, surroundingIndices.Count)));
		ActionSet delay = actionGroup.AddActionSetToBack ();
		delay.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.1f));
		return surroundingIndices;
	}

	public static List<int> GetColorPurgeActions(GameTile bomb, GameTileType type, ActionGroup actionGroup)
	{
		ActionSet comboActions = actionGroup.AddActionSet ();
		UseBoost (comboActions, bomb);

		ComboRemoveAction cra = new ComboRemoveAction (bomb.Index, -1, ComboRemoveAction.Type.SimplePurge, null);
		comboActions.AddAction (cra);

		// With no color given, the most prevalent boostable color is targeted.
		if (type == GameTileType.None)
			type = Globals.Grid.GetMostPrevelantBoostableGameTileType ();
		List<int> affected = Globals.Board.Grid.GetIndicesOfColor (type, false);
		affected = Globals.Board.NullOrLockedFilter (affected);
		// The count includes the purge tile itself.
		int count = affected.Count + 1;
		Signal.Send<Boost>(SigType.Boost, new Boost (affected, bomb.Index, bomb.Boost, count));

		// With nothing to purge, only the boost use and its animation stay queued, and the empty
		// list is returned.
		if (affected.Count <= 0) return affected;

		Globals.Board.ApplyBulkDamage (affected, DamageType.Direct, type, comboActions);

		List<int> unTrapped = new List<int> ();
		for (int i = 0; i < affected.Count; i++) 
		{
			if (Globals.Grid.IsUnTrapped (affected [i]))
				unTrapped.Add (affected [i]);
		}

		// When every target is trapped, direct damage was still applied, but no adjacent damage or
		// butterflies follow.
		if (unTrapped.Count <= 0) return unTrapped;

		Globals.Board.ApplyBulkDamage (Globals.Board.Grid.GetIndicesAdjacentToGroup (unTrapped), DamageType.Adjacent, GameTileType.None, comboActions);
		for (int i = 0; i < unTrapped.Count; i++) 
		{
			GameTile t = Globals.Board.Grid.GetGameTileAt (unTrapped [i]);
			if (t == null)
				continue;
			if (t.Boost != BoostType.Normal && t.Boost != BoostType.Letter)
				continue;
			t.Lock ();
			t.CollectLetter ();
			int ti = unTrapped [i];
			// Butterfly actions aim at the purge tile's index. The returned list still holds
			// boosted untrapped tiles, so callers can chain them.
			TileAction destroyTileAction = new TileAction (t, ti, ActionType.BecomeButterfly, bomb.Index, "ColorPurged", 0f, null, null);
			comboActions.AddAction (destroyTileAction);
		}
		return unTrapped;
	}

	/// <summary>
	/// Neutral line clear that clears both the row and the column of the source.
	/// </summary>
	/// <returns>The neutral line clear actions.</returns>
	/// <param name="effectSource">Index of the source.</param>
	/// <param name="group">Action group.</param>
	public static List<int> GetNeutralLineClearActions(int effectSource, ActionGroup group)
	{
		List<int> affected = new List<int> ();
		// The row is marked as hit horizontally and the column vertically, then the two are
		// concatenated; the count adds one for the source.
		affected.AddRange (Globals.Board.Grid.GetIndicesAtRow (Globals.Board.Grid.GetRowOfIndex (effectSource), effectSource));
		SetBoostHit (BoostType.Horz, affected);

		List<int> tmp = new List<int> ();
		tmp.AddRange (Globals.Board.Grid.GetIndicesAtCol (Globals.Board.Grid.GetColOfIndex (effectSource), effectSource));
		SetBoostHit (BoostType.Vert, tmp);
		affected.AddRange (tmp);

		int count = affected.Count + 1;

		GameTile gt = Globals.Grid.GetGameTileAt (effectSource);

		ActionSet useActs = group.AddActionSetToBack ();
		UseBoost (useActs, gt);
		ComboRemoveAction cra = new ComboRemoveAction (effectSource, effectSource, ComboRemoveAction.Type.SimpleLineClear, null);
		useActs.AddAction (cra);

		ActionSet removeActions = group.AddActionSetToBack ();
		affected = Globals.Board.NullOrLockedFilter (affected);
		// The ripple is centered on the source, 0.3 s initial plus 0.12 s per step, using the
		// source's own boost and color.
		RemoveBoostedTilesSequentially (affected, removeActions, gt.Boost, gt.Type, effectSource, count, 0.3f, 0.12f);

		ActionSet combo = group.AddActionSetToBack ();
		combo.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));
		return affected;
	}

	/// <summary>
	/// Gets the vert boost actions.
	/// </summary>
	/// <returns>The vert boost actions.</returns>
	/// <param name="index">Index.</param>
	public static List<int> GetVertBoostActions(int index, ActionGroup group, bool triple = false)
	{
		GameTile tile = Globals.Board.Grid.GetGameTileAt (index);
		if (tile == null) return new List<int>();
		ActionSet bonusSet = group.AddActionSetToBack ();
		UseBoost (bonusSet, tile);
		List<int> boosted = new List<int>();
		// triple widens the clear to the multi-column set; both calls pass true as a third
		// argument.
		if (triple)
			boosted = Globals.Board.Grid.GetIndicesAtCols (Globals.Board.Grid.GetColOfIndex (index), index, true);
		else
			boosted = Globals.Board.Grid.GetIndicesAtCol (Globals.Board.Grid.GetColOfIndex (index), index, true);
		int count = boosted.Count + 1;
		SetBoostHit (BoostType.Vert, boosted);
		boosted = Globals.Board.NullOrLockedFilter (boosted);

		// The source tile's object is destroyed when its vertical boost action completes; UseBoost
		// above has already locked it.
		bonusSet.AddAction (new TileAction (tile, index, ActionType.BoostRemoveVertical, index, "VerticalBoostAction", 0f, () => { Globals.Board.DestroyTileObject (tile, index); }, null));
		ActionSet removeSet = group.AddActionSetToBack ();
		RemoveBoostedTiles(boosted, removeSet, BoostType.Vert, tile.Type, index, count);
		ActionSet delay = group.AddActionSetToBack ();
		delay.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));

		return boosted;
	}

	/// <summary>
	/// Gets the horz boost actions.
	/// </summary>
	/// <returns>The horz boost actions.</returns>
	/// <param name="index">Index.</param>
	public static List<int> GetHorzBoostActions(int index, ActionGroup group, bool triple = false)
	{
		GameTile tile = Globals.Board.Grid.GetGameTileAt (index);
		if (tile == null) return new List<int>();

		// action set uses boost
		tile.Lock ();
		ActionSet bonusSet = group.AddActionSetToBack ();
		UseBoost (bonusSet, tile);

		// determine the appropriate bonuses
		List<int> boosted = new List<int>();

		// triple widens the clear to the multi-row set.
		if (triple)
			boosted = Globals.Board.Grid.GetIndicesAtRows (Globals.Board.Grid.GetRowOfIndex (index), index);
		else
			boosted = Globals.Board.Grid.GetIndicesAtRow (Globals.Board.Grid.GetRowOfIndex (index), index);
		int count = boosted.Count + 1;
		SetBoostHit (BoostType.Horz, boosted);
		boosted = Globals.Board.NullOrLockedFilter (boosted);

		// bonus action set
		bonusSet.AddAction (new TileAction (tile, index, ActionType.BoostRemoveHorizontal, index, "HorizontalBoostAction", 0f, () => { Globals.Board.DestroyTileObject (tile, index); }, null));
		ActionSet removeSet = group.AddActionSetToBack ();
		RemoveBoostedTiles(boosted, removeSet, BoostType.Horz, tile.Type, index, count);
		ActionSet delay = group.AddActionSetToBack ();
		delay.AddAction (new SpecialAction (SpecialAction.Type.Wait, .35f));

		return boosted;
	}

	public static List<int> GetVertBoostAndAwardActions(int index, ActionGroup group, MatchAward award)
	{
		GameTile tile = Globals.Board.Grid.GetGameTileAt (index);
		if (tile == null) 
			return new List<int>();

		// Unlike GetVertBoostActions, the bonus set is added with AddActionSet and UseBoost is not
		// called. The tile is locked and marked used directly, and no damage is applied to it.
		ActionSet bonusSet = group.AddActionSet ();
		List<int> boosted = Globals.Board.Grid.GetIndicesAtCol (Globals.Board.Grid.GetColOfIndex (index), index);
		int count = boosted.Count + 1;
		SetBoostHit (BoostType.Vert, boosted);
		boosted = Globals.Board.NullOrLockedFilter (boosted);

		// patch for boosted vert findings
		if (boosted.Count == 0) {
			// When the column yields nothing after filtering, the indices from FlipBoostDirection
			// are used instead and the count is recomputed from them.
			boosted.AddRange (Globals.Board.FlipBoostDirection (tile));
			count = boosted.Count + 1;
			boosted = Globals.Board.NullOrLockedFilter (boosted);
		}

		tile.Lock ();
		tile.BoostUsed = true;
		// The award is handled in the same callback that destroys the tile, after the vertical
		// boost action plays.
		bonusSet.AddAction (new TileAction (tile, index, ActionType.BoostRemoveVertical, index, "VerticalBoostAction", 0f, () => { 
			Globals.Board.DestroyTileObject (tile, index); 
			Game.Instance.CurrentLevel.Board.HandleAwardAction (award);
		}, null));
		ActionSet removeSet = group.AddActionSetToBack ();
		RemoveBoostedTiles(boosted, removeSet, BoostType.Vert, tile.Type, index, count);
		ActionSet delay = group.AddActionSetToBack ();
		delay.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.35f));

		return boosted;
	}


	/// <summary>
	/// Horizontal mirror of GetVertBoostAndAwardActions, including the FlipBoostDirection fallback
	/// when the filtered row is empty.
	/// </summary>
	public static List<int> GetHorzBoostAndAwardActions(int index, ActionGroup group, MatchAward award)
	{
		GameTile tile = Globals.Board.Grid.GetGameTileAt (index);
		if (tile == null) return new List<int>();

		ActionSet bonusSet = group.AddActionSet ();
		List<int> boosted = Globals.Board.Grid.GetIndicesAtRow (Globals.Board.Grid.GetRowOfIndex (index), index);
		int count = boosted.Count + 1;
		SetBoostHit (BoostType.Horz, boosted);
		boosted = Globals.Board.NullOrLockedFilter (boosted);

		// patch for boosted horz findings
		if (boosted.Count == 0) {
			boosted.AddRange (Globals.Board.FlipBoostDirection (tile));
			count = boosted.Count + 1;
			boosted = Globals.Board.NullOrLockedFilter (boosted);
		}

		tile.Lock ();
		tile.BoostUsed =  true;
		bonusSet.AddAction (new TileAction (tile, index, ActionType.BoostRemoveHorizontal, index, "HorizontalBoostAction", 0f, () => { 
			Globals.Board.DestroyTileObject (tile, index); 
			Game.Instance.CurrentLevel.Board.HandleAwardAction (award);
		}, null));
		ActionSet removeSet = group.AddActionSetToBack ();
		RemoveBoostedTiles(boosted, removeSet, BoostType.Horz, tile.Type, index, count);
		ActionSet delay = group.AddActionSetToBack ();
		delay.AddAction (new SpecialAction (SpecialAction.Type.Wait, .35f));

		return boosted;
	}

	/// <summary>
	/// Recursively schedules every unused boost found in affected. The delay is fixed per depth: a
	/// call with chainCount 0 plays its groups at once, depth 1 after 0.6 s, and depth 2 after 1.2
	/// s.
	/// </summary>
	public static void GetChainReactionActions(int chainCount, List<int> affected)
	{
		List<int> newChains = new List<int> ();
		float delay = (float)chainCount * 0.6f;
		chainCount += 1;

		for (int i = 0; i < affected.Count; i++) 
		{
			newChains.Clear ();
			int index = affected[i];
			GameTile t = Globals.Grid.GetGameTileAt (index);
			// ChainEvaluate marks a tile as visited, so a tile reached twice is considered only
			// once. Normal, Letter and already-used boosts are marked but not fired.
			if (t == null || t.ChainEvaluate)
				continue;
			t.ChainEvaluate = true;
			if (t.Boost == BoostType.Normal || t.Boost == BoostType.Letter || t.BoostUsed)
				continue;

			ActionGroup chainActionGroup = Game.Instance.TileActions.CreateGroup ("ChainReaction" + chainCount);

			newChains.AddRange (GetChainBoostActions (affected[i], chainActionGroup));
			Game.Instance.CurrentLevel.Board.RegisterActiveChainActionCallback (chainActionGroup);
			Wait.For (delay, () => {
				chainActionGroup.Play ();
			});
			// Recursion continues into the indices the fired boost affects while chainCount stays
			// below 30. At 30 that branch stops and a message is logged.
			if (newChains.Count > 0 && chainCount < 30) 
			{
				GetChainReactionActions (chainCount, newChains);
			} 
			else if (chainCount > 29) 
			{
				Logger.Log ("GetChainReactionActions Caught in larger than 30 loop", 3, LogTag.Default);
			}
		}
	}

	/// <summary>
	/// Picks the builder from the tile's boost and appends a suffix to the group name. ColorPurge
	/// and Bomb are tested first, then the LineClear tile type, so a line clear tile never reaches
	/// the Horz or Vert branches.
	/// </summary>
	public static List<int> GetChainBoostActions(int index, ActionGroup group)
	{
		GameTile tile = Globals.Grid.GetGameTileAt (index);
		if (tile.Boost == BoostType.ColorPurge) 
		{
			group.name += "-ColorPurge";
			return GetColorPurgeActions (tile, GameTileType.None, group);
		} 
		else if (tile.Boost == BoostType.Bomb) 
		{
			group.name += "-Bomb";
			return GetBombActions (index, group, 1);
		} 
		else if (tile.Type == GameTileType.LineClear) 
		{
			group.name += "-NeutralLineClear" + tile.Boost.ToString ();
			return GetNeutralLineClearActions (index, group);
		} 
		else if (tile.Boost == BoostType.Horz) 
		{
			// A line boost hit along its own direction fires the other way. A Horz tile hit by a
			// horizontal clear clears its column, and a Vert tile hit vertically clears its row.
			if(tile.BoostedHitBy == BoostType.Horz)
			{
				group.name += "-VertLineClear";
				return GetVertBoostActions (index, group);
			}
			group.name += "-HorzLineClear";
			return GetHorzBoostActions (index, group);
		} 
		else if (tile.Boost == BoostType.Vert) 
		{
			if (tile.BoostedHitBy == BoostType.Vert) {
				group.name += "-HorzLineClear";
				return GetHorzBoostActions (index, group);
			}
			group.name += "-VertLineClear";
			return GetVertBoostActions (index, group);
		} 
		else if (tile.Boost == BoostType.VShape) 
		{
			group.name += "-Cactus Clear";
			return GetStaticCactusBreakActions (index, group, false);
		}
		return  new List<int> ();
	}

	/// <summary>
	/// Records the direction that hit each tile, skipping missing tiles. The last call wins, so the
	/// order of calls decides the value stored for overlapping tiles.
	/// </summary>
	public static void SetBoostHit(BoostType boost, List<int> tiles)
	{
		for(int i = 0; i < tiles.Count; i++)
		{
			GameTile t = Globals.Grid.GetGameTileAt (tiles [i]);
			if (t != null)
				t.BoostedHitBy = boost;
		}
	}
	#endregion

	#region Match
	/// <summary>
	/// Locks each removable matched tile and queues its removal. Missing, locked and trapped tiles
	/// are skipped, which also stops a tile listed twice from being queued twice.
	/// </summary>
	public static void GetRemovalActionsForMatchTiles(List<int> toRemove, ActionSet set)
	{
		for (int i = 0; i < toRemove.Count; i++) 
		{
			GameTile t = Globals.Grid.GetGameTileAt (toRemove [i]);
			if (t == null || t.Locked || t.Trapped)
				continue;
			t.Lock ();
			t.CollectLetter ();
			set.AddAction (new TileRemoveAction (t, null));
		}
	}

	/// <summary>
	/// An award tile is normally removed, with its award handled in the removal callback. If its
	/// index is also in toBoost, the boost fires with the award attached instead, and the index is
	/// taken out of toBoost; the caller's list sees that change.
	/// </summary>
	public static List<int> GetAwardActionsForMatchTiles(List<MatchAward> toAward, List<int> toBoost, ActionSet set)
	{
		List<int> chainReactions = new List<int> ();
		for (int i = 0; i < toAward.Count; i++) {
			GameTile t = Globals.Grid.GetGameTileAt (toAward [i].Index);
			if (t == null || t.Locked) {
				continue;
			}
			if(!toBoost.Contains(toAward[i].Index))
			{
				t.Lock ();
				t.CollectLetter ();
				MatchAward ma = toAward [i];
				set.AddAction (new TileRemoveAction (t, () => {
					Game.Instance.CurrentLevel.Board.HandleAwardAction (ma);
				}));
			}
			else
			{
				toBoost.Remove (toAward [i].Index);
				ActionGroup awardActions = Game.Instance.TileActions.CreateGroup ("ProcessMatchesAwardActionsGroup");
				// Any boost other than Horz is handled as vertical.
				if (t.Boost == BoostType.Horz)
					chainReactions.AddRange (GetHorzBoostAndAwardActions (toAward [i].Index, awardActions, toAward [i]));
				else
					chainReactions.AddRange (GetVertBoostAndAwardActions (toAward [i].Index, awardActions, toAward [i]));
				Game.Instance.CurrentLevel.Board.RegisterActiveChainActionCallback (awardActions);
				awardActions.Play ();
			}
		}

		// process actions for all boosts remaining
		for (int i = 0; i < toBoost.Count; i++) {
			// Each remaining boost fires in its own group, played immediately. All their affected
			// indices are gathered and returned for the caller's chain reaction.
			GameTile t = Globals.Grid.GetGameTileAt (toBoost [i]);
			if (t == null || t.Locked || t.Trapped) {
				continue;
			}
			ActionGroup boostActions = Game.Instance.TileActions.CreateGroup ("ProcessMatchesBoostActionsGroup");
			if (t.Boost == BoostType.Horz)
				chainReactions.AddRange (GetHorzBoostActions (toBoost [i], boostActions));
			else
				chainReactions.AddRange (GetVertBoostActions (toBoost [i], boostActions));
			Game.Instance.CurrentLevel.Board.RegisterActiveChainActionCallback (boostActions);
			boostActions.Play ();
		}
		return chainReactions;
	}
	#endregion

	#region Misc

	public static bool ShuffleBoardTiles(ActionGroup ag)
	{
		Dictionary<int, GameTileType> shuffleSet = new Dictionary<int, GameTileType> ();
		List<int> allTiles = Globals.Grid.GetAllColoredIndices (true);
		List<int> trapped = new List<int> ();
		for (int i = 0; i < allTiles.Count; i++) 
		{
			// Trapped tiles are passed separately to GetShuffledTilesList, and the result is read
			// position by position against allTiles.
			if (Globals.Grid.GetGameTileAt (allTiles [i]).Trapped)
				trapped.Add (allTiles [i]);
		}
		List<GameTileType> shuffled = Globals.Board.GetShuffledTilesList (allTiles, trapped);

		// A null result means no shuffle was produced; nothing is queued and false is returned.
		if (shuffled == null)
			return false;
		for (int i = 0; i < allTiles.Count; i++) 
		{
			shuffleSet.Add (allTiles [i], shuffled [i]);
		}

		ActionSet replaceActions = ag.AddActionSetToBack ();
		// Replacements are queued column by column with a 0.15 s step per column, so column 4
		// starts at 0.6 s. Indices not in the shuffle map are left alone.
		for (int i = 0; i < Globals.Grid.Width; i++) 
		{
			List<int> col = Globals.Grid.GetIndicesAtCol (i, -1, false);
			for (int j = 0; j < col.Count; j++) 
			{
				if (shuffleSet.ContainsKey (col [j])) {
					ReplaceTileAction rta = new ReplaceTileAction (col [j], shuffleSet [col [j]], null, (float)i * 0.15f);
					replaceActions.AddAction (rta);
				}
			}
		}
		return true;

	}

	public static void GetHintActions(GameTile t1, GameTile t2, ActionSet set)
	{
		set.AddAction (new TileHintAction (t1, t2));
	}

	public static void GetSinkableActions(List<int> sinkables, ActionSet actionSet)
	{
		// Each sinkable is locked and has its letter collected before its sink action is queued.
		for(int i = 0; i < sinkables.Count; i++)
		{
			GameTile gt = Globals.Grid.GetGameTileAt (sinkables [i]);
			gt.Lock ();
			gt.CollectLetter ();
			TileSinkAction tileSinkAction = new TileSinkAction (gt);
			actionSet.AddAction (tileSinkAction);
		}
	}

	public static void GetCactusBloomAcitons(List<int> cactusBlooms, ActionSet actionSet)
	{
		for(int i = 0; i < cactusBlooms.Count; i++)
		{
			GameTile gt = Globals.Grid.GetGameTileAt (cactusBlooms [i]);
			gt.Lock ();
			gt.CollectLetter ();
			CactusBloomAction tileSinkAction = new CactusBloomAction (gt);
			actionSet.AddAction (tileSinkAction);
		}
	}

	public static void GetSingleCactusBloomAction(int cactus, ActionGroup actionGroup)
	{
		// Single-tile form of GetCactusBloomAcitons, placed in a new set of the given group.
		ActionSet actionSet = actionGroup.AddActionSet ();
		GameTile gt = Globals.Grid.GetGameTileAt (cactus);
		gt.Lock ();
		gt.CollectLetter ();
		CactusBloomAction tileSinkAction = new CactusBloomAction (gt);
		actionSet.AddAction (tileSinkAction);
	}

	public static void RunBurstAllBoostsActions(List<GameTile> boosts, System.Action endAction)
	{
		// The pending counter restarts at zero. Each boost gets its own group, played immediately,
		// whose first set waits i × 0.5 s, so the third boost starts after 1 s.
		pendingBoostCount = 0;
		for (int i = 0; i < boosts.Count; i++) 
		{
			ActionGroup boostGroup = Game.Instance.TileActions.CreateGroup ("BoostBurst");
			ActionSet delaySet = boostGroup.AddActionSet ();
			delaySet.AddAction (new SpecialAction (SpecialAction.Type.Wait, (float)i * 0.5f));
			// Boost kinds not listed get only the wait, yet they are still counted as pending.
			switch (boosts [i].Boost) 
			{
			case BoostType.ColorPurge:
				GameTileType target = Globals.Grid.GetMostPrevelantBoostableGameTileType ();
				GetColorPurgeActions (boosts [i], target, boostGroup);
				break;
			case BoostType.Cross:
				GetNeutralLineClearActions (boosts [i].Index, boostGroup);
				break;
			case BoostType.Bomb:
				GetBombActions (boosts [i].Index, boostGroup, 1);
				break;
			case BoostType.Horz:
				GetHorzBoostActions (boosts [i].Index, boostGroup);
				break;
			case BoostType.Vert:
				GetVertBoostActions (boosts [i].Index, boostGroup);
				break;
			case BoostType.VShape:
				GetStaticCactusBreakActions (boosts [i].Index, boostGroup, true);
				break;
			}
			RegisterAllBoostBurst (boostGroup, endAction);
			boostGroup.Play ();
		}
	}

	/// <summary>
	/// Number of burst groups still running, shared by every group registered through
	/// RegisterAllBoostBurst.
	/// </summary>
	private static int pendingBoostCount = 0;

	/// <summary>
	/// Each registered group increments the counter and decrements it in its completion callback.
	/// The group that brings it to zero runs endAction after 0.25 s, when one is given, and starts
	/// a cascade.
	/// </summary>
	public static void RegisterAllBoostBurst(ActionGroup group, System.Action endAction)
	{
		pendingBoostCount++;
		group.AddCallback (() => {
			pendingBoostCount--;
			if(pendingBoostCount == 0)
			{
				if(endAction != null)
				{
					Wait.For(0.25f, () => {
						endAction();
					});
				}
				CascadeUtil.CascadeTiles ();
			}
		});
	}

	public static int PlaceRemainingMoveRewardAction(int targetIndex, ActionGroup group)
	{
		GameTile targetTile = Globals.Grid.GetGameTileAt (targetIndex);
		targetTile.Lock ();
		ActionSet replaceSet = group.AddActionSetToBack ();

		// Random.Range(0, 3) yields 0, 1 or 2: a Cross line clear, a Bomb box, or a horizontal
		// line boost that keeps the tile's color.
		int boostRoll = Random.Range (0, 3);
		if (boostRoll == 0) {
			replaceSet.AddAction (new ReplaceTileAction (targetIndex, GameTileType.LineClear, BoostType.Cross, null));
		} else if (boostRoll == 1) {
			replaceSet.AddAction (new ReplaceTileAction (targetIndex, GameTileType.Box, BoostType.Bomb, null));
		} else if (boostRoll == 2) {
			replaceSet.AddAction (new ReplaceTileAction (targetIndex, targetTile.Type, BoostType.Horz, null));
		} else {
			replaceSet.AddAction (new ReplaceTileAction (targetIndex, targetTile.Type, BoostType.Vert, null));
		}
		ActionSet delaySet = group.AddActionSetToBack ();
		delaySet.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));
		return targetIndex;
	}

	public static void GetBurstABoostActions(GameTile gt, ActionGroup group)
	{
		int index = gt.Index;
		// Same dispatch as RunBurstAllBoostsActions, but with no delay and no pending count; other
		// boost kinds queue nothing.
		switch (gt.Boost) 
		{
		case BoostType.ColorPurge:
			GameTileType target = Globals.Grid.GetMostPrevelantBoostableGameTileType ();
			GetColorPurgeActions (gt, target, group);
			break;
		case BoostType.Cross:
			GetNeutralLineClearActions (index, group);
			break;
		case BoostType.Bomb:
			GetBombActions (index, group, 1);
			break;
		case BoostType.Horz:
			GetHorzBoostActions (index, group);
			break;
		case BoostType.Vert:
			GetVertBoostActions (index, group);
			break;
		}
	}

	public static void GetMoveRewardFallActions(GameTile tile, ActionGroup group)
	{
		ActionSet starFallActions = group.AddActionSetToBack ();
		// The target is locked before the end-of-star-fall animation is queued on it.
		tile.Lock ();
		TileAction boostAction = new TileAction (tile, tile.Index, ActionType.EndStarFall, tile.Index, "bounce Star Fall Target", 0f, null, null);
		starFallActions.AddAction (boostAction);
	}

	public static void GetBlossomCollectActions(GameTile tile, ActionGroup actionGroup)
	{
		ActionSet blossomActions = actionGroup.AddActionSet ();
		blossomActions.AddAction (new BlossomCollectAction (tile));
	}

	public static void GetBlossomBreakActions(GameTile tile, ActionGroup actionGroup)
	{
		ActionSet blossomActions = actionGroup.AddActionSet ();
		blossomActions.AddAction (new BlossomBreakAction (tile));
	}

	public static List<GameTile> GetFallingCactusBreakActions(int cactusIndex, ActionGroup actionGroup, bool quick = false)
	{
		List<GameTile> allNewCacti = new List<GameTile> ();
		ActionSet cactusActions = actionGroup.AddActionSetToBack ();
		GameTile cactus = Globals.Board.Grid.GetGameTileAt (cactusIndex);
		// Break, hit and a 0.3 s wait are each appended to the back, so they run in that order;
		// quick is passed to both cactus actions.
		cactusActions.AddAction (new CactusBreakAction (cactus, quick));
		ActionSet hitActions = actionGroup.AddActionSetToBack ();
		hitActions.AddAction (new CactusHitAction (cactus.Index, quick));
		ActionSet comboDelay = actionGroup.AddActionSetToBack ();
		comboDelay.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.3f));
		return allNewCacti;
	}

	public static List<int> GetStaticCactusBreakActions(int cactusIndex, ActionGroup actionGroup, bool quick)
	{
		// The V pattern is filtered before the break action is queued. The break is queued even
		// when nothing remains, while the ripple and the 0.5 s wait are queued only when something
		// does.
		List<int> vPattern = Globals.Grid.GetVPattern (cactusIndex);
		vPattern = Globals.Board.NullOrLockedFilter (vPattern);

		ActionSet cactusActions = actionGroup.AddActionSetToBack ();
		GameTile cactus = Globals.Board.Grid.GetGameTileAt (cactusIndex);
		cactusActions.AddAction (new CactusBreakAction (cactus, quick));

		if (vPattern.Count == 0)
			return vPattern;
		ActionSet combo = actionGroup.AddActionSetToBack ();
		// The ripple starts at the cactus, 0.2 s initial plus 0.075 s per step, and the count
		// equals the filtered size.
		RemoveBoostedTilesSequentially (vPattern, combo, BoostType.VShape, GameTileType.Cactus, cactusIndex, vPattern.Count, 0.2f, 0.075f);
		ActionSet delay = actionGroup.AddActionSetToBack ();
		delay.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));
		return vPattern;
	}

	public static void GetVirusReplaceActions(GameTile toRemove, ActionGroup aGroup)
	{
		ReplaceTileAction rta = new ReplaceTileAction (Globals.Grid.GetIndexAt (toRemove), ReplaceTileAction.Type.Virus);
		ActionSet ags = aGroup.AddActionSet ();
		ags.AddAction (rta);
	}

	public static List<int> GetConsumerRewardActions(ConsumerObstacle obstacle, ActionGroup group)
	{
		int index = obstacle.Index;

		// The wildflower removal is queued first. Adjacent tiles are then cleared as a Cross boost
		// centered on the obstacle, with the count taken before filtering.
		ActionSet wildFlowerActions = group.AddActionSetToBack ();
		WildFlowerRemoveAction wra = new WildFlowerRemoveAction (obstacle);
		wildFlowerActions.AddAction (wra);

		List<int> affected = Globals.Grid.GetIndicesAdjacent (index);
		ActionSet removeActions = group.AddActionSetToBack ();
		int count = affected.Count;
		affected = Globals.Board.NullOrLockedFilter (affected);
		RemoveBoostedTiles (affected, removeActions, BoostType.Cross, GameTileType.None, index, count);
		return affected;
	}

	/// <summary>
	/// Builds the same sequence as GetConsumerRewardActions.
	/// </summary>
	public static List<int> GetConsumerRewardAndRemoveActions(ConsumerObstacle obstacle, ActionGroup group)
	{
		int index = obstacle.Index;

		ActionSet wildFlowerActions = group.AddActionSetToBack ();
		WildFlowerRemoveAction wra = new WildFlowerRemoveAction (obstacle);
		wildFlowerActions.AddAction (wra);

		List<int> affected = Globals.Grid.GetIndicesAdjacent (index);
		ActionSet removeActions = group.AddActionSetToBack ();
		int count = affected.Count;
		affected = Globals.Board.NullOrLockedFilter (affected);
		RemoveBoostedTiles (affected, removeActions, BoostType.Cross, GameTileType.None, index, count);
		return affected;
	}

	public static void GetLetterPlaceActions(List<int> targets, ActionGroup group)
	{
		for (int i = 0; i < targets.Count; i++) 
		{
			GameTile t = Globals.Grid.GetGameTileAt (targets [i]);
			// Each target gets its own set appended to the back, so placements run one after
			// another.
			ActionSet ags = group.AddActionSetToBack ();
			PlaceSolveLetterAction psa = new PlaceSolveLetterAction (t);
			ags.AddAction (psa);
		}
	}

	public static void GetTileBreakPowerActions(int index, ActionGroup group)
	{
		GameTile t = Globals.Grid.GetGameTileAt (index);
		// Missing or locked tiles are left alone; otherwise the tile is removed and takes one
		// layer of direct damage in the same set.
		if (t == null || t.Locked)
			return;
		
		ActionSet ags = group.AddActionSetToBack ();
		t.Lock ();
		t.CollectLetter ();
		ags.AddAction (new TileRemoveAction (t, null));
		Globals.Grid.ApplyDamage (index, DamageType.Direct, GameTileType.None, 1, ags);
	}

	public static void GetTileBreakPowerSpecialEffect(int index, ActionGroup group)
	{
		Vector3 pos = Globals.Grid.GetPositionOf (index);
		// The lightning effect is moved to the tile's position after it is created and destroyed
		// after 3 s.
		GameObject lightning = ResourceManager.Create ("FX_lightningStrike");
		lightning.transform.position = pos;
		Wait.For (3f, () => {
			Object.Destroy(lightning);
		});
	}

	public static void GetStarFallActions(GameTile tile, float delay, ActionGroup group)
	{
		ActionSet starFallActions = group.AddActionSetToBack ();
		TileAction boostAction = new TileAction (tile, tile.Index, ActionType.StarFall, tile.Index, "bounce Star Fall Target", 0f, null, null);
		starFallActions.AddAction (boostAction);
		ActionSet coloringActions = group.AddActionSetToBack ();

		// Every colored neighbour is recolored to the falling tile's type after the star fall
		// action, and delay is appended as a final wait.
		List<int> candidates = Globals.Grid.GetColoredIndicesAdjacent (tile.Index);
		for (int i = 0; i < candidates.Count; i++) {
			GameTile t = Globals.Grid.GetGameTileAt (candidates [i]);
			ReplaceTileAction rta = new ReplaceTileAction (t.Index, tile.Type, null, 0f);
			coloringActions.AddAction (rta);
		}
		ActionSet delayActions = group.AddActionSetToBack ();
		delayActions.AddAction (new SpecialAction (SpecialAction.Type.Wait, delay));
	}

	public static void GetFlowerFallActions(GameTile tile, float delay, ActionGroup group, GameTileType type, BoostType boostType)
	{
		ActionSet starFallActions = group.AddActionSetToBack ();
		TileAction boostAction = new TileAction (tile, tile.Index, ActionType.StarFall, tile.Index, "bounce Star Fall Target", 0f, null, null);
		starFallActions.AddAction (boostAction);
		ActionSet coloringActions = group.AddActionSetToBack ();

		// Unlike GetStarFallActions, only the tile itself is replaced, using the given type and
		// boost.
		GameTile t = Globals.Grid.GetGameTileAt (tile.Index);
		ReplaceTileAction rta = new ReplaceTileAction (t.Index, type, boostType, null);
		coloringActions.AddAction (rta);
		ActionSet delayActions = group.AddActionSetToBack ();
		delayActions.AddAction (new SpecialAction (SpecialAction.Type.Wait, delay));
	}

	public static void GetDragRemovalActions(List<int> remove, ActionGroup group, BaseGamePowerup power)
	{
		ActionSet removeActions = group.AddActionSetToBack ();
		// remove[0] serves as the center, so the list must not be empty. PowerDrag uses WaterDrag,
		// which makes RemoveBoostedTiles pick splash removals and Direct damage; other power-ups
		// use Normal.
		if(power.Type == PowerUpType.PowerDrag)
		{
			RemoveBoostedTiles (remove, removeActions, BoostType.WaterDrag, GameTileType.None, remove[0], remove.Count);
		}
		else
		{
			RemoveBoostedTiles (remove, removeActions, BoostType.Normal, GameTileType.None, remove[0], remove.Count);
		}
		// The power-up finishes its highlight and completes from the removal set's callback.
		removeActions.AddCallback (() => {
			power.FinishHighlight();
			power.Complete ();
		});
		ActionSet delay = group.AddActionSetToBack ();
		delay.AddAction (new SpecialAction (SpecialAction.Type.Wait, 0.5f));
	}
	#endregion

	#region Helper Functions
	/// <summary>
	/// Apply damage, make specialized removal, and send the boost signal
	/// </summary>
	/// <param name="boosted">Boosted.</param>
	/// <param name="set">Set.</param>
	/// <param name="type">Boost type.</param>
	/// <param name="boostColor">Boost color.</param>
	/// <param name="centerIndex">Center index.</param>
	/// <param name="fullCount">Full count.</param>
	private static void RemoveBoostedTiles(List<int> boosted, ActionSet set, BoostType type, GameTileType boostColor, int centerIndex, int fullCount)
	{
		// Holds list positions of tiles to drop from the result: missing, locked, not
		// boost-breakable or trapped.
		List<int> toRemoveFromBoosted = new List<int> ();
		for (int i = 0; i < boosted.Count; i++) 
		{
			GameTile t = Globals.Board.Grid.GetGameTileAt (boosted [i]);
			if (t == null || t.Locked || !Game.Instance.Tiles.IsBoostBreakable (t.Type) || t.Trapped) 
			{
				toRemoveFromBoosted.Add (i);
				continue;
			}
			// Tiles are locked even when boosted. Boosted tiles get no remove action, which leaves
			// their own boost for a chain reaction to fire.
			t.Lock();
			if (t.Boost != BoostType.Normal && t.Boost != BoostType.Letter)
				continue;
			if (type == BoostType.WaterDrag) {
				set.AddAction (new TileSplashRemoveAction (t));
			} else {
				set.AddAction (new TileRemoveAction (t, null));
			}
		}
		if (type == BoostType.WaterDrag) {
			// Damage is applied to the unpruned list.
			Globals.Board.ApplyBulkDamage (boosted, DamageType.Direct, boostColor, set);
		} else {
			Globals.Board.ApplyBulkDamage (boosted, DamageType.Boost, boostColor, set);
		}
		// Pruned back to front so earlier positions stay valid. The caller's list is changed in
		// place, and the Boost action carries it together with fullCount.
		for (int i = toRemoveFromBoosted.Count - 1; i >= 0; i--) 
		{
			boosted.RemoveAt (toRemoveFromBoosted [i]);
		}
		set.AddAction (new SpecialAction (SpecialAction.Type.Boost, new Boost(boosted, centerIndex, type, fullCount)));
	}

	private static void RemoveBoostedTilesSequentially(List<int> boosted, ActionSet set, BoostType type, GameTileType boostColor, int centerIndex, int fullCount, float initialDelay, float incrementalDelay)
	{
		List<int> toRemoveFromBoosted = new List<int> ();
		for (int i = 0; i < boosted.Count; i++) 
		{	
			GameTile t = Globals.Board.Grid.GetGameTileAt (boosted [i]);
			int boostedIndex = boosted [i];
			// Every index gets a timed BoostDamageAction, removable or not. The delay is
			// initialDelay + (d − 1) × incrementalDelay; with 0.3 and 0.12, a neighbour at d = 1
			// waits 0.3 s and d = 4 waits 0.66 s.
			int distance = Globals.Grid.GetOrthogonalDistanceBetween (centerIndex, boostedIndex);
			float damageDelay = initialDelay+((float)(distance - 1) * incrementalDelay);
			set.AddAction (new TileAction (boostedIndex, ActionType.BoostDamageAction, damageDelay, null, null));
			if (t == null || t.Locked || !Game.Instance.Tiles.IsBoostBreakable (t.Type) || t.Trapped) 
			{
				toRemoveFromBoosted.Add (i);
				continue;
			}
			t.Lock();
			if (t.Boost != BoostType.Normal && t.Boost != BoostType.Letter)
				continue;
			// Removable plain tiles vanish at the same delay as their damage action.
			set.AddAction (new TileQuickRemoveAction (t, damageDelay));
		}
		for (int i = toRemoveFromBoosted.Count - 1; i >= 0; i--) 
		{
			boosted.RemoveAt (toRemoveFromBoosted [i]);
		}
		set.AddAction (new SpecialAction (SpecialAction.Type.Boost, new Boost(boosted, centerIndex, type, fullCount)));
	}

	private static void RemoveBombComboWithDistanceDelay(List<int> boosted, ActionSet set, int centerIndex, int fullCount, float initialDelay, float incrementalDelay)
	{
		List<int> toRemoveFromBoosted = new List<int> ();
		Vector3 originPosition = Globals.Grid.GetPositionOf (centerIndex);
		// World distance is multiplied by 1 / InnerGridScale. With initial 0 and step 0.18, a tile
		// two scaled units away waits 0.36 s.
		float scaleFactor = 1f / Game.Instance.InnerGridScale;
		for (int i = 0; i < boosted.Count; i++) 
		{	
			GameTile t = Globals.Board.Grid.GetGameTileAt (boosted [i]);
			int boostedIndex = boosted [i];
			float dist = Vector2.Distance(originPosition, Globals.Grid.GetPositionOf(boosted[i])) * scaleFactor;
			float damageDelay = initialDelay+((float)(dist) * incrementalDelay);
			set.AddAction (new TileAction (boostedIndex, ActionType.BoostDamageAction, damageDelay, null, null));
			if (t == null || t.Locked || !Game.Instance.Tiles.IsBoostBreakable (t.Type) || t.Trapped) 
			{
				toRemoveFromBoosted.Add (i);
				continue;
			}
			// Here the boost check comes before locking, so boosted tiles in the blast stay
			// unlocked, unlike in the other two removal helpers.
			if (t.Boost != BoostType.Normal && t.Boost != BoostType.Letter)
				continue;
			t.Lock();
			set.AddAction (new TileSwellRemoveAction (t, damageDelay));
		}
		for (int i = toRemoveFromBoosted.Count - 1; i >= 0; i--) 
		{
			boosted.RemoveAt (toRemoveFromBoosted [i]);
		}
		set.AddAction (new SpecialAction (SpecialAction.Type.Boost, new Boost(boosted, centerIndex, BoostType.Bomb, fullCount)));
	}

	private static void UseBoost(ActionSet set, GameTile t1, GameTile t2 = null)
	{
		// Consumes the boost tile, and t2 when it is given. Each is locked and marked BoostUsed,
		// which GetChainReactionActions checks before firing a boost. Each also takes one layer of
		// direct damage of its own type into set.
		t1.Lock ();
		t1.BoostUsed = true;
		Globals.Board.Grid.ApplyDamage (t1.Index, DamageType.Direct, t1.Type, 1, set);
		if (t2 != null) 
		{
			t2.Lock ();
			t2.BoostUsed = true;
			Globals.Board.Grid.ApplyDamage (t2.Index, DamageType.Direct, t2.Type, 1, set);
		}
	}
	#endregion
}
