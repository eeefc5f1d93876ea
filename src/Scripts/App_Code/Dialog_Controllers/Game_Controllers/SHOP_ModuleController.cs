/*
 * Shows one shop entry. LoadData fills its images and texts from a StoreDisplay, can start a
 * countdown, and, unless this is an expansion module, adds a purchase button module inside
 * ButtonArea. When a purchase finishes, the button calls ModuleCallBack, which passes the result
 * and the stored event name to the parent ShopController. Update redraws the countdown on every
 * frame while it is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Stores;

public class SHOP_ModuleController : DialogController
{
    public List<Image> Images;
    public List<Text> Texts;
    [HideInInspector]
    public StoreItem Item;

    public float Height;
    public float CenterOffset;
    public bool Wide;
    public bool ExpansionModule;

    public Text CountDownText;
    public GameObject ButtonArea;

    private bool mShowTime;
    private DateTime mEndTime;
    private string mEventName;

    private TweenSequence mSeq;

    string mButtonText;
    Sprite mButtonSprite;
    
    private ShopController mShop;
    
    public override bool Initialize(string name)
    {
        base.Initialize(name);

        return(true);
    }

    void Update()
    {
        if (mShowTime)
        {
            DateTime now = DateTime.UtcNow;
            // endTime is compared with DateTime.UtcNow, so it is read as UTC.
            TimeSpan tillTime = mEndTime.Subtract(now);
            if (tillTime.Ticks < 0)
            {
                CountDownText.text = "0:00:00";                
            }
            else
            {
                // Days are folded into hours. For example, 1 day, 2 h, 5 min and 7 s shows as
                // "26:05:07", and any time already past shows "0:00:00".
                CountDownText.text =  (tillTime.Hours+tillTime.Days*24).ToString("0") + ":" + tillTime.Minutes.ToString("00") + ":" + tillTime.Seconds.ToString("00");
            }
        }
    }

    public override void Terminate()
    {
        
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        // The contents fade from alpha 1 to 0 over 0.25 s, and only then is Exited called.
        FadeContents(gameObject, 1.0f, 0.0f, 0.25f, Exited);
    }

    public void LoadData(StoreDisplay sd, DateTime endTime = default(DateTime), string eventName = "none")
    {
        Item = StoreManager.Instance.GetStoreItemByUniqueID(sd.ItemID);

        // Order matters here. LoadImages sets mButtonSprite and LoadTexts sets mButtonText, and
        // both are read when the button is built below. LoadTexts also hides CountDownText, which
        // SetCountDown then shows again.
        LoadImages(sd.Images);
        LoadTexts(sd.Texts);
        // A null eventName leaves the previous mEventName in place.
        if (eventName != null) mEventName = eventName;

        if (sd.ShowCountdown)
        {
            SetCountDown(endTime);
        }

        mShop = ModuleParent as ShopController;
        if (mShop == null)
        {
            Logger.Log("ERROR! SHOP_ModuleController's parent is not a ShopController!!", LogType.Error, LogTag.Dialogs);
        }

        // Expansion modules get no purchase button, so ModuleCallBack is never wired for them.
        if (ExpansionModule) return;
        
        PurchaseButtonController pc = (PurchaseButtonController)DialogManager.Instance.AddModule("PurchaseButtonModule", this, ButtonArea);
        pc.SetData(Item, mShop.Path, ModuleCallBack, true, mButtonText);
        pc.Customize(mButtonSprite);
    }

    private void LoadImages(List<string> paths)
    {
        if (Images.Count == 0) return;
        // The first Image is always hidden, and its path becomes the button sprite. This means
        // paths must have at least one entry whenever Images is not empty.
        Images[0].gameObject.SetActive(false);
        mButtonSprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>(paths[0]);

        for (int i = 1; i < Images.Count; ++i)
        {
            // An image is hidden when it has no matching path, when its path is "none" in any
            // case, or when the asset is not preloaded.
            if (i >= paths.Count || paths[i].ToLower()=="none")
            {
                Images[i].gameObject.SetActive(false);
            }
            else
            {
                Sprite sprite =  AssetBundleManager.Instance.GetPreloadedAsset<Sprite>(paths[i]);
                if (sprite == null)
                {
                    Images[i].gameObject.SetActive(false);
                }
                else
                {
                    Images[i].sprite = sprite;
                }
            }            
        }
    }

    private void SetCountDown(DateTime endTime)
    {
        if (CountDownText == null) return;
        CountDownText.gameObject.SetActive(true);

        mEndTime = endTime;
        mShowTime = true;
    }

    public void ModuleCallBack(StoreItem item, PurchaseRequestResult result)
    {
        mShop.BuyItemCallback(item, result, mEventName);
    }

    private void LoadTexts(List<string> messages)
    {
        for (int i = 0; i < Texts.Count; ++i)
        {
            // "none" in any case hides the text. "localcost" hides it too and sends the item's
            // localized price to the purchase button instead. Any other string is shown as it is.
            if (i >= messages.Count || messages[i].ToLower()=="none")
            {
                Texts[i].gameObject.SetActive(false);
            }
            else if (i >= messages.Count || messages[i].ToLower() == "localcost")
            {
                mButtonText = PurchaseManager.Instance.GetLocalizedCostString(Item);
                Texts[i].gameObject.SetActive(false);
               
                // Will not display this text in the content window
            }
            else
            {
                Texts[i].text = messages[i];
            }
        }

        if (CountDownText != null) CountDownText.gameObject.SetActive(false);
    }

    public void HandleExpand()
    {
        // The direct cast throws if ModuleParent is not a ShopController.
        ShopController mShop = (ShopController)ModuleParent;
        mShop.HandleExpandButton();
    }
}
