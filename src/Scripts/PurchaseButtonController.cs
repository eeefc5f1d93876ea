/*
 * A purchase button module that shows either custom text or an item's gem cost. On press it runs a
 * connection check and sends the purchase request. While a request is outstanding, a spinner
 * replaces the text and further presses are ignored; the result clears that state, restores the
 * text and goes to the caller's callback. Customize can restyle the font, image, colours and
 * spinner size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseButtonController : DialogController
{
    private PurchaseDelegate mCallback;
    public Text CenteredButtonText;
    public Text RightSideText;
    public GameObject GemIcon;
    public GameObject Spinner;
    public Image ButtonBorder;
    public Image ButtonFill;

    private StoreItem mItem;
    private SpendPath mSpendPath;

    /// <summary>
    /// Guards against repeated presses during one request, so only one request is sent; it is
    /// cleared on a failed connection check and in ButtonCallback.
    /// </summary>
    private bool mAttemptingPurchase = false;

    /// <summary>
    /// Chooses between the centred custom text and the gem cost with its icon; SetText reads both
    /// fields on every redraw.
    /// </summary>
    private bool mShowCustomText = false;
    private string mCustomText;

    private TweenSequence mSeq;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        Spinner.SetActive(false);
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

    public void SetData(StoreItem item, 
                        SpendPath path, 
                        PurchaseDelegate callback, 
                        bool customText = false, 
                        string buttonText = null)
    {
        if (item == null)
        {
            Logger.Log("Button setup called on a null storeitem!", 3, LogTag.Store);
            return;
        }

        mItem = item;
        mSpendPath = path;
        mCallback = callback;

        // When custom text is off, this writes to a label that SetText then hides.
        CenteredButtonText.text = buttonText;

        mShowCustomText = customText;
        mCustomText = buttonText;
        SetText(true);
    }

    /// <summary>
    /// Any argument left at its default leaves that part of the button unchanged.
    /// </summary>
    public void Customize(Sprite buttonImage = null, Color spinnerColor = default(Color), Color buttonColor = default(Color), int fontSize = 0, int spinnerSize = 64)
    {
        if(fontSize != 0)
        {
            CenteredButtonText.fontSize = fontSize;
        }

        if(buttonImage != null)
        {
            // With a custom image, the fill is hidden and the border shows the sprite untinted.
            ButtonFill.gameObject.SetActive(false);
            ButtonBorder.sprite = buttonImage;
            ButtonBorder.color = Color.white;
        }

        if(spinnerColor != default(Color))
        {
            Spinner.GetComponent<Image>().color = spinnerColor;
        }

        // Applied after the image branch, so when both are given this colour replaces the white
        // tint.
        if(buttonColor != default(Color))
        {
            ButtonBorder.color = buttonColor;
            ButtonFill.color = buttonColor;
        }

        if(spinnerSize != 64)
        {
            // The size is relative to a 64 base, so 96 gives a scale of 1.5.
            float scale = ((float)spinnerSize)/64.0f;
            Spinner.transform.localScale = Vector3.one*scale;
        }
    }

    public void TryPurchase()
    {
        if (mAttemptingPurchase)
        {
            return;
        }

        // Set before the connection check, which clears it again on failure.
        mAttemptingPurchase = true;

        // Run a test for a valid connection here
        if(!NetworkTest.ConnectionTest(null, null))
        {
            mAttemptingPurchase = false;
            GenericDialogController dialog = DialogManager.Instance.Show<GenericDialogController>("GenericDialog", (Action)null);
            dialog.SetData("Cannot connect to server, please check your connection and try again", null);
            return;
        }

        StartSpinner();
        // ButtonCallback receives the result, stops the spinner and forwards it.
        PurchaseManager.Instance.RequestPurchase(mItem, mSpendPath, ButtonCallback);
    }

    // PRIVATE METHODS

    private void ButtonCallback(StoreItem item, PurchaseRequestResult result)
    {
        mAttemptingPurchase = false;
        EndSpinner();

        if (mCallback != null)
        {
            mCallback(item, result);
        }
    }

    private string GetGemText()
    {
        // With no costs, it logs an error and shows "FREE".
        if (mItem.Costs.Count < 1)
        {
            Logger.Log("Error! No cost types associated with this item!", 3, LogTag.Default);
            return "FREE";
        }
        else
        {
            // The first gem cost's quantity is shown; an item costed only in other currencies
            // falls through to a warning and "FREE".
            for (int i = 0; i < mItem.Costs.Count; ++i)
            {
                if (mItem.Costs[i].ID == RCRID.Gem)
                {
                    return mItem.Costs[i].Quantity.ToString();
                }
            }
        }

        Logger.Log("Warning! No Gems associated with this store item!", 2, LogTag.Default);
        return "FREE";
    }

    private void SetText(bool show)
    {
        if(show)
        {
            if(mShowCustomText)
            {
                CenteredButtonText.gameObject.SetActive(true);
                CenteredButtonText.text = mCustomText;
                RightSideText.gameObject.SetActive(false);
                GemIcon.SetActive(false);
            }
            else
            {
                CenteredButtonText.gameObject.SetActive(false);
                RightSideText.text = GetGemText();
                RightSideText.gameObject.SetActive(true);
                GemIcon.SetActive(true);
            }
        }
        else
        {
            CenteredButtonText.gameObject.SetActive(false);
            RightSideText.gameObject.SetActive(false);
            GemIcon.SetActive(false);
        }
    }

    private void StartSpinner()
    {
        if(mSeq != null)
        {
            mSeq.ForceKill();
        }

        Spinner.SetActive(true);
        // The text, gem icon and cost are hidden while the spinner runs.
        SetText(false);
        
        mSeq = Tween.CreateSequence("ButtonSpinner", Spinner);
        // -36000 degrees over 120 seconds is 100 full turns at 300 degrees per second, linear.
        mSeq.AddClip(Tween.RotateTo(new Vector3(0,0,-36000), 120.0f, EaseType.Linear)).Play();
    }

    private void EndSpinner()
    {
        if(mSeq != null)
        {
            mSeq.ForceKill();
        }
        
        Spinner.SetActive(false);
        SetText(true);
    }
}
