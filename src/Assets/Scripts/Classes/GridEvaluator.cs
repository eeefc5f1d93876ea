/*
 * Finds tile matches on the current level's grid and lists the swaps that could make new ones, all
 * through static shared state. Cells are queued in Dirty by MarkDirty. EvaluateGrid drains that
 * queue: it flood-fills each cell into a group of same-type orthogonal neighbours, splits the
 * group into row and column runs, joins crossing runs into L and T shapes, and hands the resulting
 * MatchGroup to the board. PlayerInitiatedIndex1 and 2 should be set before EvaluateGrid so that
 * the swapped cells become bonus spots, and EvaluateGrid resets them afterwards.
 * EvaluateAllPossibleMoves separately rebuilds PossibleMoves, which HintManager reads.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
public static class GridEvaluator
{
	/// <summary>
	/// Grid indices of the two swapped cells. GetMatchFromLineGroup uses whichever one lies in a
	/// run of 4 or 5 as that run's bonus index. A negative value never equals a grid index, so it
	/// means no cell.
	/// </summary>
	public static int PlayerInitiatedIndex1; //these are for priority matches.
	public static int PlayerInitiatedIndex2;
	
	/// <summary>
	/// Read through on every access, so it follows whichever level is current.
	/// </summary>
	public static Grid GameGrid{
		get{return Game.Instance.CurrentLevel.Board.Grid;}
	}
	
	/// <summary>
	/// Cells still waiting to be checked. MarkDirty adds a cell only if it is not already queued,
	/// and the flood fill removes every cell it reaches.
	/// </summary>
	public static List<int> Dirty = new List<int>();
	/// <summary>
	/// Scratch state for CountPossibleMatches: the ids of matches already recorded, and the line
	/// matches found through one cell, keyed by type.
	/// </summary>
	private static List<int> MatchIds = new List<int>();
	private static Dictionary<MatchType, Match> MatchesAtIndex = new Dictionary<MatchType, Match>();
	public static int TotalEvaluates = 0;
	
	/// <summary>
	/// Cleared at the start of EvaluateAllPossibleMoves and refilled with both special swaps and
	/// line-making swaps.
	/// </summary>
	private static List<PotentialMatch> mPossibleMoves = new List<PotentialMatch>();
	private static List<Match> Matches = new List<Match>();
	public static List<PotentialMatch> PossibleMoves{
		get{ return mPossibleMoves;}
	}
	
	//get every Dirty index and evaluate
	public static bool EvaluateGrid(){
		Matches.Clear();
		TotalEvaluates++;
		int matchesDone = 0;
		Matches.Clear();
		MatchIds.Clear();
		List<int> NotEvaluated = new List<int>();
		// Each pass removes Dirty[0]. A locked cell moves to NotEvaluated. An unlocked one is
		// removed by the flood fill inside Evaluate, together with every connected cell it
		// reaches, so the loop ends.
		while(Dirty.Count > 0){
			if(GameGrid.IsUnlocked(Dirty[0], true)){
				matchesDone += Evaluate(Dirty[0], false);
			}
			else{
				NotEvaluated.Add(Dirty[0]);
				Dirty.RemoveAt(0);
			}
		}
		// Locked cells go back on the queue, to be tried by a later evaluation.
		Dirty.AddRange(NotEvaluated);
		//reset "special" index :
		PlayerInitiatedIndex1 = -1;
		// Both values are negative, so no run can contain them until the next swap sets them.
		PlayerInitiatedIndex2 = -2;
		
		Signal.Send(SigType.EvaluationComplete);
		// True when any group produced at least one match, shape matches included.
		return matchesDone > 0;
	}
	
	//Evaluate for groups of orthogonally connected tiles first, then look within that group for matches.
	//if that group matches, then store all matches in a match group and pass to the level.
	public static int Evaluate(int index, bool clearMatchIds){
		List<int> orthogonalList = new List<int>();
		List<int> TBChecked = new List<int>();
		// TBChecked is the flood-fill frontier, seeded with the start cell. orthogonalList
		// collects every connected cell of the same evaluator type.
		TBChecked.Add(index);
		FindOrthogonallyConnectedIndices(index, orthogonalList, TBChecked, GameGrid.GetTypeForGridEvaluator(index), 0);
		
		// Fewer than three connected cells cannot hold a line of three, so no run search is made.
		if(orthogonalList.Count < 3){
			return 0;
		}
		else{
		
		return FindMatchesInOrthogonalGroup(orthogonalList, clearMatchIds);
		
		}
	}
	
	/// <summary>
	/// Recursive flood fill. Each call moves index from the frontier to checkedList, drops it from
	/// Dirty, queues each same-type neighbour not yet seen, and then recurses on the frontier's
	/// first entry. A None type stops after the start cell, so an empty cell forms a one-cell
	/// group. Recursion stops after 80 steps; any cells left in the frontier are not visited, and a
	/// message is logged.
	/// </summary>
	public static void FindOrthogonallyConnectedIndices( int index, List<int> checkedList, List<int> toCheck, GameTileType type, int count){
		toCheck.Remove(index);
		checkedList.Add(index);
		Dirty.Remove(index);	//It is being checked, we no longer need to check for it.
		if(type == GameTileType.None) return;
		List<int> temp = new List<int>();
		// The four neighbours one step away along each axis. A result below zero fails the test
		// below and is skipped.
		temp.Add(GameGrid.GetIndexRelativeTo(index, new Direction(0, -1)));
		temp.Add(GameGrid.GetIndexRelativeTo(index, new Direction(-1,0)));
		temp.Add(GameGrid.GetIndexRelativeTo(index, new Direction(1,0)));
		temp.Add(GameGrid.GetIndexRelativeTo(index, new Direction(0,1)));
		for(int z = 0; z < temp.Count; z++)
		{
			if(temp[z] >=0 &&
			   GameGrid.GetTypeForGridEvaluator(temp[z]) == type &&
			   !checkedList.Contains(temp[z]) &&
			   !toCheck.Contains(temp[z])					){
				toCheck.Add(temp[z]);
			}
		}
		
		if (toCheck.Count > 0 && count < 80)
		{
			count++;
			FindOrthogonallyConnectedIndices(toCheck[0], checkedList, toCheck, type, count);
		}
		else if (count >= 80)
		{
			Logger.Log("FindOrthogonallyConnectedIndices Stuck in Loop", 3, LogTag.Default);
		}
	}
	
	//orthGroup is passed to the game and animated for matching as a unit. 
	public static int FindMatchesInOrthogonalGroup(List<int> orthGroup, bool clearMatchIds){
		int W = GameGrid.Width;
		int H = GameGrid.Height;
		List<int> LineGroup = new List<int>();
		List<Match> discoveredMatches = new List<Match>();
		GameTileType gameTileType = GameGrid.GetTypeForGridEvaluator(orthGroup[0]);
		//Walk each Column
		for(int col = 0; col < W; col++){
			// i steps by W, so it visits this column's cells in increasing index order; for
			// example, with W = 5, column 1 visits 1, 6, 11 and 16. A cell outside the group ends
			// the current run.
			for(int i = col; i < (W*H); i += W){
				if(orthGroup.Contains(i)){
					LineGroup.Add(i);
				}
				else{ //we can check this LineGroup for matches
					Match potentialMatch = GetMatchFromLineGroup(LineGroup, true);
					if(potentialMatch != null){
						discoveredMatches.Add(potentialMatch);
					}
					LineGroup.Clear();
				}
			}
			// Flushes a run that reaches the column's last cell, since no outside cell followed it
			// to end it.
			Match potentialMatch2 = GetMatchFromLineGroup(LineGroup, true);
			if(potentialMatch2 != null && !discoveredMatches.Contains(potentialMatch2)){
				discoveredMatches.Add(potentialMatch2);
			}
			LineGroup.Clear();
		}
		
		//this second set of indices is ordered differently.  In how it is created, we need to reorder and check for duplicates when we add that match.
		for(int row = 0; row < H; row ++){
			// Visits row*W up to row*W+W-1. Clearing LineGroup at the end of each row keeps a run
			// from wrapping onto the next row.
			for(int i = (row * W); i < (row+1) * W; i ++){
				if(orthGroup.Contains(i)){
					LineGroup.Add(i);
				}
				else{ //check this LineGroup for matches
					Match potentialMatch = GetMatchFromLineGroup(LineGroup, false);
					if(potentialMatch != null){
						discoveredMatches.Add(potentialMatch);
					}
					LineGroup.Clear();
				}
			}
			Match potentialMatch2 = GetMatchFromLineGroup(LineGroup, false);
			if(potentialMatch2 != null && !discoveredMatches.Contains(potentialMatch2)){
				discoveredMatches.Add(potentialMatch2);
			}
			LineGroup.Clear();
		}

		if(discoveredMatches.Count == 0){
			return 0;
		}

		// Shape matches are appended to discoveredMatches here, so they are counted and awarded
		// like line matches. The filter that follows drops any group cell that no match lists,
		// such as a same-type cell touching a line of three sideways, before the group's indices
		// are copied into the MatchGroup.
		CombineLineMatches(discoveredMatches, orthGroup);
		
		//since some indices were used up in the above steps we need to check and make sure the remaining indices are still valid.
		FilterOrthogonalGroup(discoveredMatches, orthGroup);
		
		//setup match group
		MatchGroup mg = new MatchGroup();
		mg.Type = gameTileType;
		for(int i = 0; i < discoveredMatches.Count; i++){
			// The group is marked as player-made if any of its matches is.
			if(discoveredMatches[i].PlayerMatch && !mg.PlayerMatch) mg.PlayerMatch = true;
			Matches.Add(discoveredMatches[i]);
			mg.Matches.Add(discoveredMatches[i]);
			// One award per bonus index, carrying the match type that earned it and the group's
			// tile type.
			for(int b = 0; b < discoveredMatches[i].BonusIndices.Count; b++){
				mg.Awards.Add(new MatchAward(discoveredMatches[i].Type, discoveredMatches[i].BonusIndices[b], gameTileType));
				
			}
		}
		mg.Indices.AddRange(orthGroup);
		
		// Caps the number of awards by group size before the group leaves this class.
		ThrottleBoostAwards(mg);
		
		//We don't add matches to the level because the rest of the game will evaluate for matches created by player input.
		if(!clearMatchIds)
		{
			// Reached only when clearMatchIds is false, as it is from EvaluateGrid. With true, the
			// group is counted and its matches stored, but it is neither added to the board nor
			// signalled.
			Game.Instance.CurrentLevel.Board.AddMatchGroup(mg);
			Signal.Send<MatchGroup>(SigType.MatchGroup, mg);
		}
		
		return discoveredMatches.Count;
	}
	
	/// <summary>
	/// Keeps at most one award for groups under 7 cells, two for 7 to 11 cells, and three for 12 or
	/// more; for example, an 8-cell group with four awards keeps two. With fewer awards than the
	/// cap, all are kept. Each round picks, among the awards not yet picked, the highest value in
	/// Match.MatchValues whose boost type has not been chosen yet. Failing that, it takes the best
	/// value seen by the second branch, so distinct boost types win over repeats.
	/// </summary>
	private static void ThrottleBoostAwards(MatchGroup group)
	{
		int totalIndices = group.Indices.Count;
		int awardCount = 1;
		if(totalIndices >= 12){
			awardCount = 3;
		}
		else if(totalIndices >= 7){
			awardCount = 2;
		}
		
		if(group.Awards.Count < awardCount) return;

		List<int> awardIndices = new List<int>();
		List<BoostType> awardTypes = new List<BoostType>();
		for(int i = 0; i < awardCount; i++)
		{
			int indexWithGreatestType = -1;
			float bestValue = 0;
			BoostType bestBoostType = BoostType.Normal;
			
			int indexWithGreatestValue = -1;
			float bestValue2 = 0;

			for(int z = 0; z < group.Awards.Count; z++)
			{
				if(awardIndices.Contains(z)) continue;
				BoostType current = Match.MatchAwards[group.Awards[z].MatchType];
				float currentval = Match.MatchValues[group.Awards[z].MatchType];
				if(currentval > bestValue && !awardTypes.Contains(current))
				{
					indexWithGreatestType = z;
					bestValue = Match.MatchValues[group.Awards[z].MatchType];
					bestBoostType = Match.MatchAwards[group.Awards[z].MatchType];
				}
				else if(currentval > bestValue2)
				{
					indexWithGreatestValue = z;
					bestValue2 = Match.MatchValues[group.Awards[z].MatchType];
				}
			}
			
			if(indexWithGreatestType != -1)
			{
				awardIndices.Add(indexWithGreatestType);
				awardTypes.Add(bestBoostType);
			}
			else awardIndices.Add(indexWithGreatestValue);
		}
		
		List<MatchAward> newList = new List<MatchAward>();
		
		for(int i = 0; i < awardIndices.Count; i++)
		{
			newList.Add(group.Awards[awardIndices[i]]);
		}
		
		group.Awards.Clear();
		group.Awards.AddRange(newList);
		
	}
	
	/// <summary>
	/// Removes from og every cell that no match lists in its Indices. Positions are gathered first
	/// and removed from the highest down, so the positions still to be removed stay valid during
	/// RemoveAt.
	/// </summary>
	private static void FilterOrthogonalGroup(List<Match> matches, List<int> og){
		List<int> indicesToRemove = new List<int>();
		for(int i = 0; i < og.Count; i++){
			bool isClaimed = false;
			for(int mC = 0; mC < matches.Count; mC++){
				if(matches[mC].Indices.Contains(og[i])){
					isClaimed = true;
				}
			}
			if(!isClaimed){
				indicesToRemove.Add(i);
			}
		}
		//Go backwards in this removal list to keep indices current
		for(int j = indicesToRemove.Count -1; j >= 0; j--){
			og.RemoveAt(indicesToRemove[j]);
		}
	}

	//pass in the matches already discovered, and the OrthogonalGroup.  Check for any index that should create a 'L' or 'T' and add that to the matches  
	public static void CombineLineMatches(List<Match> matches, List<int> og){
		
		// A snapshot of the line matches, so the shape matches appended to matches inside the loop
		// are never taken for crossing runs.
		List<Match> matchClone = new List<Match>();
		matchClone.AddRange(matches);
		List<Match> matchesAtIndex = new List<Match>();
		GameTileType gameTileType = GameGrid.GetTypeForGridEvaluator(og[0]);
		for(int i = 0; i < og.Count; i++){
			matchesAtIndex.Clear();
			int horzIndex = -1;
			for(int mc = 0; mc < matchClone.Count; mc++){
				if(matchClone[mc].Indices.Contains(og[i])){
					// horzIndex records where the non-vertical run sits in matchesAtIndex, for the
					// T test below. Only the first two runs found at a cell are compared.
					if(!matchClone[mc].Vertical){ horzIndex = matchesAtIndex.Count;}
					matchesAtIndex.Add(matchClone[mc]);
				}
			}
			//if this index creates no new combining matches, we can ignore.
			if(matchesAtIndex.Count < 2){
				continue;
			}
			
			//Priority indices are matched through and therefore will create a new match in two axises even for a 3x3 match.
			//since a line combine will happen after this is run, need to clear the line matches priority bonus index info.
			if(matchesAtIndex[0].Indices.Count < 5) matchesAtIndex[0].BonusIndices.Clear();
			// Runs shorter than 5 lose their bonus index at a crossing.
			if(matchesAtIndex[1].Indices.Count < 5) matchesAtIndex[1].BonusIndices.Clear();
			// A cell that is the bonus spot of a run of 5 or more keeps that run's bonus and gets
			// no shape match.
			if(matchesAtIndex[0].BonusIndices.Contains(og[i]) && matchesAtIndex[0].Indices.Count > 4) {
				continue;
			}
			if(matchesAtIndex[1].BonusIndices.Contains(og[i]) && matchesAtIndex[1].Indices.Count > 4) {
				continue;
			}
			
			// Two runs of three that cross at both their middles form a plus shape, which is
			// skipped.
			if(matchesAtIndex[0].Indices.Count == 3 && matchesAtIndex[1].Indices.Count == 3){
				if(!IsIndexOnEdge(matchesAtIndex[0], og[i]) && !IsIndexOnEdge(matchesAtIndex[1], og[i])){continue;}
			}

			List<int> temp = new List<int>();
			// A cell at the end of both runs gives an L; for example, with W = 5, row 10-11-12 and
			// column 12-17-22 meet at 12, an end of each. A cell at the end of only the row run
			// gives HorzT. Otherwise the result is VertT; for example, row 10-11-12 and column
			// 11-16-21 meet at 11, the middle of the row.
			if(IsIndexOnEdge(matchesAtIndex[0], (og[i]))
			   && IsIndexOnEdge(matchesAtIndex[1], (og[i]))){
				
				Match tempMatch = new Match(temp, og[i], MatchType.ShapeL, gameTileType);
				matches.Add(tempMatch);
			}
			else if(IsIndexOnEdge(matchesAtIndex[horzIndex], og[i])){
				Match tempMatch = new Match(temp, og[i], MatchType.HorzT, gameTileType);
				matches.Add(tempMatch);
			}
			else{
				Match tempMatch = new Match(temp, og[i],MatchType.VertT, gameTileType);
				matches.Add(tempMatch);
			}
		}
	}
	
	/// <summary>
	/// Turns one run into a line match by its length. A run of 3 gets no bonus index. Runs of 4 and
	/// 5 use the swapped cell as the bonus if it is in the run, or else the second or middle cell.
	/// Runs of 6 to 9 use fixed positions 2, 4 and 6 as far as their length reaches. Other lengths,
	/// and types that cannot match, give null. For example, the vertical run 3, 8, 13, 18 with no
	/// swapped cell gives Small4Vert with bonus 8.
	/// </summary>
	public static Match GetMatchFromLineGroup(List<int> lineGroup, bool vertical){
		if(lineGroup.Count < 3)
		{
			return null;
		}

		MatchType m;
		GameTileType gameTileType = GameGrid.GetTypeForGridEvaluator(lineGroup[0]);
		List<int> special = new List<int>();
		// If both swapped cells lie in the run, PlayerInitiatedIndex1 wins.
		int priorityIndex = lineGroup.Contains(PlayerInitiatedIndex1) ? PlayerInitiatedIndex1 : 
							lineGroup.Contains(PlayerInitiatedIndex2) ? PlayerInitiatedIndex2 : -1;
		
		if(!Game.Instance.Tiles.IsMatchable(gameTileType)) return null;

		switch(lineGroup.Count){
		case 3:
			m = vertical ? MatchType.Mini3Vert : MatchType.Mini3Horz;
			break;
		case 4:
			m = vertical ? MatchType.Small4Vert : MatchType.Small4Horz;
			special.Add(priorityIndex >= 0 ? priorityIndex : lineGroup[1]);
			break;
		case 5:
			m = vertical ? MatchType.Med5Vert : MatchType.Med5Horz;
			special.Add(priorityIndex >= 0 ? priorityIndex : lineGroup[2]);
			break;
		case 6:
			m = vertical ? MatchType.Arrow6Vert : MatchType.Arrow6Horz;
			special.AddRange(new int[]{lineGroup[2]});
			break;
		case 7:
			m = vertical ? MatchType.DoubleArrow7Vert : MatchType.DoubleArrow7Horz;
			special.AddRange(new int[]{lineGroup[2], lineGroup[4]});
			break;
		case 8:
			m = vertical ? MatchType.DoubleTri8Vert : MatchType.DoubleTri8Horz;
			special.AddRange(new int[]{lineGroup[2], lineGroup[4]});
			break;
		case 9:
			m = vertical ? MatchType.TripleTri9Vert : MatchType.TripleTri9Horz;
			special.AddRange(new int[]{lineGroup[2], lineGroup[4], lineGroup[6]});
			break;
		default:
			m = MatchType.None;
			break;
		}
		if(m == MatchType.None) return null;
		// The last argument marks the match as player-made when a swapped cell is in the run.
		Match potentialMatch = new Match(lineGroup, special, m, gameTileType, (priorityIndex >= 0));
		
		return potentialMatch;
	}
	
	/// <summary>
	/// Relies on Indices being in walk order, so the first and last entries are the ends of the
	/// run.
	/// </summary>
	private static bool IsIndexOnEdge(Match m, int index){
		int root = m.Indices[0];
		int end = m.Indices[m.Indices.Count-1];
		return index == root || index == end;
	}

	/// <summary>
	/// Pass 0 walks from index along the offset (0,1) and then its reverse; pass 1 does the same
	/// from (1,0). Each pass counts same-type cells up to 9 and records a run of 3 or more in
	/// MatchesAtIndex, keyed by type. Item tiles record nothing.
	/// </summary>
	private static void EvaluateForLineMatches( int index, GameTileType tileType){
		if(tileType == GameTileType.Item) return;
		List<int>matchingIndices = new List<int>();
		matchingIndices.Add(index);
		int matchCount = 1;
		Direction direction = new Direction(0,0);
		Direction directionOffset = new Direction(0,1);
		for(int pass = 0; pass < 2; pass++){
			for(int lineType = 0; lineType < 2; lineType++){
				direction = direction.Add(directionOffset);
				while(IsMatch(index, direction, tileType) && matchCount < 9){
					//match found
					matchCount++;
					matchingIndices.Add(Game.Instance.CurrentLevel.Board.Grid.GetIndexRelativeTo(index, direction));
					direction = direction.Add(directionOffset);
				}
				// Restarts from the origin so the reversed offset walks the other side.
				direction = new Direction(0,0);
				directionOffset.Reverse();
			}
			if(matchCount >= 3){
				MatchType m;
				// Runs of 5 or more are all recorded with the 5 type.
				if(pass == 0) m = matchCount >= 5 ? MatchType.Med5Vert : matchCount >= 4 ? MatchType.Small4Vert : MatchType.Mini3Vert;
				else m = matchCount >= 5 ? MatchType.Med5Horz : matchCount >= 4 ? MatchType.Small4Horz : MatchType.Mini3Horz;
				Match match = new Match(matchingIndices, -1, m, tileType);
				if(!MatchIds.Contains(match.Id))
				{
					MatchesAtIndex.Add( m, match );
					MatchIds.Add(match.Id);
				}
			}
			matchingIndices.Clear();
			matchingIndices.Add(index);
			matchCount = 1;
			//second pass is horz
			directionOffset = new Direction(1,0);
		}
	}

	/// <summary>
	/// False for None, for differing types, or when either type cannot be matched.
	/// </summary>
	private static bool MatchTest( GameTileType tileType, GameTileType testType){
		if( tileType == GameTileType.None ) return false;
		if(tileType != testType || !Game.Instance.Tiles.IsMatchable(tileType) || !Game.Instance.Tiles.IsMatchable(testType)) return false; 
		
		return true;
	}
	private static bool IsMatch(int index, Direction dir, GameTileType sourceType){
		int testIndex = Game.Instance.CurrentLevel.Board.Grid.GetIndexRelativeTo(index, dir);
		GameTileType testType = Globals.Grid.GetTypeForGridEvaluator(testIndex);
			
		// The neighbour's type comes first, so a None neighbour never matches.
		return MatchTest(testType, sourceType);
	}

	/// <summary>
	/// Rebuilds PossibleMoves from every playable, unlocked cell on the board. With exitEarly true,
	/// it returns at the first cell that has a move, leaving the list only partly filled.
	/// </summary>
	public static bool EvaluateAllPossibleMoves(bool exitEarly){
		bool foundMatch = false;
		mPossibleMoves.Clear();
		
		for(int i = 0; i < GameGrid.Size; i++){
			if(!GameGrid.IsOnBoard(i) || GameGrid.IsLockedOrBlocked(i) || !GameGrid.IsPlayable(i)) continue;
			if(EvaluateTileForPossibleMoves(i)){
				if(exitEarly) return true;
				foundMatch = true;
			}
		}
		return foundMatch;
	}
	
	private static bool EvaluateTileForPossibleMoves(int index){
		
		if(!GameGrid.IsUnlocked(index, false)) return false;
		bool foundMatch = false;
		GameTileType gameTileType = GameGrid.GetTypeForGridEvaluator(index);

		// A bonus tile with any special swap returns here, without the line-match checks.
		if(Globals.Game.Tiles.IsBonusTile(gameTileType)) 
		{
			if(EvaluateSpecialSwapPossibilities(index, gameTileType)) return true;
		}


		for(int i = 0; i < 4; i++){
			Direction dir = new Direction(i);
			int potentialMove = GameGrid.GetIndexRelativeTo(index, dir);
			if(!GameGrid.IsUnlocked(potentialMove, false)) continue;
			// Swapping with a matchable tile of the same type changes nothing, so that direction
			// is skipped.
			if(MatchTest(GameGrid.GetTypeForGridEvaluator(potentialMove), gameTileType)) continue;
			PotentialMatch pm = EvaluateMoveForPossibleMatch(index, dir, gameTileType);
			if(pm != null){ 
				foundMatch = true;
				PossibleMoves.Add(pm);
			}
		}
		return foundMatch;
	}

	/// <summary>
	/// Treats the tile at index as if it had moved to move and reads the cells around its new spot:
	/// two further along dir, one on each flank, and two out on each side. The resulting flags pick
	/// a shape and its cells. Runs along dir take the type for dir's axis, and side runs take the
	/// type for the other axis. For example, with dir (1,0), if only the two cells beyond move
	/// along dir match, the result is Mini3Horz over move and those two cells.
	/// </summary>
	private static PotentialMatch EvaluateMoveForPossibleMatch(int index, Direction dir, GameTileType type){
		
		int move = GameGrid.GetIndexRelativeTo(index, dir);
		
		bool lineTriple=false, rsTriplet=false, lcTriple=false, leftFlank=false, lineQuad=false, lineQuint=false;
		int fd=0, checkContinue=0;

		int tripletIndex = 0, fourIndex = 0;
		if(MatchTest(type, GameGrid.GetTypeForGridEvaluator(tripletIndex = GameGrid.GetIndexRelativeTo(move, dir)))){
			if(MatchTest(type, GameGrid.GetTypeForGridEvaluator(fourIndex = GameGrid.GetIndexRelativeTo(tripletIndex, dir)))){
				lineTriple = true;
			}
		}
		int left = GameGrid.GetIndexRelativeTo(move, dir.LeftOf);
		GameTileType leftType = GameGrid.GetTypeForGridEvaluator(left);
		int right = GameGrid.GetIndexRelativeTo(move, dir.RightOf);
		GameTileType rightType = GameGrid.GetTypeForGridEvaluator(right);
		
		if(MatchTest(type, leftType)){
			leftFlank = true;
			if(MatchTest(type, rightType)){
				lineQuint = lineQuad = true;
			}
			if(MatchTest(type, GameGrid.GetTypeForGridEvaluator(checkContinue = GameGrid.GetIndexRelativeTo(left, dir.LeftOf)))){
				lcTriple = true;
			}
		}
		if(MatchTest(type, rightType)){
			lineQuad =true;
		
			if(MatchTest(type, GameGrid.GetTypeForGridEvaluator(fd = GameGrid.GetIndexRelativeTo(right, dir.RightOf)))){
				rsTriplet = true;
			}
		}
		
		// A non-zero dir.x means the move runs along x.
		bool isHorzAxis = dir.x!=0;
		PotentialMatch pm = null;
		
		if(lineTriple){
			if(lineQuint){
				pm = new PotentialMatch(index, dir, isHorzAxis ? MatchType.ShapeU : MatchType.ShapeI, type , new List<int>(){move,tripletIndex,fourIndex,left,right});
			}
			else if(lcTriple){
				pm = new PotentialMatch(index, dir, MatchType.ShapeL, type , new List<int>(){move,tripletIndex,fourIndex,left,checkContinue});
			}
			else if(rsTriplet){
				pm = new PotentialMatch(index, dir, MatchType.ShapeL, type , new List<int>(){move,tripletIndex,fourIndex,right,fd});
			}
			else{
				pm = new PotentialMatch(index, dir, isHorzAxis ? MatchType.Mini3Horz : MatchType.Mini3Vert, type , new List<int>(){move,tripletIndex,fourIndex});
			}
		}
		else if(lcTriple){
			if(rsTriplet){
				pm = new PotentialMatch(index, dir, isHorzAxis ? MatchType.Med5Vert : MatchType.Med5Horz, type, new List<int>(){move,left,checkContinue,right,fd});
			}
			else if(lineQuad){
				pm = new PotentialMatch(index, dir, isHorzAxis ? MatchType.Small4Vert : MatchType.Small4Horz, type, new List<int>(){move,left,checkContinue,right});
			}
			else{
				pm = new PotentialMatch(index, dir, isHorzAxis ? MatchType.Mini3Vert : MatchType.Mini3Horz, type, new List<int>(){move,left,checkContinue});
			}
		}
		else if(rsTriplet){
			if(leftFlank){
				pm = new PotentialMatch(index, dir, isHorzAxis ? MatchType.Small4Vert : MatchType.Small4Horz, type, new List<int>(){move,right,fd,left});
			}
			else{
				pm = new PotentialMatch(index, dir, isHorzAxis ? MatchType.Mini3Vert : MatchType.Mini3Horz, type, new List<int>(){move,right,fd});
			}

		}
		else if(leftFlank && lineQuad){
			pm = new PotentialMatch(index, dir, isHorzAxis ? MatchType.Mini3Vert : MatchType.Mini3Horz, type, new List<int>(){move,left,right});
		}
		return pm;
	}
	
	/// <summary>
	/// Adds a Special move for each playable, unblocked neighbour of a bonus tile, listing the
	/// cells it would hit. For Box, these are the neighbour and the cells around it; for LineClear,
	/// the cross through the source. For any other type, they are every cell of the tile's own
	/// colour, provided the neighbour's tile can move or match.
	/// </summary>
	private static bool EvaluateSpecialSwapPossibilities(int source, GameTileType type)
	{
		// Types that can neither move without a match nor match have no special swap.
		if(!Game.Instance.Tiles.IsMoveWithoutMatch(type) && !Game.Instance.Tiles.IsMatchable(type)) return false;

		bool foundPossibilitiy = false;
		for(int i = 0; i < 4; i++)
		{
			Direction dir = new Direction(i);
			int testIndex = GameGrid.GetIndexRelativeTo(source, dir);
			if(!GameGrid.IsPlayable(testIndex) || GameGrid.IsLockedOrBlocked(testIndex)) continue;

			MatchType mType = MatchType.Special;
			List<int> matchedIndices = new List<int>();
			//Box bomb
			if(type == GameTileType.Box)
			{
				matchedIndices = GameGrid.GetIndicesSurrounding(testIndex, 1, false);
				matchedIndices.Add(testIndex);
			}
			//Line Clear Bomb
			else if(type == GameTileType.LineClear)
			{
				matchedIndices = GameGrid.GetIndicesAtCross(source);
			}
			else
			{
				GameTile swapTile = GameGrid.GetGameTileAt(testIndex);
				if(!Game.Instance.Tiles.IsMoveWithoutMatch(swapTile.Type) && !Game.Instance.Tiles.IsMatchable(swapTile.Type)) continue;
				matchedIndices = GameGrid.GetIndicesOfColor(type, true);
			}
			mPossibleMoves.Add(new PotentialMatch(source, dir, mType, type, matchedIndices));
			foundPossibilitiy = true;
		}
		return foundPossibilitiy;
	}
	
	public static void MarkDirty(int index){
		// Keeps Dirty free of repeats.
		if(!Dirty.Contains(index)) Dirty.Add(index);
	}

	public static void ClearDirty(){
		Dirty.Clear();
	}
	
	public static bool IsIndexDirty(int index){
		return Dirty.Contains(index);
	}
	private static bool PossibleMatchesContains(int source, Direction dir){
		for(int i = 0; i < mPossibleMoves.Count; i++){
			if(mPossibleMoves[i].Source == source && mPossibleMoves[i].Swap.Equals(dir)){
				return true;
			}
		}
		return false;
	}
	//-Debug--
	public static void PrintOrthogonalGroup(List<int> list){
		StringBuilder sb = StringUtils.GetStringBuilder();
		sb.Append("ORTHOGANAL GROUP:\n");
		for(int i = 0; i < list.Count; i++){
			sb.Append(", " + list[i]);
		}
		Logger.Log(sb.ToString(), 2, LogTag.Default);
	}

	public static int CountPossibleMatches(int index){
		// Both scratch collections are cleared first, so earlier calls cannot hide or add matches.
		MatchesAtIndex.Clear();
		MatchIds.Clear();
		GameTileType tileType = Globals.Grid.GetTypeForGridEvaluator(index);
		if(tileType == GameTileType.None) return 0;
		EvaluateForLineMatches(index, tileType);
		
		// At most one match per axis is recorded, so this is 0, 1 or 2.
		int val = MatchesAtIndex.Count;
		MatchesAtIndex.Clear();
		return val;
	}

	/// <summary>
	/// Evaluates moving the tile at move toward to, taking the direction from the grid's difference
	/// between the two cells. An empty cell gives null.
	/// </summary>
	public static PotentialMatch GetPotentialMatchFromMove(int move, int to){
		Direction dir = GameGrid.GetDifferenceBetween(to, move);
		GameTile tile = GameGrid.GetGameTileAt(move);
		if(tile == null) return null;
		GameTileType type = tile.Type;
		PotentialMatch pm = EvaluateMoveForPossibleMatch(move, dir, type);
		return pm;
	}
	
}
