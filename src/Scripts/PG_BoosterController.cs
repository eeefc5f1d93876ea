/*
 * A pre-game booster slot that shows a booster's icon and owned count and lets the player toggle
 * it on for the coming level. A click selects the booster when the inventory holds any. Otherwise
 * it runs a connection check and opens the power-up store, which selects the booster on a
 * successful purchase; clicking a selected booster deselects it. Each change is mirrored into
 * Game.Instance.PowerUps and redrawn through RedrawBooster.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PG_BoosterController : DialogController
{
    public Text CountNumber;
    public GameObject NoneLeft;
    public Image BoosterImage;
    public GameObject SelectedBacking;
    public GameObject Selected;

    private RCRID mID;
    private PowerUpType mType;
    private Image mSelectedBackingImage;
    /// <summary>
    /// Only SelectBooster and DeselectBooster change this flag, and each also updates the game's
    /// pregame booster prep so the two stay in step.
    /// </summary>
    private bool mSelected = false;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        // Cached because RedrawBooster toggles this image's enabled flag on every redraw.
        mSelectedBackingImage = SelectedBacking.GetComponent<Image>();
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }


    #region IDialogController implementation
    
    public override void Enter()
    {
        base.Enter();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Exited();
    }

    #endregion

    // PUBLIC API

    public void SetData(PowerUpType type)
    {
        mType = type;
        // The id links the booster type to its inventory count and to its image name.
        mID = GameUtils.GetRCRIDForPowerUpType(mType);
        BoosterImage.sprite = ResourceManager.GetSprite(GameUtils.RCRIDToImageName(mID));
        RedrawBooster();
    }

    public void HandleClick()
    {
        if(!mSelected)
        {
            TrySelect();
        }
        else
        {
            DeselectBooster();
        }
    }

    // PRIVATE METHODS

    private void TrySelect()
    {
        if(Inventory.Instance.CountOf(mID) > 0)
        {
            SelectBooster();
        }
        else
        {
            // PURCHASE FOR BOOSTER
            if(!NetworkTest.ConnectionTest(null, null))
            {
                // With no connection, a generic message is shown and no store dialog opens.
                GenericDialogController dialog = DialogManager.Instance.Show<GenericDialogController>("GenericDialog", (Action)null);
                dialog.SetData("Cannot connect to server, please check your connection and try again", null);
                return;
            }

            PowerUpStoreController dialog2 = (PowerUpStoreController)DialogManager.Instance.Show("PowerUpStoreDialog", (Action)null);
            // GET BOOSTER SLOT
            if(!StoreManager.Instance.Shop.StoreSlots.ContainsKey(mType.ToString()))
            {
                return;
            }

            // -1 means no level and stays in place when the parent is not a PreGameController; the
            // store passes it on with the gem-spend event.
            long lvlID = -1;
            var lvlController = ModuleParent as PreGameController;
            if(lvlController)
            {
                lvlID = lvlController.LevelID;
            }

            var item = StoreManager.Instance.GetStoreItemForStoreSlot(mType.ToString());
            // SelectBooster is the store's success callback, so a bought booster is selected at
            // once; no failure callback is given.
            dialog2.SetUp(item, SelectBooster, null, lvlID);
        }
    }

    private void SelectBooster()
    {
        mSelected = true;
        Game.Instance.PowerUps.PrepPregameBooster(mType);
        RedrawBooster();
    }

    private void DeselectBooster()
    {
        mSelected = false;
        Game.Instance.PowerUps.UnPrepPregamePowerup(mType);
        RedrawBooster();
    }

    /// <summary>
    /// There are three states. Selected shows the selected marker and hides the count; unselected
    /// with stock shows the count, for example "3"; unselected with none left shows the none-left
    /// marker.
    /// </summary>
    private void RedrawBooster()
    {
        if(mSelected)
        {
            Selected.SetActive(true);
            mSelectedBackingImage.enabled = true;
            NoneLeft.SetActive(false);
            CountNumber.enabled = false;
        }
        else
        {
            if(Inventory.Instance.CountOf(mID) > 0)
            {
                Selected.SetActive(false);
                mSelectedBackingImage.enabled = false;
                NoneLeft.SetActive(false);
                CountNumber.enabled = true;
                CountNumber.text = Inventory.Instance.CountOf(mID).ToString();
            }
            else
            {
                Selected.SetActive(false);
                mSelectedBackingImage.enabled = false;
                NoneLeft.SetActive(true);
                CountNumber.enabled = false;
            }
        }
    }
}
