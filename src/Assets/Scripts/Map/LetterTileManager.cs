using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Random = UnityEngine.Random;

public class LetterTileManager
{
    private LevelData mData;
	private string mQuote;

	//DATA/////////////////////////////////
	private Dictionary<DistributionListType, List<LetterType>> mDistributionLists = new Dictionary<DistributionListType, List<LetterType>>();
	private List<LetterType> mReservedLetters = new List<LetterType>();
	private List<LetterType> mUniqueLetters = new List<LetterType>();

	private List<GameTile> mLetterTiles = new List<GameTile>();
	private bool mActive;

	//TRACKING - COUNTS RESET AFTER EVERY QUOTE
	private int mColorMax; //MAXIMUM COLOR LETTERS ALLOWED ON MAP. ALL COLOR LETTERS ARE USEFUL AND GUARENTEED. LEVEL CONSTANT
	private int mColorTally; //KEEP TRACK OF CURRENT NUMBER OF USEFUL COLOR LETTERS
	private int mDropTally; //KEEP TRACK OF MAXIMUM LETTERS AVAILIBLE FROM DROP ITEM.
	private int mStrongTally; //KEEP TRACK OF MAXIMUM LETTERS AVAILIBLE FROM STRONG DROP ITEM.
	private int mFillTally; //KEEP TRACK OF MAXIMUM LETTERS AVAILIBLE FROM COLOR TILE FILL. MAY CHANGE AT ANY TIME DEPENDING ON PLAYER PROGRESSION

	private int mFillMax; //TOTAL NUMBER OF TIMES WE CAN DROP LETTER
	private int mFillLimit;

	//CODE/////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public LetterTileManager() {}
	public int TotalGuarenteedLetterCount { get { return mColorMax; } }

	public void Initialize( LevelData data, PhraseData phrase )
	{
        mData = data;
        mFillLimit = data.GamePlay.FillLimit;

		mQuote = phrase.Phrase;
		GetUniqueLetters( phrase );

		CalculateRequiredLettersCount( data );

		//SAFE CHECK - MAKE SURE GUARENTEED LETTERS IS LOWER THE THE NUMBER OF AVAILIBLE UNIQUE LETTERS.
		if( TotalGuarenteedLetterCount >= mUniqueLetters.Count && Game.Instance.Progress.GetLevelOrder( data.ID ) > 5)
		{
			Logger.Log("Error - This letter gives more letters that the number of Unique letters.", Logger.Level.ERROR);
		}

		PickLetterDistributions( data.ID );
		SaveReservedLetters( data.ID );
        
		mActive = true;
	}

	public void Terminate()
	{
	}

	/// <summary>
	/// Must run after CalculateRequiredLettersCount, because SetLetterReserves reads mColorMax and
	/// mFillMax. Dictionary.Add throws on a key that is already present, so this can only run once
	/// per instance.
	/// </summary>
	private void PickLetterDistributions( long level )
	{
		SetLetterReserves( level );

		//ADD UNIQUE LETTERS TO LIST. REMOVE RESERVED	
		// the fill list can only contain letters from the phrase manager
		List<LetterType> fill_list = new List<LetterType>();

		// we are taking data from the phrase manager and splitting it up into different lists to be given to the color tiles. 
		// we do this so that we can control the logic for filling tiles as the game goes on
		mDistributionLists.Add( DistributionListType.Bad, new List<LetterType>() );
		mDistributionLists.Add( DistributionListType.Strong, new List<LetterType>() );
		mDistributionLists.Add( DistributionListType.Drop, new List<LetterType>() );
		mDistributionLists.Add( DistributionListType.Color, new List<LetterType>() );
		mDistributionLists.Add( DistributionListType.Fill, new List<LetterType>() );

		for( int i = 0; i < Globals.Quote.PlayLetters.Count; i++ )
		{
			LetterType letter = Globals.Quote.PlayLetters[i].Type;

			// Useful letters go to the fill pool unless reserved. Letters that are not useful can
			// only ever come out of Bad.
			if( mUniqueLetters.Contains( letter ) )
			{
				if( !mReservedLetters.Contains( letter ) ) 
				{
					fill_list.Add( letter );
				}
			}
			else
			{
				mDistributionLists[DistributionListType.Bad].Add( letter );
			}
		} //end for each letter on board
		
		//Pick Color Quota
		for( int i = 0; i < mColorMax && fill_list.Count > 0; i++ )
		{
			int rand = Random.Range( 0, fill_list.Count );
			mDistributionLists[DistributionListType.Color].Add( fill_list[rand] );
			fill_list.RemoveAt( rand );		
		}
		
		mDistributionLists[DistributionListType.Fill].AddRange( fill_list );
	}
	
