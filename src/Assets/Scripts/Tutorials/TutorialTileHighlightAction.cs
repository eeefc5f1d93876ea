/*
 * Tutorial step that highlights every board tile of the given boost types over a dark overlay.
 * Start hides GameHUD, creates the overlay, flags the highlight as active, marks the game and
 * obstacle tiles at the matching indices, and starts a 0.6 s fade to 0.75 alpha. ActiveUpdate runs
 * that fade by hand and calls EndAction when it completes. End clears the highlights and starts a
 * 0.3 s fade to 0. Its callback, Ended, clears the flag, destroys the overlay and finishes the
 * action, so the step ends only once ActiveUpdate has carried the fade-out through.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialTileHighlightAction : BaseAction
{
	private List<BoostType> HighlightTypes;
	/// <summary>
	/// Grid indices collected in Start. Start, End and Contains all depend on it, so Contains and
	/// End need Start to have run.
	/// </summary>
	private List<int> Highlights;

    private GameObject mDarken;
    private SpriteRenderer mSprite;

    /// <summary>
    /// Fade state shared by the fade-in from Start and the fade-out from End. Each sets all of it
    /// before setting PlayDarken.
    /// </summary>
    bool PlayDarken;
    float mTime;
    float mTicker;

    float startAlpha;
    float endAlpha;

    System.Action EndAction;

	public TutorialTileHighlightAction(List<BoostType> boostTypes)
	{
		HighlightTypes = boostTypes;
		Initialize();
	}

    public override void Initialize()
	{
		
	}

    public override void ActiveUpdate()
    {
        if (PlayDarken == false) return;
        
        // The fade is linear: alpha = start + (end − start) × ticker / time. For example, 0.3 s
        // into the 0.6 s fade-in gives 0 + 0.75 × 0.5 = 0.375. At or past mTime, the alpha snaps
        // to endAlpha, the fade stops, and EndAction runs once.
        mTicker += Time.deltaTime;
        
        if (mTicker >= mTime) 
        {
            PlayDarken = false;
            mSprite.color = new Color(0, 0, 0, endAlpha);
            EndAction();
        }
        else
        {
            float alpha = mTicker / mTime;
            float diff = endAlpha - startAlpha;
            float newAlpha = (diff * alpha) + startAlpha;

            mSprite.color = new Color(0, 0, 0, newAlpha);
        }
    }

	public override bool Start() {
		base.Start ();
        DialogManager.Instance.Hide("GameHUD", null);
        Game.Instance.Tutorials.GameHUDHidden = true;

        // Starts fully transparent so the fade-in begins from clear.
        mDarken = GameUtils.CreateDarkenAt750();
        mSprite = mDarken.GetComponent<SpriteRenderer>();
        mSprite.color = new Color(0, 0, 0, 0);

        Game.Instance.Tutorials.HighlightActive = true;
        Highlights = new List<int>();
        
		for(int i = 0; i < HighlightTypes.Count; i++)
		{
			// Indices for each type are appended in the order the types were given.
			Highlights.AddRange(Globals.Grid.GetIndicesOfBoostType(HighlightTypes[i]));
		}

		for(int i = 0; i < Highlights.Count; i++)
		{
            // An index can hold a game tile, an obstacle tile or both, and each one present is
            // highlighted.
            GameTile tile = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(Highlights[i]);
            if(tile != null)
            {
                tile.Highlight(true);
            }
            ObstacleTile obstacle = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(Highlights[i]);
            if (obstacle != null)
            {
                obstacle.Highlight(true);
            }
		}

        mTime = 0.6f;
        mTicker = 0f;
        startAlpha = 0f;
        endAlpha = 0.75f;
        PlayDarken = true;
        EndAction = Started;

		return true;
	}

    public void UpdateDarken(float f)
    {
        // Sets the overlay alpha directly, outside the timed fade.
        mSprite.color = new Color(0, 0, 0, f);
    }
    
    public void Started()
    {
    }
    
    public void Ended()
    {
        Game.Instance.Tutorials.HighlightActive = false;
        GameObject.Destroy(mDarken);
        // The base End runs only here, after the fade-out, not in the overridden End.
        base.End();
    }

	/// <summary>
	/// The un-highlighting happens at once, but the step's base completion waits for the 0.3 s
	/// fade-out to call Ended.
	/// </summary>
	public override void End() 
	{
		for(int i = 0; i < Highlights.Count; i++)
		{
            GameTile tile = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(Highlights[i]);
            if (tile != null)
            {
                tile.Highlight(false);
            }
            ObstacleTile obstacle = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(Highlights[i]);
            if (obstacle != null)
            {
                obstacle.Highlight(false);
            }
		}

        mTime = 0.3f;
        mTicker = 0f;
        startAlpha = 0.75f;
        endAlpha = 0f;
        PlayDarken = true;
        EndAction = Ended;
	}

	public bool Contains(int index)
	{
		// Linear search of the highlighted indices.
		for(int i = 0; i < Highlights.Count; i++)
		{
			if(Highlights[i] == index)
			{
				return true;
			}
		}
		return false;
	}

	public override bool CanStart()
	{
		return true;
	}
}
