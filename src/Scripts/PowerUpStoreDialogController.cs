/*
 * A store dialog for buying one booster with gems. SetUp stores the item and callbacks, refreshes
 * the bound Cost, Title, Description and Icon properties, and adds a purchase button module whose
 * result comes back to PurchaseCallBack. On success it sends a gem-spend event with the level id
 * and opens a purchase review that receives the success callback. On a failed purchase or on
 * close, it calls the fail callback if one was given. Inside a level, the level is locked and the
 * game HUDs are hidden while open, and closing brings back the game HUD unless a SolveHUD is
 * active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpStoreController : DialogController
{
    private const float _offScreenShift_ = 1100.0f;
    /// <summary>
    /// How far the top panel is moved above its place in Initialize; Enter slides it back down.
    /// </summary>
    private const float _topPanalShift_ = 100.0f;

    public GameObject Darken;
    public GameObject Content;
    public GameObject TopPanel;
    public GameObject LivesArea;
    public GameObject ButtonArea;

    private StoreItem mItem;
    private string mTitle;
    private string mDescription;
    private PowerUpType mType;
    private StoreButtonDelegate mSuccess;
    private StoreButtonDelegate mFail;

    /// <summary>
    /// -1 when no level is given; passed into the gem-spend event.
    /// </summary>
    private long mLevelID = -1;

    #region Public Properties

    /// <summary>
    /// These properties are read by UIBindings when SetUp refreshes them by name, so mItem must be
    /// set before the refresh.
    /// </summary>
    public string Cost { get { return mItem.GetAmountOfCostType(RCRID.Gem).ToString(); } }
    public string Title { get { return mTitle; } }
    public string Description { get { return mDescription; } }
    /// <summary>
    /// The icon comes from the item's first reward.
    /// </summary>
    public Sprite Icon { get { return ResourceManager.GetSprite(GameUtils.RCRIDToImageName(mItem.Rewards[0].ID)); } }

    #endregion

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        MoveBy(Content, new Vector3(0, -_offScreenShift_, 0));
        MoveBy(TopPanel, new Vector3(0, _topPanalShift_, 0));

        Content.GetComponent<Image>().material = ColorUtils.GenericMaterial();
        Darken.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    #region Public Methods
    
    public override void Enter()
    {
        // Outside a level there is nothing to lock or hide, so only the animations run.
        if(Game.Instance.CurrentLevel != null)
        {
            Game.Instance.CurrentLevel.Lock();

            DialogManager.Instance.Hide("GameInfoHUD", null);
			DialogManager.Instance.Hide("GameHUD", null);
        }

        // The top panel waits half a second before sliding back down by its shift.
        SlideDown(TopPanel, _topPanalShift_, 0.5f, null, 0.5f, EaseType.EaseOutQuint);
        SlideUp(Content, _offScreenShift_, 0.75f, Entered, 0.2f, EaseType.EaseOutQuint);
        Fade(Darken, 0.0f, 0.75f, 0.3f, null, 0.0f, EaseType.EaseOutSine);

        Signal.AddListener(SigType.BackButton, HandleBackButton, true);

        base.Enter();
    }

    public override void Exit(bool terminate)
    {
		// The top panel is hidden at once rather than animated out.
		TopPanel.SetActive(false);
        SlideDown(Content, _offScreenShift_, 0.5f, null, 0.0f, EaseType.EaseInQuart);
        // Exited is called when the backdrop fade ends.
        Fade(Darken, 0.75f, 0.0f, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);

        Signal.RemoveListener(SigType.BackButton, HandleBackButton);

        base.Exit(terminate);
    }

    public override void Exited()
    {
        base.Exited();
    }

    public void SetUp(StoreItem item, StoreButtonDelegate onSuccess, StoreButtonDelegate onFail, long levelID = -1)
    {
        mSuccess = onSuccess;
        mFail = onFail;

        mItem = item;
        // The title, the booster type and the icon all read the first reward, so the item needs at
        // least one.
        mTitle = GameUtils.RCRIDReadableName(item.Rewards[0].ID);
        mDescription = item.GetLocalizedName();
        mType = GameUtils.RCRIDToBooster(item.Rewards[0].ID);
        mLevelID = levelID;

        // Each refresh makes the UI bound to that property name read it again.
        UIBindings.Instance.Refresh("Cost");
        UIBindings.Instance.Refresh("Title");
        UIBindings.Instance.Refresh("Description");
        UIBindings.Instance.Refresh("Icon");

        // PurchaseCallBack is handed to the button so the purchase result returns here.
        var storeButton = (PurchaseButtonController)DialogManager.Instance.AddModule("PurchaseButtonModule", this, ButtonArea);
        storeButton.SetData(mItem, SpendPath.OutOfBoosters, PurchaseCallBack);
    }

    public void CloseBtn()
    {
        DialogManager.Instance.Remove("PowerUpStoreDialog");

	    // The game HUD is brought back only inside a level, and not over an active SolveHUD.
	    if (Game.Instance.CurrentLevel != null)
        {
            // is there a solvehud on?
            if(!DialogManager.Instance.IsActiveUI("SolveHUD"))
            {
                DialogManager.Instance.Show("GameHUD", (Action)null);
            }
        }

        if (mFail != null)
        {
            mFail();
        }
    }

    public void PurchaseCallBack(StoreItem item, PurchaseRequestResult result)
    {
        // The dialog is removed before the result is handled, whichever way the purchase went.
        DialogManager.Instance.Remove("PowerUpStoreDialog");
        if (result == PurchaseRequestResult.Success)
        {
            TelemetryManager.ProcessSpendGemEvent(mItem, SpendPath.OutOfBoosters, mLevelID);

            var popup = (PurchaseReviewController)DialogManager.Instance.Show("PurchaseReviewDialog", (Action)null);
            // mSuccess is passed to the review popup rather than called here.
            popup.SetData(mItem, mSuccess);
        }
        else if (mFail != null)
        {
            mFail();
        }
    }
    #endregion

	// PRIVATE METHODS
	
    private void HandleBackButton()
    {
        CloseBtn();
    }
}