	private void SetLetterReserves( long level )
	{		
		// This level always reserves only E and returns before the random pick, so saved reserves
		// are neither read nor rerolled for it.
		if(level == 5247610657952963504)
		{
			mReservedLetters.Add(LetterType.E);
			return;
		}
		
		// Letters held back from every list. Example: 12 unique, 3 guaranteed, fill max 5 gives 4
		// reserved. Zero or less reserves nothing.
		int num_to_save = mUniqueLetters.Count - ( TotalGuarenteedLetterCount + mFillMax );
		
		List<int> index_list = new List<int>();
		for( int i = 0; i < mUniqueLetters.Count; i++ )
		{
			index_list.Add( i );
		}

		LevelSaveData data = SaveUtils.GetLevelSaveData( level );
		
		bool reserves_needed = false;
                              
		// Saved reserves are reused only on an unscored level that is the current active level.
		// This keeps the same reserved set across retries.
		if( data.Score > 0 )
		{
			reserves_needed = true;
		}
		else if( Game.Instance.Progress.CurrentActiveLevel != level )
		{
			reserves_needed = true;
		}
		else
		{
			List<LetterType> reserve_data = SaveUtils.GetQuoteReserves( level );
			
			if( reserve_data.Count == 0 )
			{
				reserves_needed = true;
			}
			else
			{
				mReservedLetters.AddRange( reserve_data );
			}			
		}
		
		if( reserves_needed )
		{
			for ( int i = 0; i < num_to_save; i++ )
			{
				int rand = Random.Range( 0, index_list.Count );
				mReservedLetters.Add( mUniqueLetters[index_list[rand]] );
				index_list.RemoveAt( rand );
			}			
		}
	}

	private void SaveReservedLetters( long level )
	{
		// Reserves are written only while the level has no score, which matches when
		// SetLetterReserves reads them back.
		if( SaveUtils.GetLevelSaveData( level ).Score == 0)
		{
			SaveUtils.SaveQuoteReserves( level, mReservedLetters );
		}
	}

	private void GetUniqueLetters( PhraseData phrase )
	{
		mUniqueLetters.Clear();

		// Adds one entry for each useful play letter, in board order. Must run before
		// CalculateRequiredLettersCount, which reads the count.
		for( int i = 0; i < Globals.Quote.PlayLetters.Count; i++ )
		{
			if( Globals.Quote.PlayLetters[i].Useful )
			{
				mUniqueLetters.Add( Globals.Quote.PlayLetters[i].Type );
			}
		}
	}

	private void CalculateRequiredLettersCount( LevelData data )
	{
		//LOOK THROUGHT GRID ELEMENTS TO FIND LETTERS THAT WILL BE ADDED TO THE PHRASE MANAGERS USEABLE
		int guarenteedSlots = 0;
		int strongSlots = 0;
		int itemSlots = 0;
		
		for( int i = 0; i < data.Grid.Count; i++ )
		{
			if( data.Grid[i].Board == BoardTileType.LetterLock || data.Grid[i].Tile == GameTileType.Item )
			{
				itemSlots++;
			}
			if( data.Grid[i].Tile == GameTileType.ItemStrong )
			{
				strongSlots++;
			}
            if (data.Grid[i].Boost == BoostType.Letter )
            {
                guarenteedSlots++;
            }

			//this counts the egg blocks
			if( data.Grid[i].Board == BoardTileType.Generator )
			{
                itemSlots++;
			}
		}	
		
		//LOOK THROUGH OBJECTIVES TO FIND POSSIBLE ADDITONS AS WELL
		int objectiveStrongDrop = 0;
		int objectiveDrop = 0;
	
		for( int i = 0; i < data.Objectives.Count; i++ )
		{
			if( data.Objectives[i].Type == ObjectiveType.StrongDropLetter )
			{
				objectiveStrongDrop += data.Objectives[i].Amount;
			}
			else if( data.Objectives[i].Type == ObjectiveType.DropLetter )
			{
				objectiveDrop += data.Objectives[i].Amount;
			}
			else if( data.Objectives[i].Type == ObjectiveType.OpenEggs )
			{
				objectiveDrop += data.Objectives[i].Amount;
			}		
		}
		
		// Taken before spawn tiles and LetterSpawnMaxTotal are added, so only grid cells with a
		// Letter boost count as guaranteed.
		mColorMax = guarenteedSlots; // all tiles with letters on them from the start are guarenteed
        
		//WE ALSO NEED TO LOOK THROUGH INITIAL SPAWNS
		for( int i = 0; i < data.SpawnTiles.Count; i++ )
		{
			if( data.SpawnTiles[i].Type == GameTileType.Item )
			{
				itemSlots += data.SpawnTiles[i].Max;
			}
			else if( data.SpawnTiles[i].Type == GameTileType.ItemStrong )
			{
				strongSlots += data.SpawnTiles[i].Max;
			}
		}

		//INITIAL SPAWN DATA
		guarenteedSlots += data.GamePlay.LetterSpawnMaxTotal;
		//MAKE SURE TO FILL ALL OTHER UNIQUE LETTERS AS WELL
		int minLetterCount = mColorMax;
		int maxLetterCount = guarenteedSlots + itemSlots + strongSlots;
		
		//PREVENT OVER FILL
		if( maxLetterCount > ( mUniqueLetters.Count - mFillLimit - minLetterCount ) )
		{
			mFillMax = mUniqueLetters.Count - mFillLimit - minLetterCount;
		}
		else
		{
			mFillMax = maxLetterCount;
		}
		
	}

