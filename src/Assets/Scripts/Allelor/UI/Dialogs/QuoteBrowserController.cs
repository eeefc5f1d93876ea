/*
 * Drives a dialog that browses the quotes of completed levels in two views: a two-column vertical
 * grid of thumbnails and a horizontal pager of detail cards with favorite and like controls.
 * Initialize hides the header and background. Enter fades them in and locks the running level and
 * map. Entered runs when the header slide ends; it builds the list of completed levels and fills
 * one of the views. Both views reuse fixed pools of cards, precomputing a position for every
 * qualifying level and moving pool entries between ends as the user scrolls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuoteBrowserController : DialogController
{
	public GameObject Background;
	/// <summary>
	/// Cached once in Initialize so FadeBackground can set the alpha of every child graphic without
	/// searching the hierarchy on each tween frame.
	/// </summary>
	private Graphic[] mBackgroundGraphics;
	private Text mInitialLoadingText;

	public GameObject OtherError;
	public GameObject ConnectionError;
	
	public Text FilterText;
	public GameObject Header;
	
	public GameObject FiltersArea;
	public GameObject FiltersDarken;
	public GameObject FilterCarat;
	
	/// <summary>
	/// Category the lists are filtered by; LifeFocusType.None means no category filter, shown as
	/// "ALL".
	/// </summary>
	private LifeFocusType mCurrentCategory;
	private Dictionary<LifeFocusType, QB_FilterController> mCategoryButtons = new Dictionary<LifeFocusType, QB_FilterController>();
	
	private bool mSetColors = true;
	
	private bool mFavoriteFilter;
	public GameObject FavoritesOn;
	public GameObject FavoritesOff;
	
	/// <summary>
	/// Level IDs in play order, from the first level of Game.Instance.LevelSequence up to and
	/// including the last completed one. Rebuilt by InitializeLevels.
	/// </summary>
	private List<long> mCompletedLevels;
	
	/// <summary>
	/// Set at the end of LateInitialize; Update does nothing until then, and Entered uses it to run
	/// the one-time setup only on the first entry.
	/// </summary>
	private bool mLateInitialized;
	
	public bool SlidingFilters { get { return mFiltersEntering || mFiltersExiting; } }
	
	private RectTransform mFiltersRect;
	
	private bool mFiltersEntering;
	private bool mFiltersExiting;
	
	private bool mShowingFilters;
	
	public GameObject CancelIcon;
	public GameObject BackIcon;
	
	public Image ScrollHandle;
	
	/// <summary>
	/// Pooled detail cards. FillDetailView hands out slots in ascending list order, and
	/// StopDragging keeps that order when it recycles, so slot 0 is the leftmost loaded card and
	/// slot mLastDetailIndex is the rightmost.
	/// </summary>
	private List<QB_DetailController> mDetailPool = new List<QB_DetailController>();
	private Dictionary<long, QB_DetailController> mControllerFromLevelID = new Dictionary<long, QB_DetailController>();
	
	private float mModuleWidth = 580.0f;
	
	public GameObject DetailUI;
	public GameObject HorzScrollContent;
	public ScrollRect HorzScroller;
	public RectTransform HorzProgressBar;
	public RectTransform HorzPip;
	
	private RectTransform mHorzRect;
	
	private TweenSequence mHorzScrollSeq;
	private float mStartHorzTweenPos;
	private float mEndHorzTweenPos;
	
	/// <summary>
	/// Content-space position of every qualifying level's detail card, filled by FillDetailView.
	/// Entries are added with Add, so the dictionary must be cleared by RemoveAllDetails before
	/// each refill.
	/// </summary>
	private Dictionary<long, Vector2> mDetailPositions = new Dictionary<long, Vector2>();
	/// <summary>
	/// Size of the detail pool. BuildThisModule centres a window of this many cards on the focused
	/// level, (7 - 1) / 2 = 3 on each side.
	/// </summary>
	private int mMaxDetailCount = 7;
	
	public GameObject ShareArea;

	/// <summary>
	/// Level shown in the detail view, or 0 when the dialog should open on thumbnails.
	/// </summary>
	[HideInInspector] public long CurrentLevel;
	
	public GameObject PerLevelUI;
	public Text DetailLikeCountText;
	public Text DetailLevelNumberText;
	public GameObject DetailFilledHeart;
	public GameObject DetailEmptyHeart;
	private Image mDetailEmptyHeart;
	private Image mDetailFilledHeart;
	public GameObject LearnMoreArea;
	
	private bool mDetailFavorite;
	private bool mDetailFavToOff;
	private bool mDetailFavToOn;
	
	private bool mShowingPerLevelUI;
	
	private TweenSequence mFadeDetailContentSeq;
	
	private int mLastDetailIndex;
	
	public GameObject VertScrollContent;
	private RectTransform mVertRect;
	
	/// <summary>
	/// Pooled thumbnails, kept sorted by their level's place in mQualifiedLevels. RedrawThumbnails
	/// moves entries between the two ends as the grid scrolls.
	/// </summary>
	private List<QB_ThumbnailController> mThumbPool = new List<QB_ThumbnailController>();
	private List<QB_ThumbnailController> mVisibleThumbs = new List<QB_ThumbnailController>();
	/// <summary>
	/// Time.time of the last vertical scroll event. Update compares it against
	/// mSecondsToFadeScrollHandle to show or hide the scroll handle.
	/// </summary>
	private float mLastScrollEvent = 0.0f;
	
	private TweenSequence mScrollHandleSeq;
	private bool mScrollHandleHidden = false;
	private float mSecondsToFadeScrollHandle = 0.2f;
	private float mFadeScrollBarStartValue;
	
	/// <summary>
	/// Pool size for thumbnails; InitializeCardPools creates 18 of them.
	/// </summary>
	private float mMaxThumbnailsLoaded = 18.0f;
	private QB_ThumbnailController mSpecialThumb;
	
	/// <summary>
	/// Precomputed grid position for every qualifying level. Like mDetailPositions it is filled
	/// with Add, so RemoveAllThumbnails must clear it before FillThumbnails runs again.
	/// </summary>
	private Dictionary<long, Vector2> mThumbnailPositions = new Dictionary<long, Vector2>();
	
	private List<long> mQualifiedLevels;
	
	private float SCREEN_WIDTH { get { return DialogManager.Instance.UISize.x; } }
	
	/// <summary>
	/// Visible thumbnails whose cards were still unloaded when RedrawThumbnails started loading
	/// them. When this empties, off-screen cards are loaded.
	/// </summary>
	private List<long> mLoadingLevels = new List<long>();
	
	/// <summary>
	/// Y positions of the levels held by the last and first pooled thumbnails. They are refreshed
	/// whenever the pool is filled or rotated.
	/// </summary>
	private float mLastY;
	private float mFirstY;
	
	private bool mShowingThumbnails;
	
	public GameObject NoResults;
	private Image mNoResultsIcon;
	private Graphic[] mNoResultsGraphics;
	private TweenSequence mNoResultsSeq;
	
	public ScrollRect VertScrollRect;
	
	/// <summary>
	/// Set once the visible cards have been collected and loading started for the current slow or
	/// stopped scroll. It is cleared by fast scrolling or by any pool rotation, which makes the
	/// next slow call collect and load the visible cards again.
	/// </summary>
	private bool mEffectivelyStopped;
	/// <summary>
	/// Index of the last active thumbnail in mThumbPool; count of qualifying levels, capped at the
	/// pool size, minus one.
	/// </summary>
	private int mLastThumbIndex;

	///Start
	public override bool Initialize(string name)
	{
		// The header is shifted up 150 here, and Enter slides it down by the same 150 to its
		// laid-out place.
		base.Initialize(name);

		mBackgroundGraphics = Background.GetComponentsInChildren<Graphic>();
		FadeBackground(0);
		
		DetailUI.SetActive(false);
		
		SetColor(LifeFocusType.None);
		
		MoveBy(Header, new Vector3(0, 150, 0));
		
		return true;
	}
	
	/// <summary>
	/// Sets the alpha of every background graphic to f and keeps each colour's RGB. It is used as a
	/// tween callback, with f going from 0 to 1.
	/// </summary>
	public void FadeBackground(float f)
	{
		for(int i = 0;i < mBackgroundGraphics.Length;i++)
		{
			Color temp = mBackgroundGraphics[i].color;
			mBackgroundGraphics[i].color = new Color(temp.r, temp.g, temp.b, f);
		}
	}
	
	///After first time
	public void LateInitialize()
	{
		//Filters
		SetupFilters();
		// Starts on the "all categories" filter with the favorites filter off, matching the None
		// colour that Initialize already applied.
		mCategoryButtons[LifeFocusType.None].Select();
		mCurrentCategory = LifeFocusType.None;
		
		FiltersDarken.GetComponent<Image>().color = new Color(0, 0, 0, 0);
		
		mFavoriteFilter = false;
		
		mFiltersRect = FiltersArea.GetComponent<RectTransform>();
		
		mHorzRect = HorzScrollContent.GetComponent<RectTransform>();
		
		FavoritesOn.SetActive(false);
		FavoritesOff.SetActive(true);
		
		PopulateShareIcons();
		
		DetailUI.SetActive(false);
		mDetailFilledHeart = DetailFilledHeart.GetComponent<Image>();
		mDetailEmptyHeart = DetailEmptyHeart.GetComponent<Image>();
		
		mVertRect = VertScrollContent.GetComponent<RectTransform>();
		
		mNoResultsIcon = NoResults.GetComponentInChildren<Image>();
		mNoResultsGraphics = NoResults.GetComponentsInChildren<Graphic>();
		
		mInitialLoadingText = Background.GetComponentInChildren<Text>();
		
		// The pools must exist before InitializeLevels and the first fill, because every fill only
		// reuses pool entries.
		InitializeCardPools();
		
		InitializeLevels();
		
		mLateInitialized = true;
	}

	///Quit
	public override void Terminate()
	{
		base.Terminate();
	}
	
	public override void Enter()
	{
		// Clears any level requested earlier. A SetData call therefore only takes effect if it
		// comes after Enter and before the header slide calls Entered.
		CurrentLevel = 0;
		// The level and map are locked while the dialog is open; Exit resumes both.
		if(Game.Instance.CurrentLevel != null)
			Game.Instance.CurrentLevel.Lock();
		if(Game.Instance.CurrentMapManager != null)
			Game.Instance.CurrentMapManager.Lock();
		
		base.Enter();
		
		Tween.CreateSequence("FadeQB", gameObject, null, 0.0f).
			AddClip(Tween.OnUpdate(FadeBackground, 0.3f, EaseType.EaseOutQuad, 0.0f)).
			Play();
		
		// Entered is the completion callback of this slide, so the views are built only after the
		// header has arrived, about 0.7 s after Enter.
		SlideDown(Header, 150, 0.5f, Entered, 0.2f, EaseType.EaseOutQuint);
		
		// This listener is removed in Exit, so the two calls stay paired across each open and
		// close.
		Signal.AddListener(SigType.BackButton, HandleBackButton, true);

		TelemetryManager.ProcessViewQuoteBrowser();
	}
	
	public override void Entered()
	{
		base.Entered();
		
		if(!mLateInitialized)
			LateInitialize();
		else
		{
			// On later entries the previous grid is cleared and the completed-level list is read
			// again, because progress may have changed while the dialog was closed.
			RemoveAllThumbnails();
			InitializeLevels();
		}
		
		//Hide initial text
		Tween.CreateSequence("FadeOutLoadingText", gameObject, null, 0.0f).
			AddClip(Tween.OnUpdate(FadeOutInitialLoadingText, 0.3f, EaseType.EaseInQuad, 0.0f)).
			Play();
		
		// A CurrentLevel of 0 opens the grid. Any other value opens the pager on that level, so
		// the filtered list has to be built first.
		if(CurrentLevel == 0)
		{
			FillThumbnails();
		}
		else
		{
			mQualifiedLevels = GetFilteredLevelList();
			FillDetailView(CurrentLevel);
		}
	
	}
	
	/// <summary>
	/// Tween callback that drives the loading text alpha from 1 down to 0 as f goes from 0 to 1.
	/// </summary>
	private void FadeOutInitialLoadingText(float f)
	{
		Color tempcolor = mInitialLoadingText.color;
		mInitialLoadingText.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, 1 - f);
	}
	
	public void SetData(long levelID = 0)
	{
		CurrentLevel = levelID;
	}
	
	public override void Exit(bool terminate)
	{
		if(Game.Instance.CurrentMapManager != null)
			Game.Instance.CurrentMapManager.Resume();
		if(Game.Instance.CurrentLevel != null)
			Game.Instance.CurrentLevel.Resume(true, false);
		
		// Stops any running handle fade, then sets the handle alpha to 0 (1 - 1), so the next open
		// starts with a hidden handle.
		if(mScrollHandleSeq != null)
			mScrollHandleSeq.ForceKill();
		
		FadeOutScrollBar(1);
		
		base.Exit(terminate);
		
		Signal.RemoveListener(SigType.BackButton, HandleBackButton);
		
		Exited();
	}
	
	public override void Update()
	{
		if(!mLateInitialized)
			return;

		// The handle fades out once 0.2 s pass without a scroll event and fades back in when a new
		// event arrives. The hidden flag keeps each fade from restarting every frame.
		if(!mScrollHandleHidden && mLastScrollEvent + mSecondsToFadeScrollHandle < Time.time)
		{
			HideScrollHandle();
		}
		
		if(mScrollHandleHidden && mLastScrollEvent + mSecondsToFadeScrollHandle > Time.time)
		{
			ShowScrollHandle();
		}
	}
	
	///BACK
	public void HandleExit()
	{
		// Back from the grid closes the dialog; back from the pager returns to the grid.
		if(mShowingThumbnails)
		{
			///Exit dialog.
			DialogManager.Instance.Remove("QuoteBrowserDialog");
		}
		else
		{
			FillThumbnails();
		}
	}
	
	private void InitializeCardPools()
	{
		///Build some pooled cards here.
		for(int i = 0;i < mMaxThumbnailsLoaded;i++)
		{
			QB_ThumbnailController thumbController = (QB_ThumbnailController)DialogManager.Instance.AddModule("QB_ThumbnailModule", this, VertScrollContent);
			thumbController.gameObject.SetActive(false);
			
			mThumbPool.Add(thumbController);
		}
		
		//Build some pooled cards for detail view.
		for(int i = 0;i < mMaxDetailCount;i++)
		{
			QB_DetailController controller = (QB_DetailController)DialogManager.Instance.AddModule("QB_DetailModule", this, HorzScrollContent);
			
			mDetailPool.Add(controller);
			mDetailPool[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Keeps the 18 pooled thumbnails covering the scroll position and starts loading cards once
	/// scrolling slows. Each call moves at most one thumbnail from the top end to the bottom and
	/// one from the bottom to the top. The force flag, used after the fly-in, makes the visible
	/// cards load again even if they were already handled.
	/// </summary>
	public void RedrawThumbnails(bool force = false)
	{
		if(mQualifiedLevels.Count == 0)
			return;
		
		if(force)
		{
			mEffectivelyStopped = false;
		}
		
		float CARD_HEIGHT = 600;
		
		float amount = mVertRect.anchoredPosition.y;
		
		// amount is the upward scroll of the content. If the last pooled card's y lies within 1136
		// + 600 = 1736 below it, the first thumbnail moves to the next level. Example: mLastY =
		// -3150 and amount = 1500 give 3150 - 1500 = 1650 < 1736, so one card is recycled
		// downward.
		if(-mLastY - amount < 1136 + CARD_HEIGHT && mThumbPool[mLastThumbIndex].LevelID != mQualifiedLevels[mQualifiedLevels.Count - 1])
		{
			mEffectivelyStopped = false;
			long firstIndex = mQualifiedLevels[mQualifiedLevels.IndexOf(mThumbPool[mLastThumbIndex].LevelID) + 1];
			QB_ThumbnailController newFirst = mThumbPool[0];
			mThumbPool.RemoveAt(0);
			
			newFirst.SetPosition(mThumbnailPositions[firstIndex]);
			newFirst.SetData(firstIndex);
			
			mThumbPool.Add(newFirst);
			
			mFirstY = mThumbnailPositions[mThumbPool[0].LevelID].y;
			mLastY = mThumbnailPositions[mThumbPool[mLastThumbIndex].LevelID].y;
		}
		
		// The mirror case: once the first card's y is less than 600 under the scroll offset, the
		// last thumbnail moves to the level before it. Example: mFirstY = -700 and amount = 1200
		// give 500 < 600.
		if(amount + mFirstY < CARD_HEIGHT && mThumbPool[0].LevelID != mQualifiedLevels[0])
		{
			mEffectivelyStopped = false;
			long lastID = mQualifiedLevels[mQualifiedLevels.IndexOf(mThumbPool[0].LevelID) - 1];
			QB_ThumbnailController newLast = mThumbPool[mLastThumbIndex];
			mThumbPool.RemoveAt(mLastThumbIndex);
			
			newLast.SetPosition(mThumbnailPositions[lastID]);
			newLast.SetData(lastID);
			
			mThumbPool.Insert(0, newLast);
			
			mFirstY = mThumbnailPositions[mThumbPool[0].LevelID].y;
			mLastY = mThumbnailPositions[mThumbPool[mLastThumbIndex].LevelID].y;
		}
		
		// Cards only load when the vertical speed is under 400, so a fast fling does not start
		// loads for cards that are about to leave view.
		if(VertScrollRect.velocity.magnitude < 400)
		{
			if(!mEffectivelyStopped) //This is if we haven't loaded the visible cards yet.
			{
				mEffectivelyStopped = true;
			
				mVisibleThumbs.Clear();
				//This is probably wasteful
				for(int i = 0;i <= mLastThumbIndex;i++)
				{
					float pos = mThumbnailPositions[mThumbPool[i].LevelID].y;
					// Cards above the scroll offset are skipped. The pool is sorted top to bottom,
					// so the loop stops at the first card more than 1136 + 350 below the offset.
					if(pos > -amount)
						continue;
					if(pos < -(amount + 1136 + 350 ))
						break;
					
					mVisibleThumbs.Add(mThumbPool[i]);
					
				}
				
				// The unloaded visible cards are recorded before any LoadCard call, so the list is
				// complete by the time the loads start.
				mLoadingLevels.Clear();
				for(int i = 0;i < mVisibleThumbs.Count;i++)
				{
					if(!mVisibleThumbs[i].Loaded)
					{
						mLoadingLevels.Add(mVisibleThumbs[i].LevelID);
					}
				}
				
				for(int i = 0;i < mVisibleThumbs.Count;i++)
				{
					mVisibleThumbs[i].LoadCard();
				}
				
				// If every visible card was already loaded, no VisibleCardLoaded report will come,
				// so the off-screen cards are loaded at once.
				if(mLoadingLevels.Count == 0)
				{
					LoadOffScreenCards();
				}
			}
		}
		else
		{
			mEffectivelyStopped = false;
		}
	}
	
	/// <summary>
	/// Called when a thumbnail's card has loaded. Reports for levels that are not awaited are
	/// ignored, and the last awaited visible card triggers loading of the rest of the pool.
	/// </summary>
	public void VisibleCardLoaded(long levelID)
	{
		if(mLoadingLevels.Contains(levelID))
			mLoadingLevels.Remove(levelID);
		else
			return;
		
		if(mLoadingLevels.Count == 0)
		{
			LoadOffScreenCards();
		}
	}
	
	private void LoadOffScreenCards()
	{
		// Loads every pooled thumbnail, including ones deactivated for lack of levels.
		for(int i = 0;i < mThumbPool.Count;i++)
		{
			mThumbPool[i].LoadCard();
		}
	}
	
	public void VertScrollMoved()
	{
		// Scroll events are ignored while the pager is shown.
		if(!mShowingThumbnails)
			return;
		
		ScrollviewUpdated();
		RedrawThumbnails();
	}
	
	
	///MAIN SCROLLVIEW FUNCTIONS
	public void FillThumbnails()
	{
		mVertRect.anchoredPosition = Vector2.zero;
		
		mShowingThumbnails = true;
		
		CancelIcon.SetActive(true);
		BackIcon.SetActive(false);
		
		NoResults.SetActive(false);
		FadeInNoResults(0);
		
		RemoveAllDetails();
		
		if(mScrollHandleSeq != null)
			mScrollHandleSeq.ForceKill();
		FadeOutScrollBar(1);
		
		Signal.RemoveListener(SigType.AssetBundleTimeout, HandleTimeout);
		
		if(IsExiting)
			return;
		
		DialogManager.Instance.Remove("LoadingLightDialog");
		
		float spacing = 350;
		float startY = spacing;
		
		float cardDelay = 0.2f;
		
		bool startInRightColumn = false;
		// Column offset from the centre: 177 when Utils.ScreenRatio() is above 0.65, otherwise
		// 150.
		float n_x = Utils.ScreenRatio() > 0.65 ? 177 : 150;
		
		mQualifiedLevels = GetFilteredLevelList();
		
		///Calculate positions for thumbnails
		bool left = !startInRightColumn;
		for(int i = 0;i < mQualifiedLevels.Count;i++)
		{
			// Levels alternate left and right, and y drops by 350 after each right card. Example:
			// index 0 goes to (-n_x, -350), index 1 to (n_x, -350), and index 2 to (-n_x, -700).
			mThumbnailPositions.Add(mQualifiedLevels[i], new Vector2(left ? -n_x : n_x, -startY));
			
			if(!left) {
				startY += spacing;
			}
			left = !left;
		}

		///Show some thumbnails
		int cardsToFlyIn = mQualifiedLevels.Count < 6 ? mQualifiedLevels.Count : 6;
		mLastThumbIndex = 0;
		for(int i = 0;i < mThumbPool.Count;i++)
		{
			if(i < mQualifiedLevels.Count)
			{
				QB_ThumbnailController thumb = mThumbPool[i];
				
				thumb.gameObject.SetActive(true);
				thumb.SetData(mQualifiedLevels[i]);
				thumb.SetPosition(mThumbnailPositions[mQualifiedLevels[i]]);
				
				if(i < cardsToFlyIn)
				{
					thumb.MoveBy(thumb.gameObject, new Vector3(0, -1100, 0));
					if (i < cardsToFlyIn - 1)
						thumb.SlideUp(thumb.gameObject, 1100, 0.75f, null, cardDelay + 0.1f * i, EaseType.EaseOutQuint);
					else
						thumb.SlideUp(thumb.gameObject, 1100, 0.75f, delegate() 
							{
								RedrawThumbnails(true);
							}, cardDelay + 0.1f * i, EaseType.EaseOutQuint);
				}
				
				mLastThumbIndex = i;
			}
			else
			{
				mThumbPool[i].gameObject.SetActive(false);
			}
		}
		// With no qualifying levels, the first and last positions stay unset and the "no results"
		// panel fades in, showing the "all" icon or the icon of the selected category.
		if(mQualifiedLevels.Count > 0)
		{
			mFirstY = mThumbnailPositions[mThumbPool[0].LevelID].y;
			mLastY = mThumbnailPositions[mThumbPool[mLastThumbIndex].LevelID].y;
		}
		else
		{
			NoResults.SetActive(true);
			if(mCurrentCategory == LifeFocusType.None)
			{
				mNoResultsIcon.sprite = ResourceManager.GetSprite("Icon_AllQuotes");
			}
			else
			{
				mNoResultsIcon.sprite = ResourceManager.GetSprite("Icon_" + GameUtils.GetNaturalThemeName(mCurrentCategory));
			}
			
			if(mNoResultsSeq != null)
				mNoResultsSeq.ForceKill();
			mNoResultsSeq = Tween.CreateSequence("NoContentFade", gameObject, null, 0.3f);
			
			mNoResultsSeq.AddClip(Tween.OnUpdate(FadeInNoResults, 0.7f, EaseType.EaseInOutQuad, 0));
			mNoResultsSeq.Play();
		}
		
		///Set scroll rect
		VertScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, (mQualifiedLevels.Count + 1 + (startInRightColumn ? 1 : 0))/2 * spacing + 100);
	}
	
	private void FadeInNoResults(float f)
	{
		for(int i = 0;i < mNoResultsGraphics.Length;i++)
		{
			Color temp = mNoResultsGraphics[i].color;
			mNoResultsGraphics[i].color = new Color(temp.r, temp.g, temp.b, f);
		}
	}
	
	/// <summary>
	/// Hides every thumbnail, clears their positions, and collapses the scroll content. It also
	/// clears the pager, so a following FillThumbnails or FillDetailView starts empty.
	/// </summary>
	public void RemoveAllThumbnails()
	{
		mThumbnailPositions.Clear();
		for(int i = 0;i < mThumbPool.Count;i++)
		{
			mThumbPool[i].gameObject.SetActive(false);
		}
		
		VertScrollContent.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		
		RemoveAllDetails();
	}
	
	private void ScrollviewUpdated()
	{
		mLastScrollEvent = Time.time;
	}
	
	private void ShowScrollHandle()
	{
		if(mScrollHandleHidden)
		{
			// Records the current alpha so the fade-in continues from a partly faded handle
			// instead of jumping to 0.
			mFadeScrollBarStartValue = ScrollHandle.color.a;
			mScrollHandleHidden = false;
			
			if(mScrollHandleSeq != null)
				mScrollHandleSeq.ForceKill();
			
			mScrollHandleSeq = Tween.CreateSequence("ShowHandle", gameObject, null, 0).
					AddClip(Tween.OnUpdate(FadeInScrollBar, 0.2f, EaseType.Linear, 0));
			mScrollHandleSeq.Play();
		}
	}
	
	private void HideScrollHandle()
	{
		if(!mScrollHandleHidden)
		{
			mScrollHandleHidden = true;
			
			mScrollHandleSeq = Tween.CreateSequence("HideHandle", gameObject, null, 0).
				AddClip(Tween.OnUpdate(FadeOutScrollBar, 0.5f, EaseType.Linear, 0));
			mScrollHandleSeq.Play();
		}
	}
	
	private void FadeOutScrollBar(float f)
	{
		Color tempcolor = ScrollHandle.color;
		ScrollHandle.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, 1 - f);
	}
	
	private void FadeInScrollBar(float f)
	{
		Color tempcolor = ScrollHandle.color;
		
		//Start from the current alpha and tween to full opacity.
		float alpha = (1.0f - mFadeScrollBarStartValue) * f + mFadeScrollBarStartValue;
		
		ScrollHandle.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, alpha);
	}
	
	///DETAIL SCROLLVIEW FUNCTIONS
	public void RemoveAllDetails()
	{
		DetailUI.SetActive(false);
		mDetailPositions.Clear();
		for(int i = 0;i < mDetailPool.Count;i++)
		{
			mDetailPool[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Switches to the pager centred on levelID. It sizes the horizontal content for all qualifying
	/// levels, precomputes every card position, and hands pool slots to the up to seven levels
	/// around the target. It then starts the target's load and jumps the scroller to it. levelID
	/// must be in mQualifiedLevels for the final position lookup to succeed.
	/// </summary>
	public void FillDetailView(long levelID = 0)
	{
		mShowingThumbnails = false;
		CancelIcon.SetActive(false);
		BackIcon.SetActive(true);
		
		if(IsExiting)
			return;
		
		if(mScrollHandleSeq != null)
			mScrollHandleSeq.ForceKill();
		FadeOutScrollBar(1);
		
		CurrentLevel = levelID;
		mControllerFromLevelID = new Dictionary<long, QB_DetailController>();
		
		// Padding that lets the first and last 580-wide modules sit centred. Example: a 640-wide
		// UI gives (640 - 550) / 2 = 45, so card 0 is centred at 45 + 290 = 335, card 1 at 915,
		// and 3 levels need 3 × 580 + 90 = 1830 content.
		float horzGap = (SCREEN_WIDTH - 550)/2;
		float contentW = mQualifiedLevels.Count * mModuleWidth + horzGap * 2;
		HorzScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(contentW, 0);
		
		float maxX = contentW - SCREEN_WIDTH;
		
		float startX = -SCREEN_WIDTH/2;
		
		DetailUI.SetActive(true);
		
		ShowInfo();
		mLastDetailIndex = 0;
		for(int i = 0;i < mQualifiedLevels.Count;i++)
		{
			float posX = mModuleWidth * i + horzGap + mModuleWidth/2;
			
			mDetailPositions.Add(mQualifiedLevels[i], new Vector2(posX,-65));
			
			if(BuildThisModule(i, levelID))
			{
				QB_DetailController controller = mDetailPool[mLastDetailIndex];
				controller.SetData(mQualifiedLevels[i]);
				controller.gameObject.SetActive(true);
				controller.Position = posX;
				controller.SetPosition(new Vector2(posX, -65));
				mControllerFromLevelID.Add(mQualifiedLevels[i], controller);
				mLastDetailIndex++;
				if(mQualifiedLevels[i] == levelID)
				{
					// If the target card is already loaded, the neighbour loads that
					// FirstCardLoaded would trigger are started directly.
					if(controller.Loaded)
						FirstCardLoaded(CurrentLevel);
					else
						controller.LoadCard();
				}
			}
		}
		for(int i = mLastDetailIndex;i < mMaxDetailCount;i++)
		{
			mDetailPool[i].gameObject.SetActive(false);
		}
		// mLastDetailIndex becomes the index of the last filled slot rather than the count of
		// filled slots.
		if(mLastDetailIndex > 0)
			mLastDetailIndex -= 1;
		
		// Converts the target's centre into a normalized scroll position. Example: with the
		// 3-level content above, maxX = 1830 - 640 = 1190, and level 2 at 1495 gives (1495 - 320)
		// / 1190 ≈ 0.99.
		float currentX = (mDetailPositions[levelID].x + startX)/maxX;
		
		HorzScroller.horizontalNormalizedPosition = currentX;

	}
	
	/// <summary>
	/// Once the focused card loads, all other pooled detail cards load. A report for a level that
	/// is no longer current is ignored.
	/// </summary>
	public void FirstCardLoaded(long levelID)
	{
		if(levelID != CurrentLevel)
			return;
		
		for(int i = 0;i < mDetailPool.Count;i++)
		{
			if(mDetailPool[i].LevelID == levelID)
				continue;
			mDetailPool[i].LoadCard();
		}
	}
	
	/// <summary>
	/// Decides whether list index i falls inside the seven-card window around focusLevel, shifting
	/// the window inward near either end so it stays seven wide. Example with 20 levels: focus
	/// index 10 takes 7..13. Focus index 1 gets rightDiff 2, so it takes 0..6. Focus index 18 gets
	/// leftDiff 2 and a start of 13, so it takes 13..19.
	/// </summary>
	private bool BuildThisModule(int i, long focusLevel)
	{
		int oneSide = (mMaxDetailCount - 1)/2;
		
		int index = mQualifiedLevels.IndexOf(focusLevel);
		
		//Level we need
		if(index == i)
			return true;
		
		//We have enough levels to show
		if(mMaxDetailCount >= mQualifiedLevels.Count)
			return true;
		
		//Levels onscreen and horizontal buffer
		if(Mathf.Abs(index - i) <= (mMaxDetailCount-1)/2)
			return true;
		
		//Main side
		///Left
		int rightDiff = oneSide - index;
		if(rightDiff > 0 && i <= index + oneSide + rightDiff)
			return true;
		
		///Right
		int leftDiff = index - (mQualifiedLevels.Count - 1) + oneSide;
		if(leftDiff > 0)
		{
			int leftStart = index - oneSide - leftDiff;
			if(i >= leftStart)
				return true;
		}
		
		return false;
	}
	
	public void HorzScrollMoved()
	{
		if(mShowingThumbnails)
			return;
		
		UpdatePip();
	}
	
	/// <summary>
	/// Snaps the pager after a drag or arrow press. A drag past 1/20 of a module (29 units) moves
	/// one card toward the drag, and the content is tweened to that card. The pool is then recycled
	/// by at most one card at each end around the new level, and that level's card is loaded. With
	/// arrowPress set, the caller has already chosen the level and starts its own tween.
	/// </summary>
	public void StopDragging(bool arrowPress = false)
	{
		float currentPos = mHorzRect.anchoredPosition.x;
		float currentLevelPos = mDetailPositions[CurrentLevel].x;
		
		float horzGap = (SCREEN_WIDTH - 550)/2;
		float offsetToMiddle = horzGap + mModuleWidth/2;
		
		// Turns the content offset into the content x that sits at the viewport's module centre,
		// so it can be compared with a card position.
		currentPos -= offsetToMiddle;
		currentPos = -currentPos;
		
		// The pool bounds are read before CurrentLevel changes; the current position is read again
		// after the swipe decision.
		float smallestX = mDetailPositions[mDetailPool[0].LevelID].x;
		float largestX = mDetailPositions[mDetailPool[mLastDetailIndex].LevelID].x;
		
		float extraRender = 1000f;
		
		if(!arrowPress)
		{
			//Swipes
			if(currentPos - currentLevelPos > mModuleWidth/20)
			{
				//Right
				int currentIndex = GetCurrentLevelIndex();
				
				if(currentIndex < mLastDetailIndex)
					currentIndex++;
				
				CurrentLevel = mDetailPool[currentIndex].LevelID;
			}
			else if(currentPos - currentLevelPos < -mModuleWidth/20)
			{
				//Left
				int currentIndex = GetCurrentLevelIndex();
				
				if(currentIndex - 1 >= 0)
					currentIndex--;
				
				CurrentLevel = mDetailPool[currentIndex].LevelID;
			}

			// Target offset that centres the card. Example: posX 915 with offsetToMiddle 45 + 290
			// = 335 gives -915 + 335 - 15 = -595.
			mEndHorzTweenPos = -mDetailPositions[CurrentLevel].x + offsetToMiddle - 15;
			mStartHorzTweenPos = mHorzRect.anchoredPosition.x;
			
			// Duration scales with distance: 0.4 × (|Δ| / 1160 + 0.5), so a 580 move takes 0.4 s
			// and no move takes 0.2 s. The easing reads the fling speed before the velocity is
			// zeroed below.
			float distance = Mathf.Abs((mEndHorzTweenPos - mStartHorzTweenPos)/(2*mModuleWidth)) + 0.5f;
			mHorzScrollSeq = Tween.CreateSequence("MoveHorzScroller", gameObject, SettleOnDetail, 0).
				AddClip(Tween.OnUpdate(MoveHorzScroller, 0.4f * distance, 
					HorzScroller.velocity.magnitude > 400 ? EaseType.EaseOutQuad : EaseType.EaseOutSine, 0));
			HorzScroller.velocity = Vector2.zero;
			
			mHorzScrollSeq.Play();
		}
		currentLevelPos = mDetailPositions[CurrentLevel].x;
		
		//Load new stuff in/out
		//Check to right
		if(largestX - currentLevelPos < SCREEN_WIDTH/2 + extraRender && mDetailPool[mLastDetailIndex].LevelID != mQualifiedLevels[mQualifiedLevels.Count - 1])
		{
			long firstIndex = mQualifiedLevels[mQualifiedLevels.IndexOf(mDetailPool[mLastDetailIndex].LevelID) + 1];
			QB_DetailController newFirst = mDetailPool[0];
			mDetailPool.RemoveAt(0);
			
			newFirst.SetPosition(mDetailPositions[firstIndex]);
			newFirst.SetData(firstIndex);
			
			mDetailPool.Add(newFirst);
		}
		
		//Check to left
		if(currentLevelPos - smallestX < SCREEN_WIDTH/2 + extraRender && mDetailPool[0].LevelID != mQualifiedLevels[0])
		{
			long lastID = mQualifiedLevels[mQualifiedLevels.IndexOf(mDetailPool[0].LevelID) - 1];
			QB_DetailController newLast = mDetailPool[mLastDetailIndex];
			mDetailPool.RemoveAt(mLastDetailIndex);
			
			newLast.SetPosition(mDetailPositions[lastID]);
			newLast.SetData(lastID);
			
			mDetailPool.Insert(0, newLast);
		}
		
		mDetailPool[GetCurrentLevelIndex()].LoadCard();
	}
	
	/// <summary>
	/// Stops any snap tween so it does not fight the finger, and fades out the per-level info until
	/// the pager settles.
	/// </summary>
	public void StartDragging()
	{
		if(mHorzScrollSeq != null)
			mHorzScrollSeq.ForceKill();
		HideInfo();
	}
	
	/// <summary>
	/// Finds the pool slot holding CurrentLevel, falling back to slot 0 if none does.
	/// </summary>
	public int GetCurrentLevelIndex()
	{
		for(int i = 0;i < mDetailPool.Count;i++)
		{
			if(mDetailPool[i].LevelID == CurrentLevel)
			{
				return i;
			}
		}
		return 0;
	}
	
	///END
	
	public void InitializeLevels()
	{
		// An ID above 0 means at least one level is done. The loop copies LevelSequence up to and
		// including that ID, or the whole sequence if the ID is not in it.
		long lastLevel = Game.Instance.Progress.LastCompletedLevel;
		
		mCompletedLevels = new List<long>();
		
		SetColor(LifeFocusType.None);
		
		if(lastLevel > 0)
		{
			for (int i = 0; i < Game.Instance.LevelSequence.Count; i++)
			{
				mCompletedLevels.Add(Game.Instance.LevelSequence[i]);
				
				if (Game.Instance.LevelSequence[i] == lastLevel)
				{
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Handles an asset-bundle timeout by removing its own listener and closing the loading
	/// overlay.
	/// </summary>
	private void HandleTimeout()
	{
		Signal.RemoveListener(SigType.AssetBundleTimeout, HandleTimeout);
		DialogManager.Instance.Remove("LoadingLightDialog");
	}
	
	/// <summary>
	/// Shows the connection error for NoConnection and the generic error for every other batch
	/// status, then closes the loading overlay.
	/// </summary>
	private void PreLoadFailed()
	{
		Logger.Log("Preload failure : " + AssetBundleManager.Instance.BatchStatus.ToString());

		switch(AssetBundleManager.Instance.BatchStatus)
		{
		case BundleStatus.AssetError:
			OtherError.SetActive(true);
			break;
		
		case BundleStatus.NoConnection:
			ConnectionError.SetActive(true);
			break;
		
		default:
			OtherError.SetActive(true);
			break;
		}

		Logger.Log("Remove loading");
		DialogManager.Instance.Remove("LoadingLightDialog");
	}
	
	private List<long> GetFilteredLevelList()
	{
		List<long> qualifiedLevels = new List<long>();

		// Walks the completed levels backwards, so the most recently completed level comes first.
		// The favorites filter applies first, then the category filter.
		for (int i = mCompletedLevels.Count - 1; i >= 0; i--)
		{
			long quoteID = Game.Instance.Progress.GetLevelPhrase(mCompletedLevels[i]);
			if (mFavoriteFilter)
			{
				if(!Game.Instance.Progress.IsQuoteFavorite(quoteID))
				{
					continue;
				}
			}
			
			if(mCurrentCategory != LifeFocusType.None)
			{
				if(Game.Instance.Progress.GetQuoteTheme(quoteID) != mCurrentCategory)
				{
					continue;
				}
			}
			
			qualifiedLevels.Add(mCompletedLevels[i]);
		}

		return qualifiedLevels;
	}
	
	public void SetupFilters()
	{
		LifeFocusType[] focusArray = Utils.GetEnumArray<LifeFocusType>();
		
		// Creates a button for every enum value except the last one in the array, stacked 100
		// apart from 120 down: -120, -220, and so on.
		for(int i = 0;i < focusArray.Length - 1; i++)
		{
			QB_FilterController filter = (QB_FilterController)DialogManager.Instance.AddModule("QB_FilterDialog", this, FiltersArea);
			filter.SetData(focusArray[i]);
			
			filter.SetPosition(new Vector2(0, -(100 * i + 120)));
			
			mCategoryButtons.Add(focusArray[i], filter);
		}
		
		FiltersDarken.SetActive(false);
	}
	
	private void SetColor(LifeFocusType type)
	{
		Header.GetComponent<Image>().material = ColorUtils.LifeFocusRadialGrad(type);
		if(type == LifeFocusType.None)
		{
			FilterText.text = "ALL";
		}
		else
		{
			FilterText.text = GameUtils.GetNaturalThemeName(type).ToUpper();
		}
		
		// Places the carat 10 right of the label's half width. Example: a label 80 wide puts it at
		// x = 50.
		FilterCarat.GetComponent<RectTransform>().anchoredPosition = new Vector2(10 + FilterText.preferredWidth/2, 0);
	}
	
	public void SelectFilter(LifeFocusType theme)
	{
		NoResults.SetActive(false);
		
		// Choosing the active category again only closes the panel, without rebuilding the grid.
		if(theme == mCurrentCategory)
		{		
			HideFilters(false);
			return;
		}
		
		mCategoryButtons[mCurrentCategory].Unselect();
		mCategoryButtons[theme].Select();
		
		mCurrentCategory = theme;
		
		HideFilters(true);
	}
	
	public void HandleChangeFilter()
	{
		if(!mShowingFilters)
		{
			ShowFilters();
		}
		else
		{
			HideFilters();
		}
	}
	
	private void ShowFilters()
	{
		// Both slides ignore requests while either one is running. SlidingFilters exposes the same
		// state.
		if(mFiltersExiting || mFiltersEntering)
			return;
			
		mFiltersEntering = true;
		mShowingFilters = true;
		
		FiltersDarken.SetActive(true);
		Fade(FiltersDarken, 0.0f, 0.5f, 0.3f, null, 0.0f, EaseType.EaseOutSine);
		
		SlideDown(FiltersArea, 850.0f, 0.75f, delegate() {
			mFiltersEntering = false;
		},0.0f, EaseType.EaseOutQuint);
	}
	
	private void HideFilters(bool reload = true)
	{
		if(mFiltersExiting || mFiltersEntering)
			return;
			
		mFiltersExiting = true;
		mShowingFilters = false;
		mSetColors = false;
		
		Fade(FiltersDarken, 0.5f, 0.0f, 0.3f, null, 0.0f, EaseType.EaseOutQuad);
		
		// When the panel has left, the header takes the selected category's colour and label. With
		// reload, the grid is rebuilt under the new filter.
		SlideUp(FiltersArea, 850.0f, 0.3f, delegate() {
			mFiltersExiting = false;
			FiltersDarken.SetActive(false);
			
			SetColor(mCurrentCategory);
			
			if(reload) {
				RemoveAllThumbnails();
				FillThumbnails();
			}
		}, 0.0f, EaseType.EaseInQuad);
	}
	
	public void ToggleFavoriteFilter()
	{
		mFavoriteFilter = !mFavoriteFilter;
		
		FavoritesOn.SetActive(mFavoriteFilter);
		FavoritesOff.SetActive(!mFavoriteFilter);
		
		RemoveAllThumbnails();
		FillThumbnails();
	}
	
	private void PopulateShareIcons()
	{
		ShareButtonType[] shareArray = Utils.GetEnumArray<ShareButtonType>();
		
		List<ShareButtonType> shareList = new List<ShareButtonType>();
		
		for(int i = 0; i < shareArray.Length; i++)
		{
			if(!GameUtils.IsShareTypeEnabled(shareArray[i]))
				continue;
			
			shareList.Add(shareArray[i]);
		}
		
		float shareAreaWidth = ShareArea.GetComponent<RectTransform>().rect.width;
		
		// Divides the area into count + 1 columns and puts icons on the inner boundaries. Example:
		// 600 wide with 3 icons gives columns of 150 and icons at 150, 300 and 450.
		float shareColumnWidth = shareAreaWidth / (shareList.Count + 1);
		
		for(int i = 0; i < shareList.Count; i++)
		{
			QB_ShareController share = (QB_ShareController)DialogManager.Instance.AddModule("QB_ShareModule", this, ShareArea);
			share.SetData(shareList[i]);
			share.SetPosition(new Vector2(shareColumnWidth + (shareColumnWidth * i), 0));
		}
	}
	
	public void ArrowScroll(bool right)
	{
		// Arrow presses are ignored while an earlier arrow tween is still running; the completion
		// handler below clears the field to allow the next press.
		if(mHorzScrollSeq != null)
			return;
		
		if(right)
		{
			//Right arrow
			int currentIndex = GetCurrentLevelIndex();
			
			if(currentIndex + 1 <= mLastDetailIndex)
			{
				currentIndex++;
				HideInfo();
			}
			else
				return;
			
			CurrentLevel = mDetailPool[currentIndex].LevelID;
		}
		else
		{
			//Left arrow
			int currentIndex = GetCurrentLevelIndex();
			
			if(currentIndex - 1 >= 0)
			{
				currentIndex--;
				HideInfo();
			}
			else
				return;
			
			CurrentLevel = mDetailPool[currentIndex].LevelID;
		}
		
		// CurrentLevel is already the new card, so this call only recycles the pool and loads the
		// card; the tween below does the move, using a fixed 0.4 s duration.
		StopDragging(true);
		
		float horzGap = (SCREEN_WIDTH - 550)/2;
		float offsetToMiddle = horzGap + mModuleWidth/2;
		
		mEndHorzTweenPos = -mDetailPositions[CurrentLevel].x + offsetToMiddle - 15;
		mStartHorzTweenPos = mHorzRect.anchoredPosition.x;
		
		mHorzScrollSeq = Tween.CreateSequence("MoveHorzScroller", gameObject, SettleOnDetail, 0).
			AddClip(Tween.OnUpdate(MoveHorzScroller, 0.4f, 
				HorzScroller.velocity.magnitude > 400 ? EaseType.EaseOutQuad : EaseType.EaseOutSine, 0));
		HorzScroller.velocity = Vector2.zero;
		
		mHorzScrollSeq.SetOnComplete(delegate() { mHorzScrollSeq = null; });
		
		mHorzScrollSeq.Play();
	}
	
	/// <summary>
	/// Linear interpolation between the stored offsets; the tween's easing shapes f. Example: from
	/// -100 to -595 at f = 0.5 gives -347.5.
	/// </summary>
	public void MoveHorzScroller(float f)
	{
		float lerpPos = mStartHorzTweenPos + (mEndHorzTweenPos - mStartHorzTweenPos) * f;
		
		mHorzRect.anchoredPosition = new Vector2(lerpPos, 0);
	}
	
	/// <summary>
	/// Completion handler of the snap tweens. It drops the finished sequence and brings the
	/// per-level info back for the new card.
	/// </summary>
	public void SettleOnDetail()
	{
		if(mHorzScrollSeq != null)
		{
			mHorzScrollSeq.ForceKill();
			mHorzScrollSeq = null;
		}
		
		ShowInfo();
	}
	
	private void HideInfo()
	{
		PerLevelUI.SetActive(false);
		
		if(mFadeDetailContentSeq != null)
			mFadeDetailContentSeq.ForceKill();
		mFadeDetailContentSeq = Tween.CreateSequence("FadePerLevelUI", gameObject, null, 0).
			AddClip(Tween.OnUpdate(FadeOutPerLevelUI, 0.3f, EaseType.EaseInSine, 0));
		mFadeDetailContentSeq.Play();
	}
	
	public void ShowInfo()
	{
		PerLevelUI.SetActive(true);
		// All heart and text alphas go to 0 first, and only the heart matching the favorite state
		// fades back in.
		FadeInPerLevelManual(0, true);
		// The label shows the upper-case theme name of the current level.
		DetailLevelNumberText.text = GameUtils.GetNaturalThemeName(Game.Instance.Progress.GetThemeOfLevel(CurrentLevel)).ToUpper();
		
		if(Game.Instance.Progress.IsQuoteFavorite(Game.Instance.Progress.GetLevelPhrase(CurrentLevel)))
		{
			DetailFilledHeart.transform.localScale = Vector3.one;
			mDetailFavorite = true;
			DetailEmptyHeart.SetActive(false);
		}
		else
		{
			mDetailFavorite = false;
			DetailFilledHeart.transform.localScale = Vector3.zero;
			DetailEmptyHeart.SetActive(true);
		}
		
		SetDetailLikeCount();
		
		if(mFadeDetailContentSeq != null)
			mFadeDetailContentSeq.ForceKill();
		mFadeDetailContentSeq = Tween.CreateSequence("FadePerLevelUI", gameObject, null, 0).
			AddClip(Tween.OnUpdate(FadeInPerLevelUI, 0.3f, EaseType.EaseOutSine, 0));
		mFadeDetailContentSeq.Play();
	}
	
	/// <summary>
	/// With all set, both hearts take alpha f; otherwise only the heart matching the favorite state
	/// does. The like count reuses the level label's RGB, so both texts share one colour.
	/// </summary>
	public void FadeInPerLevelManual(float f, bool all = false)
	{
		if(mDetailFavorite || all)
		{
			Color tempcolor = mDetailFilledHeart.color;
			mDetailFilledHeart.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, f);
		}
		
		if(!mDetailFavorite || all)
		{
			Color tempcolor2 = mDetailEmptyHeart.color;
			mDetailEmptyHeart.color = new Color(tempcolor2.r, tempcolor2.g, tempcolor2.b, f);
		}
		
		Color tempcolor3 = DetailLevelNumberText.color;
		DetailLevelNumberText.color = new Color(tempcolor3.r, tempcolor3.g, tempcolor3.b, f);
		DetailLikeCountText.color = new Color(tempcolor3.r, tempcolor3.g, tempcolor3.b, f);
		
	}
	
	public void FadeInPerLevelUI(float f)
	{
		if(mDetailFavorite)
		{
			Color tempcolor = mDetailFilledHeart.color;
			mDetailFilledHeart.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, f);
		}
		
		if(!mDetailFavorite)
		{
			Color tempcolor = mDetailEmptyHeart.color;
			mDetailEmptyHeart.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, f);
		}
		
		Color tempcolor2 = DetailLevelNumberText.color;
		DetailLevelNumberText.color = new Color(tempcolor2.r, tempcolor2.g, tempcolor2.b, f);
		DetailLikeCountText.color = new Color(tempcolor2.r, tempcolor2.g, tempcolor2.b, f);
	}
	
	public void FadeOutPerLevelUI(float f)
	{
		if(mDetailFavorite)
		{
			Color tempcolor = mDetailFilledHeart.color;
			mDetailFilledHeart.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, 1 - f);
		}
		else
		{
			Color tempcolor = mDetailEmptyHeart.color;
			mDetailEmptyHeart.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, 1 - f);
		}
		
		Color tempcolor2 = DetailLevelNumberText.color;
		DetailLevelNumberText.color = new Color(tempcolor2.r, tempcolor2.g, tempcolor2.b, 1 - f);
		DetailLikeCountText.color = new Color(tempcolor2.r, tempcolor2.g, tempcolor2.b, 1 - f);
	}
	
	/// <summary>
	/// null only refreshes the label. true adds 1 and false subtracts 1 from the like count stored
	/// under the level's phrase ID as a string. "N0" formats with group separators and no decimals,
	/// such as 12,345.
	/// </summary>
	private void SetDetailLikeCount(bool? increment = null)
	{
		if(increment != null)
			Game.Instance.Likes.Likes[Game.Instance.Progress.GetLevelPhrase(CurrentLevel).ToString()] 
				= Game.Instance.Likes.Likes[Game.Instance.Progress.GetLevelPhrase(CurrentLevel).ToString()] + (increment == true ? 1 : -1);
		DetailLikeCountText.text = Game.Instance.Likes.Likes[Game.Instance.Progress.GetLevelPhrase(CurrentLevel).ToString()].ToString("N0");
	}
	
	public void ToggleFavorite()
	{
		if(mDetailFavorite)
		{
			FavoriteOff();
		}
		else
		{
			FavoriteOn();
		}
	}
	
	private void FavoriteOff()
	{
		// A second toggle is ignored until the running heart animation finishes, so the stored
		// favorite and the hearts stay in step.
		if(mDetailFavToOn || mDetailFavToOff)
			return;
		
		mDetailFavToOff = true;
		mDetailFavorite = false;
		Game.Instance.Progress.SetQuoteFavorite(Game.Instance.Progress.GetLevelPhrase(CurrentLevel), false);
		
		DetailEmptyHeart.SetActive(true);
		
		Color tempcolor = mDetailEmptyHeart.color;
		mDetailEmptyHeart.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, 0f);
		
		// The empty heart fades in as the filled one fades out over 0.3 s. At the end the filled
		// heart is scaled to zero, so FavoriteOn can grow it again.
		TweenSequence seq = Tween.CreateSequence("FavoriteOn", DetailFilledHeart, delegate() {
			mDetailFavToOff = false;
			DetailFilledHeart.transform.localScale = Vector3.zero;
		}, 0.0f);
		
		seq.AddClip(Tween.OnUpdate(CrossFadeHeart, 0.3f, EaseType.Linear, 0));
		seq.Play();
		SetDetailLikeCount(false);
	}
	
	private void FavoriteOn()
	{
		if(mDetailFavToOn || mDetailFavToOff)
			return;
		
		mDetailFavToOn = true;
		Game.Instance.Progress.SetQuoteFavorite(Game.Instance.Progress.GetLevelPhrase(CurrentLevel), true);
		mDetailFavorite = true;
		
		Color tempcolor = mDetailFilledHeart.color;
		// The filled heart is made fully opaque and then scaled up with an overshoot ease. The
		// empty heart is hidden only after it covers it.
		mDetailFilledHeart.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, 1f);
		
		TweenSequence seq = Tween.CreateSequence("FavoriteOn", DetailFilledHeart, delegate() {
			mDetailFavToOn = false;
			DetailEmptyHeart.SetActive(false);
		}, 0.0f);
		
		seq.AddClip(Tween.ScaleTo(Vector3.one, 0.3f, EaseType.EaseOutBack, 0));
		seq.Play();
		SetDetailLikeCount(true);
	}
	
	/// <summary>
	/// Opposite alphas for a cross-fade: f = 0.25 leaves the filled heart at 0.75 and the empty one
	/// at 0.25.
	/// </summary>
	private void CrossFadeHeart(float f)
	{
		Color filledColor = mDetailFilledHeart.color;
		Color emptyColor = mDetailEmptyHeart.color;
		
		mDetailFilledHeart.color = new Color(filledColor.r, filledColor.g, filledColor.b, 1 - f);
		mDetailEmptyHeart.color = new Color(emptyColor.r, emptyColor.g, emptyColor.b, f);
	}
	
	///Detail control
	private void UpdatePip()
	{
		float width = HorzProgressBar.rect.width;
		float pos = HorzScroller.horizontalNormalizedPosition;
		
		// The normalized position can leave 0..1 during elastic overscroll, so it is clamped to
		// keep the pip on the bar. Example: a 400-wide bar at 0.25 puts the pip at x = 100.
		if(pos < 0)	pos = 0;
		if(pos > 1)	pos = 1;
		
		float newX = width * pos;
		
		HorzPip.anchoredPosition = new Vector2(newX, 0);
	}
	
	private void HandleBackButton()
	{
		DialogManager.Instance.Remove("QuoteBrowserDialog");
	}
}
