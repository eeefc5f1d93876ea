/*
 * Tracks the quote a level is built around and the guessing state of every alphabet letter for it.
 * Initialize picks the phrase data for the level, scores each letter by how often it occurs in the
 * quote, and listens for collected letter tiles. StartPhrase then lays the quote out as letter
 * cards through a TypeSetter. A guess goes through FillAllAvailableLetters, which marks the letter
 * used and counts the tiles in flight in mExpectedLetters. HandleLetterCollected counts them back
 * down, checks whether the quote is solved and reports it to the level goals. The remaining
 * methods query or animate that shared letter list and card layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Guessing state for one letter of the alphabet in the current phrase; Phrase keeps one of these
/// per letter type in its main list.
/// </summary>
public class Letter
{
	public LetterType Type;
	/// <summary>
	/// True when the letter occurs in the quote; it is always set from ActualValue &gt; 0.
	/// </summary>
	public bool Useful;
	/// <summary>
	/// Cleared by RemoveFromAvailable and set again by ReturnLetter or ClearAvailable.
	/// </summary>
	public bool Available;
	/// <summary>
	/// Cleared once the letter has been guessed through SetTried; ReturnLetter does not restore it.
	/// </summary>
	public bool Untried;
    /// <summary>
    /// Locked and ItemLocked are written only by the constructor, RemoveFromAvailable and
    /// ReturnLetter in this class.
    /// </summary>
    public bool Locked;
    public bool ItemLocked;
    /// <summary>
    /// The letter's count in the game quote divided by the count of the most frequent letter, so it
    /// ranges from 0 to 1.
    /// </summary>
    public float ActualValue;
	/// <summary>
	/// Fixed weight from the table in AssignStandardValues, independent of the quote.
	/// </summary>
	public float StandardValue;
	
	public Letter() 
	{
	}
	
	public Letter(LetterType type, float actual, float standard)
	{
		Type = type;
		ActualValue = actual;
		StandardValue = standard;
		// With the 0 values that InitializeLetters passes, Useful starts false and becomes true
		// only when AssignActualValues runs.
		Useful = ActualValue > 0;
		Available = true;
		Untried = true;
	    Locked = false;
	    ItemLocked = false;
	}
}
                                                                                          
/// <summary>
/// Owns the quote for one level session: its data, its card layout and its letter list. Call
/// Initialize, then StartPhrase, and call Terminate when done.
/// </summary>
public class Phrase
{

	 #region Members
    private PhraseData      mData;
    private Vector2         mPadding;
    private bool            mSolved;
    private int             mGameQuoteStartIndex;
    private string          mModifiedFullQuote;

    /// <summary>
    /// Built in StartPhrase; every method that walks the tiles relies on StartPhrase having run
    /// already.
    /// </summary>
    private TypeSetter      mGameQuoteLetterSetter;
	
	// these lists would only have the current phrase context
	public GameObject          CompleteQuote;
    /// <summary>
    /// Created in Initialize and destroyed in ClearPhrase.
    /// </summary>
    private QuoteHighlight		mHighlight;
	
    /// <summary>
    /// Tiles sent toward the quote that have not landed yet. FillAllAvailableLetters adds to it,
    /// and HandleLetterCollected removes one per tile and clamps the count at zero.
    /// </summary>
    private int                 mExpectedLetters;

    public LetterType           IncomingGuess;
	
    //
    // this is the main list of letters available to the game
	//
    private List<Letter>    mLetters = new List<Letter>();
	//
	// this is used to store the letters collected by the player
	//
	private List<LetterType> mCollectedLetters = new List<LetterType>();

    private bool            mPickFirstPhrase = true;

	#region touching up the hud for tablet and phone portrait

    private float TabletMaxCardHeight = 1.25f;
    private float PhoneMaxCardheight = 1.75f;

    /// <summary>
    /// CalculateFullFrame uses the tablet height when the world width divided by the world height
    /// is above 0.7, and the phone height otherwise.
    /// </summary>
    private float TabletMaxLetterHeight = 0.65f;
    private float PhoneMaxLetterheight = 0.85f;

    /// <summary>
    /// The line spacing and tracking here are passed to the TypeSetter in StartPhrase.
    /// </summary>
    float CardLineSpacing = 0.25f; // extra to add to b scale

    float CardTracking = 0.1f;

    float LetterLineSpacing = 0.6f; // extra to add to fb scale

    float LetterTracking = 0.2f;

    Vector2 TabletPhrasePadding = new Vector2(1.25f, 0.5f);

    Vector2 PhonePhrasePadding = new Vector2(0.75f, 0.5f);

    /// <summary>
    /// CalculateFullFrame reserves TopUIHeight at the top of the screen.
    /// </summary>
    float TopUIHeight = 1.85f;
    float BottomUIHeight = 1.75f;

	#endregion

    #endregion

    #region Properties
    public PhraseData Data                  { get { return mData; } }
    public bool Solved                      { get { return mSolved; } }
    /// <summary>
    /// True while letter tiles are still flying toward the quote.
    /// </summary>
    public bool ExpectingLetters            { get { return mExpectedLetters > 0; } }
    public TypeSetter GameQuoteType             { get { return mGameQuoteLetterSetter; } }

    public string GameQuoteString           { get { return mData.Phrase; } }
    public string FullQuoteString           { get { return mData.Full; } }
    public string Source                    { get { return mData.Source; } }
    public int GUID                         { get { return mData.ID; } }

    public List<Letter> PlayLetters         { get { return mLetters; } }
    /// <summary>
    /// Letters that occur in the quote and can still be picked. When this reaches zero after all
    /// tiles land, HandleLetterCollected tells the game info dialog that no guesses are left.
    /// </summary>
    public int CorrectGuessableLettersCount { get { int n = 0; for(int i = 0; i < mLetters.Count; ++i) { if(mLetters[i].Available && mLetters[i].Useful) { ++n; } } return n; } }
    public List<LetterType> CorrectGuessableLettersList { get { List<LetterType> l = new List<LetterType>(); for(int i = 0; i < mLetters.Count; ++i) { if(mLetters[i].Available && mLetters[i].Useful) { l.Add(mLetters[i].Type); } } return l; } }
    /// <summary>
    /// Letters of the quote that have not been guessed yet. Zero makes FillAllAvailableLetters lock
    /// the current level.
    /// </summary>
    public int MissingLetterCount           { get { int n = 0; for(int i = 0; i < mLetters.Count; ++i) { if(mLetters[i].Untried && mLetters[i].Useful) { ++n; } } return n; } }
    #endregion

    #region Public
    /// <summary>
    /// Order matters: SetPhrase must fill mData before InitializeLetters, because the letter values
    /// are counted from the game quote string.
    /// </summary>
    public void Initialize(long levelID)
    {
        Logger.Log("****** ENTERING PHRASE MANAGER ******", 1, LogTag.Default);
        SetPhrase(levelID);

        Signal.AddListener<LetterTile>(SigType.LetterCollected, HandleLetterCollected, true);
        InitializeLetters();
        ClearAvailable();

		// The highlight exists only from here on, so HighlightQuote must not be called before
		// Initialize.
		GameObject obj = ResourceManager.Create("QuoteHighlight");
		mHighlight = obj.GetComponent<QuoteHighlight>();
    }
    
    /// <summary>
    /// Unsubscribes from letter collection, then destroys the cards, the highlight and the letter
    /// lists through ClearPhrase.
    /// </summary>
    public void Terminate()
    {
		Signal.RemoveListener<LetterTile>(SigType.LetterCollected, HandleLetterCollected);
        ClearPhrase();
    }
    
    // This is called when a letter is collected by the player.
    private void HandleLetterCollected(LetterTile letter)
    {
        Logger.Log("Letter '" + letter.Letter + "' Collected!", 0, LogTag.Default);
        // The letter was filled!
        letter.SetFilled(true, true);
        Game.Instance.CurrentLevel.LevelScore.ScoreLetterCollect(letter);
		// mCollectedLetters holds each letter type once, so its count is the number of distinct
		// letters collected; 26 means the whole alphabet.
		if(!mCollectedLetters.Contains(letter.Letter))
		{
			mCollectedLetters.Add(letter.Letter);
		}
        
        // One flying tile has landed. The clamp keeps the count from going negative if more tiles
        // arrive than were sent.
        mExpectedLetters--;
        if(mExpectedLetters < 0)
        { 
            mExpectedLetters = 0; 
            Logger.Log("More Flying letters arrived than expected!!", 2, LogTag.Default);
        }
        
        // This is checked on every arrival, so the quote is solved as soon as the last active
        // empty tile fills, even if other tiles are still in flight.
        if(EvaluatePhraseCompleted())
		{

			if(mCollectedLetters.Count >= 26)
			{
				GameCenterManager.Instance.UnlockAchievement("YOUR_ALPHABET_ACHIEVEMENT_ID");
			}

	        // Which achievement unlocks depends on whether the SolveHUD dialog is open when the
	        // last tile lands.
	        if(DialogManager.Instance.IsActiveUI("SolveHUD"))
	        {
	            GameCenterManager.Instance.UnlockAchievement("YOUR_SOLVE_ACHIEVEMENT_ID");
	        }
	        else
	        {
	            GameCenterManager.Instance.UnlockAchievement("YOUR_COMPLETE_ACHIEVEMENT_ID");
	        }

            mSolved = true;
            Game.Instance.CurrentLevel.Goals.PhraseComplete();
		}
        // Once no tiles are in flight, the quote-clear signal goes out. If no letter of the quote
        // is still available, the game info dialog is told that no guesses are left.
        if(mExpectedLetters == 0)
        {
            Signal.Send(SigType.QuoteClear);

            if(CorrectGuessableLettersCount == 0)
            {
                GameInfoController controller = DialogManager.Instance.GetDialog("GameInfoHUD") as GameInfoController;
                if(controller != null)
                {
                    controller.NoMoreGuesses();
                }
            }
        }
        else if(mExpectedLetters < 0)
        { 
            Logger.Log("You collected too many letters.", 3, LogTag.Default);

        }
    }
    
    // This is called when a letter is NOT collected by the player.
    // handle delay here..just like success..you don't have to wait for an animation to happen...
    public void HandleLetterFail(LetterType letter)
    {
        Logger.Log("Letter '" + letter.ToString() + "' Not Collected!", 0, LogTag.Default);
    }
    

    // grab all letters that match this type
    public List<LetterTile> GetLetterTilesOfType(LetterType letter, bool emptyOnly)
    {
        List<LetterTile> letters = new List<LetterTile>();
        for(int i = 0; i < mGameQuoteLetterSetter.Length; ++i)
        {
            // Positions with no letter object are skipped before their character is read.
            if(mGameQuoteLetterSetter.GetLetterAt(i) == null) { continue; }
            char let = mGameQuoteLetterSetter.GetLetterAt(i).Character;
            LetterType typ = GetLetterTypeFromChar(let);
            if(typ == letter) 
            {
				LetterTile tile = mGameQuoteLetterSetter.GetLetterAt(i) as LetterTile;
				if(tile == null) { continue; }
				
				if(emptyOnly)
				{
					if(!tile.Filled)
					{
						letters.Add(tile);
					}
				}
				else
				{
					letters.Add( tile );
				}
            }
        }
        
        return letters;
    }
	
	public void HighlightQuote(bool highlight)
	{
		if(highlight)
		{
			mHighlight.Show();	
		}
		else
		{
			mHighlight.Hide();	
		}
	}
    #endregion

    #region Private
    /// <summary>
    /// Punctuation and the space are mapped by hand. Any other character is upper-cased and passed
    /// to Utils.ParseEnum as a LetterType name, so 'q' is looked up as "Q".
    /// </summary>
    public static LetterType GetLetterTypeFromChar(char c)
    {
        if(c == ',')    { return LetterType.Comma; }
        if(c == '\'')   { return LetterType.Apostrophe; }
        if(c == '.')    { return LetterType.Period; }
        if(c == ' ')    { return LetterType.None; } // don't really care

        string letter = c.ToString().ToUpper();
        return Utils.ParseEnum<LetterType>(letter, true);
    }
    
    // we go through all the letters in the game quote and see if they are ALREADY filled
    // this should never happen if used properly, but it is still good for finding out of the 
    // win condition has been met.
    private bool EvaluatePhraseCompleted()
    {
        for(int i = 0; i < mGameQuoteLetterSetter.Length; ++i)
        {
            if(!mGameQuoteLetterSetter.Letters.ContainsKey(i)) { continue; }

			// Entries of Letters are expected to be LetterTile objects here.
			LetterTile letter = mGameQuoteLetterSetter.Letters[i] as LetterTile;
            if(letter.Active && !letter.Filled)
            {
                return false;
            }
        }
        return true;
    }
    

    /// <summary>
    /// Must run after Initialize. It typesets GameQuoteString into letter cards in the frame from
    /// CalculateQuoteFrame, anchored to the game camera, and then activates every card.
    /// </summary>
    public void StartPhrase()
    {
        PrepQuoteArrays();

        Vector3 camPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
		// Dropping z keeps the cards on the z = 0 plane while they follow the camera's x and y.
		Vector3 nCamPos = new Vector3(camPos.x, camPos.y, 0);
        Rect frame = CalculateQuoteFrame();

        mGameQuoteLetterSetter = new TypeSetter(GameQuoteString, frame, nCamPos, Color.white, CardLineSpacing, CardTracking);
        mGameQuoteLetterSetter.SetType(true, TypeSetterStyle.LetterCard, false);

        SetInitialAvailable();
    }
    private void PrepQuoteArrays()
    {
    }
    
    /// <summary>
    /// Finds where the game quote first occurs in the full quote by trying each start offset; a '/'
    /// on either side matches any character. Example: the game quote "b/d" in "abcd" fails at
    /// offset 0 ('a' vs 'b'). At offset 1 it matches 'b', passes 'c' against '/', matches 'd' and
    /// returns 1. An empty game quote returns 0, and no match returns -1.
    /// </summary>
    private int GetQuoteStartIndex(char[] gameQuote, char[] fullQuote)
    {
        if(gameQuote.Length == 0)
        {
            Logger.Log("The Game Quote does not exist", 3, LogTag.Default);
            return 0;
        }
        for(int counter = 0; counter < fullQuote.Length; ++counter)
        {
            // Stops once the rest of the full quote is shorter than the game quote, so
            // fullQuote[counter + j] never runs past the end.
            if(counter + gameQuote.Length > fullQuote.Length)
            {
                break;
            }
            
            for(int j = 0; j < gameQuote.Length; ++j)
            {
                if(fullQuote[counter + j] != gameQuote[j] && gameQuote[j] != '/' && fullQuote[counter + j] != '/')
                {
                    break;
                }
                
                if(j == gameQuote.Length - 1)
                {
                   Logger.Log("Game Quote starts at index: " + counter + " of the full quote.", 0, LogTag.Default);
                    return counter;
                }
            }
        }
        
        Logger.Log("The Game quote could not be found inside the Full Quote.", 3, LogTag.Default);
        return -1;
    }
    
    /// <summary>
    /// Activates every card the TypeSetter created; each entry is cast to LetterTile.
    /// </summary>
    private void SetInitialAvailable()
    {
        // loop the game quote
        foreach(BaseLetter d in mGameQuoteLetterSetter.Letters.Values)
        {
			LetterTile c = d as LetterTile;
            c.SetActive(true);       
        }  
    }
    /// <summary>
    /// Marks every letter available and untried again; the Locked flags are left unchanged.
    /// </summary>
    private void ClearAvailable()
    {
        for(int i = 0; i < mLetters.Count; ++i)
        {
            mLetters[i].Available = true;
            mLetters[i].Untried = true;
        }
    }
    
    /// <summary>
    /// Places the quote frame above the board. The y centre stacks the scaled footer, the board
    /// height, the scaled solve button height, the board gaps and half the quote height, all
    /// measured up from the bottom edge. It then subtracts half the world height to get
    /// camera-centred coordinates. The frame is 95% of the world width and as tall as
    /// CalculateQuoteHeight.
    /// </summary>
    private Rect CalculateQuoteFrame()
    {
        float boardHeight = Globals.Board.GetBoardHeight();
        
        Vector2 worldFrameSize = new Vector2(CameraManager.Instance.DesiredWorldWidth, CameraManager.Instance.OrthographicViewSize * 2f);
        float width = worldFrameSize.x * .95f;
        float height = CalculateQuoteHeight();
        
        Vector2 frameSize = new Vector2(width, height);
        
        // need to account for the menu as well...some platforms will be different...
        float totalGap = (GameUtils.BoardGapPercent(1) + GameUtils.BoardGapPercent(2) + GameUtils.BoardGapPercent(3)) * Globals.Level.BoardGaps;
        float startY = Game.Instance.Tuning.Board.Footer * DialogManager.Instance.UIScale +
                        boardHeight + Game.Instance.Tuning.Board.SolveButtonHeight * DialogManager.Instance.UIScale + totalGap + height / 2f - worldFrameSize.y / 2f;
        
        Vector2 framePos = new Vector2(0f, startY);
        
        return new Rect(framePos, frameSize);
    }

    /// <summary>
    /// Each '^' in the game quote starts a new line, so "ab^cd" gives 2 lines times the tuned
    /// letter height times the UI scale.
    /// </summary>
    public float CalculateQuoteHeight()
    {
		int lines = GameQuoteString.Split('^').Length;
		return lines * Game.Instance.Tuning.Board.QuoteLetterHeight * DialogManager.Instance.UIScale;
    }

    /// <summary>
    /// Sizes a frame for the full quote between TopUIHeight at the top and the lower half of the
    /// screen, centred at y = (footer - top) / 2. The height is the number of 18-character rows
    /// times the per-letter height, capped by the space available. Example: a 90-character quote on
    /// a tablet-shaped screen needs 5 rows × 0.65 = 3.25 units.
    /// </summary>
    public Rect CalculateFullFrame()
    {
        Vector2 worldFrameSize  = new Vector2(CameraManager.Instance.DesiredWorldWidth, CameraManager.Instance.OrthographicViewSize * 2f);
        float aspectRatio       = worldFrameSize.x / worldFrameSize.y;
        
        float topSpacing        = TopUIHeight;

        float footerSpacing     = worldFrameSize.y * 0.5f;
        
        float floatingHeight    = worldFrameSize.y - topSpacing - footerSpacing;
        
        float actualWidth = worldFrameSize.x - mPadding.x * 2f;
        
        float heightPerLetter = (aspectRatio > 0.7f) ? TabletMaxLetterHeight : PhoneMaxLetterheight;
        
        float charactersPerRow = 18f;  // i think this number is good..
        
        // This is float division, so a partial row counts fractionally: 20 characters give about
        // 1.11 rows.
        float fullQuoteRows = FullQuoteString.Length / charactersPerRow;
        
        float quoteHeight = fullQuoteRows * heightPerLetter;
        
        floatingHeight = Mathf.Min(floatingHeight, quoteHeight);
        
        Vector2 frameSize = new Vector2( actualWidth, floatingHeight );
        Vector2 framePos = new Vector2(  0f, ( footerSpacing - topSpacing ) * 0.5f );
        
        return new Rect(framePos, frameSize);
    }
    
    
    /// <summary>
    /// The null checks let this run even when StartPhrase or Initialize has not yet created the
    /// cards or the highlight.
    /// </summary>
    public void ClearPhrase()
    {
        mLetters.Clear();
        mCollectedLetters.Clear();
        if(mGameQuoteLetterSetter != null) { Object.Destroy(mGameQuoteLetterSetter.Container); }
        if(mHighlight != null) { Object.Destroy(mHighlight.gameObject); }

    }
    
    /// <summary>
    /// Looks up the phrase ID that the progress data assigns to the level. If it doesn't resolve,
    /// phrase 0 is tried. If that also fails, a built-in PhraseData is used, so mData is never left
    /// null.
    /// </summary>
    private void SetPhrase(long levelId)
    {
        long id = Game.Instance.Progress.GetLevelPhrase(levelId);
        mData = Game.Instance.Phrases.GetPhraseFromUniqueID(id);
        if(mData == null)
        {
            Logger.Log("Could not find level Phrase. Using Default.", 2, LogTag.Default);
            mData = Game.Instance.Phrases.GetPhraseFromUniqueID(0);
        }
        if(mData == null)
        {
            Logger.Log("There area No phrases associated with this level.", 3, LogTag.Default);
            mData = new PhraseData(0, "There is no quote for this level.", "There is no quote for this level. Please add an inspirational quote using the level editor.", "The Game");
            return;
        }
    }
	#endregion

    #region Mechanics

    /// <summary>
    /// Takes the first letter of this type out of play and records letlock and item as its lock
    /// flags. Untried is left alone; SetTried handles that.
    /// </summary>
    public void RemoveFromAvailable(LetterType letter, bool letlock = false, bool item = false)
    {
        for(int i = 0; i < mLetters.Count; ++i)
        {
            if(mLetters[i].Type == letter) 
            {
                mLetters[i].Available = false;
                mLetters[i].Locked = letlock;
                mLetters[i].ItemLocked = item;
                Logger.Log("Letter " + letter + " is now unavailable", 1, LogTag.Default);
                break;
            }
        }
    }

    /// <summary>
    /// Undoes RemoveFromAvailable for every entry of this type and clears both lock flags; the
    /// letter stays tried.
    /// </summary>
    public void ReturnLetter(LetterType letter)
    {
        for(int i = 0; i < mLetters.Count; ++i)
        {
            if(mLetters[i].Type == letter) 
            {
                mLetters[i].Available = true;
                mLetters[i].Locked = false;
                mLetters[i].ItemLocked = false;
            }
        }
    }

    /// <summary>
    /// SetTried(x, true) clears Untried, which is the flag MissingLetterCount and GetUsedLetters
    /// read.
    /// </summary>
    public void SetTried(LetterType letter, bool tried)
    {
        for(int i = 0; i < mLetters.Count; ++i)
        {
            if(mLetters[i].Type == letter) 
            { 
                mLetters[i].Untried = !tried; 
                break;
            }
        }
    }

    /// <summary>
    /// Returns the list entry itself, so changing it changes the phrase state. Returns null for
    /// types that are not in the list, such as punctuation.
    /// </summary>
    public Letter GetLetter(LetterType type)
    {
        for(int i = 0; i < mLetters.Count; ++i)
        {
            if(type == mLetters[i].Type) { return mLetters[i]; }
        }
        return null;
    }
    /// <summary>
    /// Returns 0 for a type that is not in the list, the same value as for a letter absent from the
    /// quote.
    /// </summary>
    public float GetActualValueOfLetter(LetterType type)
    {
        for(int i = 0; i < mLetters.Count; ++i)
        {
            if(mLetters[i].Type == type) { return mLetters[i].ActualValue; }
        }
        return 0f;
    }

    /// <summary>
    /// Picks uniformly among available letters that are in the quote (useable true) or not in it
    /// (useable false). Returns LetterType.None when there are none.
    /// </summary>
    public LetterType GetRandomAvailableLetter(bool useable)
    {
        List<LetterType> list = new List<LetterType>();
        for(int i = 0; i < mLetters.Count; ++i)
        {
            if(mLetters[i].Available)
            {
                bool isUseable = mLetters[i].ActualValue > 0;
                if(isUseable == useable)
                {
                    list.Add(mLetters[i].Type);
                }
            }
        }
        if(list.Count == 0) { return LetterType.None; }
        int rand = Random.Range(0, list.Count);
        return list[rand];
    }
    
    // not static, but very close...
    public List<LetterType> GetHighestActualValueAvailableLetters(int count)
    {
        List<Letter> usefulLetters = new List<Letter>();
        
        // get top performers!!!
        Letter temp = null;
        // prime is the index of the first available letter, which seeds the sorted list.
        int prime = 0;
        for(int i = 0; i < mLetters.Count; ++i)
        {
            if(!mLetters[i].Available) { continue; }
            
            temp = mLetters[i];
            prime = i;
            
            break;
        }
        if(temp == null) 
        {
            return new List<LetterType>();
        }
        
        // basic insert sort
        usefulLetters.Add(temp);
        for(int i = prime + 1; i < mLetters.Count; ++i)
        {
            if(!mLetters[i].Available) { continue; }
            
            bool inserted = false;
            for(int j = 0; j < usefulLetters.Count; ++j)
            {
                // Strict greater-than places an equal value after the existing ones, which keeps
                // ties in list order.
                if(mLetters[i].ActualValue > usefulLetters[j].ActualValue)
                {
                    usefulLetters.Insert(j, mLetters[i]);
                    inserted = true;
                    break;
                }
            }
            if(!inserted)
            {
                usefulLetters.Add(mLetters[i]);
            }
        }
        
        List<LetterType> ret = new List<LetterType>();
        for(int i = 0; i < count && i < usefulLetters.Count; ++i)
        {
            ret.Add(usefulLetters[i].Type);
        }
        return ret;
    }

    /// <summary>
    /// Letters of the quote that have already been guessed.
    /// </summary>
    public List<Letter> GetUsedLetters()
    {
        List<Letter> used = new List<Letter>();
        for(int i = 0; i < mLetters.Count; ++i)
        {
            if(!mLetters[i].Untried && mLetters[i].Useful)
            {
                used.Add(mLetters[i]);
            }
        }
        
        return used;
    }
    
    /// <summary>
    /// Collects available letters whose ActualValue lies in [minVal, maxVal] and that are not in
    /// exclude. It then draws up to maxCount of them at random without repeats, returning fewer if
    /// the pool runs out. Example: the pool {A, E, T} with maxCount 5 returns all three in random
    /// order.
    /// </summary>
    public List<LetterType> GetRandomAvailableLetters(int maxCount, float minVal, float maxVal, List<LetterType> exclude = null)
    {
        List<LetterType> gList = new List<LetterType>();
        List<LetterType> availList = new List<LetterType>();
        
        for(int i = 0; i < mLetters.Count; ++i)
        {
            if(!mLetters[i].Available) { continue; }
            if(mLetters[i].ActualValue < minVal || mLetters[i].ActualValue > maxVal) { continue; }
            if(exclude != null && exclude.Contains(mLetters[i].Type)){ continue; }
            availList.Add(mLetters[i].Type);
        }
        
        for(int i = 0; i < maxCount; ++i)
        {
            if(availList.Count == 0) { break; }
            // Random.Range with int arguments excludes the upper bound, so the index stays inside
            // the list.
            int index = Random.Range(0, availList.Count);
            LetterType letter = availList[index];
            gList.Add(letter);
            // Removing the drawn entry stops it from being chosen twice.
            availList.RemoveAt(index);
        }  
        
        return gList;
    }
    
	/// <summary>
	/// Every letter type in the list, whatever its state.
	/// </summary>
	public List<LetterType> GetPlayableLetters()
	{
        List<LetterType> types = new List<LetterType>();
        for(int i = 0; i < mLetters.Count; ++i)
        {
			types.Add(mLetters[i].Type);
        }
		return types;
	}
	
	/// <summary>
	/// IsAvailable, IsUntried and IsInPhrase all return false for types not in the list, such as
	/// None or punctuation.
	/// </summary>
	public bool IsAvailable(LetterType letter)
	{
		for(int i = 0; i < mLetters.Count; ++i)
		{
			if(mLetters[i].Type == letter)
			{
				return mLetters[i].Available;	
			}	
		}
		return false;
	}
    public bool IsUntried(LetterType letter)
    {
        for(int i = 0; i < mLetters.Count; ++i)
        {
            if(mLetters[i].Type == letter)
            {
                return mLetters[i].Untried;   
            }   
        }
        return false;
    }
    
    public bool IsInPhrase(LetterType letter)
    {
        for(int i = 0; i < mLetters.Count; ++i)
        {
            if(mLetters[i].Type == letter)
            {
                return mLetters[i].Useful;   
            }   
        }
        return false;
    }
    
    /// <summary>
    /// Accepts a single character that is not a space, period, apostrophe or comma.
    /// </summary>
    bool IsValidLetter(string letter)
    {
        if(letter.Length != 1) { return false; }
        if(letter == " " || letter == "." || letter == "'" || letter == ",") { return false; }
        return true;
    }
    
    private void PrintLetters()
    {
    }

   
    // might not be any tiles left to fill..remove from letter list
    public bool FillAllAvailableLetters(LetterType type, Vector3 originPos, bool delay = true)
    {
        RemoveFromAvailable(type);
        SetTried(type, true);
        List<LetterTile> tiles = GetLetterTilesOfType(type, true);
        // The tiles are counted before any of them lands, so AllClear and ExpectingLetters report
        // them as in flight straight away.
        mExpectedLetters += tiles.Count;

        if(Game.Instance.AutoPlayEngaged)
        {
            Wait.For(0, () => 
            {
                for(int i = 0; i < tiles.Count; ++i)
                {
                    HandleLetterCollected(tiles[i]);
                }
            });
        }
        else
        {
            GameObject go = ResourceManager.Create("LetterBanner");
            go.GetComponent<LetterBanner>().SetLetter(type);
            go.GetComponent<LetterBanner>().Play(tiles, originPos, delay ? 0.3f : 0f);

        }
        
        // SetTried already ran above, so this guess counts here. If it was the last missing
        // letter, the level is locked now, before the tiles arrive.
        if(MissingLetterCount == 0)
        {
            Logger.Log("Quote will be filled with the letter " + type.ToString(), 1, LogTag.Default);
            Game.Instance.CurrentLevel.Lock();
        }
		
		if(tiles.Count == 0) { return false; }
		
        return true;
    }
    
    public bool AllCorrectLettersGuessed()
    {
        return MissingLetterCount == 0;
    }
    
    /// <summary>
    /// True when no guessed tiles are still travelling to the quote.
    /// </summary>
    public bool AllClear()
    {
        return mExpectedLetters == 0;
    }
    
    /// <summary>
    /// Builds one Letter per alphabet type, skipping None, Wild, Dash and the punctuation types. It
    /// then fills in the frequency values, followed by the fixed standard values.
    /// </summary>
    private void InitializeLetters()
    {
        mLetters.Clear();

        IEnumerable<LetterType> enumVals = Utils.GetEnumValues<LetterType>();
        
        // add all letters base on letter type (no none, wild or bits)
        foreach(LetterType enumVal in enumVals)
        {
            if(enumVal == LetterType.None || enumVal == LetterType.Wild)
            {
            }
            else if(enumVal == LetterType.Apostrophe || enumVal == LetterType.Period || enumVal == LetterType.Comma || enumVal == LetterType.Dash)
            {
            }
            else
            {
                mLetters.Add(new Letter(enumVal, 0f, 0f));
            }
        }
        
        AssignActualValues();

        AssignStandardValues();
    }
    
    
    
    public void AnimateQuoteToEnd(float delay = 2f, float time = 2f)
    {
        List<int>       endXPositions = new List<int>();
        
        Logger.Log("Animating Quote To End Position", 2, LogTag.Default);
        
        for(int i = 0; i < mGameQuoteLetterSetter.Length; ++i)
        {
			LetterTile letterTile = mGameQuoteLetterSetter.GetLetterAt(i) as LetterTile;
            if(letterTile == null || i >= endXPositions.Count || endXPositions[i] == -1) { continue; }
            
            int endPosInd = endXPositions[i];
        }
    }
    

    /// <summary>
    /// Scales CompleteQuote to zero over 0.5 s with an ease-in-back, then hides the card container
    /// and calls end if one was given.
    /// </summary>
    public void ShrinkQuote(System.Action end)
    {
        TweenComp c = Tween.CreateComp("letters");
        TweenSequence seq = c.AddSequence(
        CompleteQuote, () =>
        {
            mGameQuoteLetterSetter.Container.SetActive(false);
            if(end != null)
            {
                end();
            }
        }, 0f);
        
        seq.AddClip(Tween.ScaleTo(Vector3.zero, 0.5f, EaseType.EaseInBack, 0f));
        c.Play();
    }
	
	/// <summary>
	/// Passes t to HideCard on every LetterTile in the quote; positions that are not tiles are
	/// skipped.
	/// </summary>
	public void HideCards(float t)
	{
        for(int i = 0; i < mGameQuoteLetterSetter.Length; ++i)
        {
			LetterTile letterTile = mGameQuoteLetterSetter.GetLetterAt(i) as LetterTile;
            if(letterTile == null) { continue; }
			letterTile.HideCard(t);
        }
	}

    /// <summary>
    /// Counts how often each letter's character appears in the lower-cased game quote and divides
    /// by the top count. Example: "see" gives E 2 and S 1, so E becomes 1.0, S 0.5 and every other
    /// letter 0. If the quote has no letters at all, every value is 0/0, which is NaN; NaN &gt; 0
    /// is false, so no letter is useful.
    /// </summary>
    private void AssignActualValues()
    {
        int highestCount = 0;
        
        string quote = GameQuoteString.ToLower();
        
        // generate the map of count
        Dictionary<LetterType, int> vals = new Dictionary<LetterType, int>();
        foreach(Letter letter in mLetters)
        {
            // The character counted is the first character of the enum name, lower-cased.
            char[] let = letter.Type.ToString().ToLower().ToCharArray(0,1);
            int count = 0;
            foreach(char c in quote)
            {
                if(let[0] == c)
                {
                    ++count;   
                }
            }
            if(count > highestCount)
            {
                highestCount = count;   
            }
            vals.Add(letter.Type, count);
        }
        
        // once we have the highest amount of count
        // we can kind of normalize the standards..
        for(int i = 0; i < mLetters.Count; ++i)
        {
            float normVal = (float)vals[mLetters[i].Type] / (float)highestCount;
            mLetters[i].ActualValue = normVal;
            mLetters[i].Useful = (normVal > 0);
			Logger.Log("Letter " + mLetters[i].Type + " has Value: " + normVal, 0, LogTag.Default);
        }
    }
    
    /// <summary>
    /// Returns 0 for a type that is not in the list.
    /// </summary>
    public float GetStandardValueOfLetter(LetterType Letter)
    {
        for(int i = 0; i < mLetters.Count; ++i)
        {
            if(mLetters[i].Type == Letter)
            {
                return mLetters[i].StandardValue;
            }
        }
        return 0f;
    }
    
    
    /// <summary>
    /// Runs each card's Showcase with a delay proportional to its distance right of the leftmost
    /// card, at 0.08 s per world unit, so the effect sweeps left to right. A card 2.5 units right
    /// of the start waits 0.2 s. After the delay of the last card in index order plus 0.5 s, the
    /// moves-bonus dialog opens and the quote is tightened.
    /// </summary>
    public void ShowcaseCompletedQuote()
    { 
        // explode quote toward the middle for good show!
		List<LetterTile> tiles = new List<LetterTile>();
        for(int i = 0; i < mGameQuoteLetterSetter.Length; ++i)
        {
            if(!mGameQuoteLetterSetter.Letters.ContainsKey(i)) { continue; }
			LetterTile letterTile = mGameQuoteLetterSetter.Letters[i] as LetterTile;
			tiles.Add(letterTile);
        }
		
		

		// first, find the start...
		float startX = tiles[0].CardObj.transform.position.x;
		for(int i = 1; i < tiles.Count; ++i)
		{
			if(tiles[i].CardObj.transform.position.x < startX)
			{ 
				startX = tiles[i].CardObj.transform.position.x; 	
			}
		}

		// then offset it accordingly
		float showcaseDelay = 0;
        for(int i = 0; i < tiles.Count; ++i)
        {
            float delta = tiles[i].CardObj.transform.position.x - startX;
            showcaseDelay = delta * 0.08f;
			tiles[i].Showcase(showcaseDelay);
        }

		Wait.For(showcaseDelay + 0.5f, () => 
                 {
                    DialogManager.Instance.Show("MovesBonusDialog");
			        TightenGameQuote();
		         }
		);
    }
	
	/// <summary>
	/// Scales each card's local x by 0.65 over 4 s, pulling the cards toward the container's
	/// origin. A card at x 2 ends at 1.3, and y and z stay the same.
	/// </summary>
	private void TightenGameQuote()
	{
        TweenComp c = Tween.CreateComp("letters");
		// move letters to tighten the spaces
        for(int i = 0; i < mGameQuoteLetterSetter.Length; ++i)
        {
			if(!mGameQuoteLetterSetter.Letters.ContainsKey(i)) { continue; }
			LetterTile letterTile = mGameQuoteLetterSetter.Letters[i] as LetterTile;

			Vector3 pos = letterTile.GO.transform.localPosition;
			float myX = pos.x * 0.65f;
			TweenSequence seq = c.AddSequence(letterTile.GO, null, 0f);
			seq.AddClip(Tween.LocalMoveTo(new Vector3(myX, pos.y, pos.z), 4f, EaseType.EaseInOutQuad, 0f));
        }
        c.Play();
	}
    
    /// <summary>
    /// Sends every card to the world position pos over time seconds and hides its letter object
    /// when its tween ends.
    /// </summary>
    public void AnimateToQuoteCard(Vector3 pos, float time)
    {
        TweenComp c = Tween.CreateComp("letters");
        for(int i = 0; i < mGameQuoteLetterSetter.Length; ++i)
        {
            if(!mGameQuoteLetterSetter.Letters.ContainsKey(i)) { continue; }
			LetterTile lt = mGameQuoteLetterSetter.Letters[i] as LetterTile;
            TweenSequence seq = c.AddSequence(
            lt.GO, () =>
            {
                lt.LetterObj.SetActive(false);
            }, 0f);
            seq.AddClip(Tween.MoveTo(pos, time, EaseType.EaseInBack, 0f, false));
        }
        c.Play();
    }
	
	/// <summary>
	/// Fixed weights for A to Z, unrelated to the quote. Every type that InitializeLetters keeps
	/// must have an entry here, because the dictionary indexer throws KeyNotFoundException for a
	/// missing key.
	/// </summary>
	private void AssignStandardValues()
	{
		Dictionary<LetterType, float> ptAssign = new Dictionary<LetterType, float>();
		ptAssign.Add(LetterType.A, 1f);
		ptAssign.Add(LetterType.B, 0.33f);
		ptAssign.Add(LetterType.C, 0.33f);
		ptAssign.Add(LetterType.D, .5f);
		ptAssign.Add(LetterType.E, 1f);
		ptAssign.Add(LetterType.F, 0.25f);
		ptAssign.Add(LetterType.G, 0.5f);
		ptAssign.Add(LetterType.H, 0.25f);
		ptAssign.Add(LetterType.I, 1f);
		ptAssign.Add(LetterType.J, 0.125f);
		ptAssign.Add(LetterType.K, 0.2f);
		ptAssign.Add(LetterType.L, 0.75f);
		ptAssign.Add(LetterType.M, 0.33f);
		ptAssign.Add(LetterType.N, 0.75f);
		ptAssign.Add(LetterType.O, 1f);
		ptAssign.Add(LetterType.P, 0.33f);
		ptAssign.Add(LetterType.Q, 0.1f);
		ptAssign.Add(LetterType.R, 0.75f);
		ptAssign.Add(LetterType.S, 0.8f);
		ptAssign.Add(LetterType.T, 0.8f);
		ptAssign.Add(LetterType.U, 1f);
		ptAssign.Add(LetterType.V, 0.25f);
		ptAssign.Add(LetterType.W, 0.25f);
		ptAssign.Add(LetterType.X, 0.125f);
		ptAssign.Add(LetterType.Y, 0.25f);
		ptAssign.Add(LetterType.Z, 0.1f);
		
		for(int i = 0; i < mLetters.Count; ++i)
		{
			mLetters[i].StandardValue = ptAssign[mLetters[i].Type];
		}
	}
    #endregion
    
}