	public bool CheckDropLetter()
	{
		return false;
	}
	
	public bool CheckStrongDropLetter()
	{
		return false;
	}
	
	public bool CheckDropColorLetter()
	{
        // Each true uses up one drop, taken from the colour quota first and then from the fill
        // quota. mColorTally is handed back in CollectLetterTile.
        if (mColorTally < mColorMax)
        {
            // color tally is used to make sure we don't drop two of the same letter on the same turn
            // oneletter can be transfered by the chain delay manager between mulitple turns
            mColorTally++;
            return true;
        }
        
        if (mFillTally < mFillMax)
        {
            mFillTally++;
            return true;
        }
		
		return false;
	}

	public bool CheckDropHint()
	{
        if (mDistributionLists[DistributionListType.Fill].Count > 0)
        {
            return true;
        }

		return false;
	}

	public void AssignLetterToTile( GameTile tile, DistributionListType list )
	{
		if ( !mActive )
		{
			return;
		}

		if ( tile.IsSpecial )
		{
			return;
		}

		//CHECK WILL LETTER BE USEFUL?
		bool useable = IsUseable( tile, list );
		LetterType letter = LetterType.None;
		
		// During the hint phase the distribution lists are bypassed and left untouched.
		if( Game.Instance.CurrentLevel.DropItemManager.HintPhaseActive )
		{
			// hint phase localizes all drops to the color tiles. we pick from the word instead 
			letter = PullLetterFromPhraseManager( useable );  
		}
		else if( mDistributionLists[list].Count > 0 )
		{
			// we use distribution list to make sure all letters used in the quote are accounted for at least once.
			// Once all letters have been accounted for, we default to just cycling through the words useable letters
			letter = PullLetterFromDistributionList( list, tile, useable );
		}
		else
		{
			// Once the requested list is empty, drops fall back to the Fill list.
			letter = PullLetterFromDistributionList( DistributionListType.Fill, tile, useable );
		}

        // default to no letter
        if (letter != LetterType.None)
        {
            tile.SetLetter(letter);
            mLetterTiles.Add(tile);
        }
    }

	public void GetLetterToAssign( DistributionListType list )
	{

	}
	
	private bool IsUseable( GameTile tile, DistributionListType list )
	{
		if( list == DistributionListType.Bad )
		{
			return false;
		}

		// Only colour tiles drawing from Fill roll the dice. Random.Range with ints excludes the
		// top value, so a chance of 100 always passes and 0 never does.
		if( tile.IsColorTile && list == DistributionListType.Fill ) 
		{
			int useable_chance = 100;

			// different useable values for during hint phase and during regular chain stage
			if( Game.Instance.CurrentLevel.DropItemManager.HintPhaseActive )
			{
				useable_chance = mData.GamePlay.ColorLetterUseableChance;
			}
			else
			{
				useable_chance = mData.GamePlay.LetterSpawnUseableChance;
			}

			int chance = Random.Range( 0, 100 );
			if( chance < useable_chance )
			{
				return true;
			}
			return false;
		}
		
		return true;
	}
	
	private LetterType PullLetterFromDistributionList( DistributionListType list, GameTile tile, bool useable )
	{
		// The wild roll happens before the useful check, so a wild tile takes nothing from any
		// list.
		if( CheckWild( tile, list ) )
		{
			return LetterType.Wild;
		}
		
		if( useable )
		{
			LetterType letter = LetterType.None;
		
			if( mDistributionLists[list].Count == 0 )
			{
				return letter;
			}
		
			int rand = Random.Range( 0, mDistributionLists[list].Count );
			letter = mDistributionLists[list][rand];
			// Removing the letter means each entry is handed out at most once.
			mDistributionLists[list].RemoveAt( rand );
		
			return letter;
		}
		
		//IF LETTER IS NOT POSSIBLY USEFUL, PULL FROM BAD
		LetterType bad_letter = LetterType.None;
		
		if( mDistributionLists[DistributionListType.Bad].Count == 0 )
		{
			return bad_letter;
		}	
		
		int rand2 = Random.Range( 0, mDistributionLists[DistributionListType.Bad].Count );
		bad_letter = mDistributionLists[DistributionListType.Bad][rand2];
		mDistributionLists[DistributionListType.Bad].RemoveAt( rand2 );

		return bad_letter;
	}

	private LetterType PullLetterFromPhraseManager( bool useable )
	{
		return Globals.Level.Quote.GetRandomAvailableLetter( useable );
	}
	
	private bool CheckWild( GameTile tile, DistributionListType list )
	{
		if( tile.IsColorTile && list == DistributionListType.Fill )
		{
			// No wild letters during the hint phase.
			if( Game.Instance.CurrentLevel.DropItemManager.HintPhaseActive )
			{
				return false;
			}
			
			int chance = mData.GamePlay.LetterSpawnWildChance;
			int rand = Random.Range( 0, 100 );
			if( rand < chance )
			{
				return true;
			}
		}
		
		return false;
	}

	public void CollectLetterTile( GameTile tile )
	{
		LetterType letter = tile.Letter;
		if( letter == LetterType.None )
		{
			return;
		}

		bool removed = false;

		// The loop runs backwards so RemoveAt does not skip entries. Every tracked tile with the
		// same letter is cleared, not just the one collected.
		for( int i = mLetterTiles.Count-1; i >= 0; --i )
		{
			GameTile letterTile = mLetterTiles[i];

			if( letter == letterTile.Letter )
			{
				if( letterTile != tile )
				{
					//Keeping track of how many unique color tiles we have in play
					if( letterTile.IsColorTile && mColorTally > 0 )
					{
						mColorTally--;
					}
					Game.Instance.CurrentLevel.DropItemManager.RemoveTile(letterTile);
				}
				letterTile.SetLetter();
				mLetterTiles.RemoveAt( i );
				removed = true;
			}
		}

		//SAFE CHECK
		if( !removed )
		{
			Logger.Log( "WARNING - Cound not find requested Letter Tile " + tile.Letter.ToString() + " at index " + tile.Index.ToString() + " to remove. ", Logger.Level.WARNING );
		}
	}

	public void HandleActivateSolve()
	{
		// Releases reserved letters into Fill. Each call appends them again.
		mDistributionLists[DistributionListType.Fill].AddRange( mReservedLetters );
	}

	public void ClearAllLetterTiles()
	{
		// Clears letters only and leaves the tallies as they are.
		for( int i = 0; i < mLetterTiles.Count; ++i )
		{
			mLetterTiles[i].SetLetter();
		}

		mLetterTiles.Clear();
	}

	public void Deactivate()
	{
		mActive = false;
	}

	public void UpdateColorLetters()
	{
	}

	public void RefreshColorLetters()
	{
	}

	public void PrintLetterDistribution()
	{
		// The initial text has no separator before the header.
		StringBuilder sb = new StringBuilder( "LetterDist" );

		sb.Append( "------- LETTER DISTRIBUTION REPORT -----------\n" );
		sb.Append( mQuote + "\n" );

		sb.Append( "Unique Letters = " + mUniqueLetters.Count  + "\n" );
		for( int i = 0; i < mUniqueLetters.Count; i++ )
		{
			sb.Append( "     " + mUniqueLetters[i] + "\n" );
		}

		sb.Append( "Guarenteed Letter Drops = " + TotalGuarenteedLetterCount + "\n" );
		sb.Append( "Maximum Fill Letter Drops = " + mFillMax + "\n" );

		sb.Append( "Reserved Letters:\n" );
		for( int i = 0; i < mReservedLetters.Count; i++ )
		{
			sb.Append( "     " + mReservedLetters[i] + "\n" );
		}


	    foreach (KeyValuePair<DistributionListType, List<LetterType>> pair in mDistributionLists)
	    {
	        sb.Append( pair.Key + " List:\n" );
            for( int i = 0; i < pair.Value.Count; i++ )
		    {
                sb.Append("     " + pair.Value[i].ToString() + "\n");
            }
        }

		sb.Append( "---------------------------------------------" );

		Logger.Log( sb.ToString (), Logger.Level.WARNING );
	}
}
