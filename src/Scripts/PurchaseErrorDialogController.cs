/*
 * A modal dialog explaining a failed purchase. SetData keeps an end callback and chooses a header
 * and message, checking the request flags first and the result second. Enter slides the contents
 * up over a darkening backdrop. Exit slides them down and calls the callback once the slide ends.
 * Close asks the dialog manager to remove the dialog by name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseErrorController : DialogController
{
    /// <summary>
    /// How far the contents start below their place; the slides move them back by this distance.
    /// </summary>
    private const float kOffscreenShift = 1000;

    public GameObject Contents;
    public GameObject Darken;
    public GameObject HeaderText;
    public GameObject Details;

    /// <summary>
    /// Cached in Initialize, and SetData checks each before writing, so a missing Text component is
    /// skipped.
    /// </summary>
    private Text mHeaderText;
    private Text mDetailsText;

    private Action mEndDelegate;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        Contents.GetComponent<Image>().material = ColorUtils.GenericMaterial();

        MoveBy(Contents, new Vector3(0, -kOffscreenShift, 0));
        Darken.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        mHeaderText = HeaderText.GetComponent<Text>();
        mDetailsText = Details.GetComponent<Text>();

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        SlideUp(Contents, kOffscreenShift, 0.75f, Entered, 0.2f, EaseType.EaseInOutQuint);
        Fade(Darken, 0.0f, 0.75f, 0.3f, null, 0.0f, EaseType.EaseOutSine);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        // The slide's end callback runs Exited and then the stored delegate, so the caller hears
        // only after the contents have gone.
        SlideDown(Contents, kOffscreenShift, 0.5f, () =>{
                                                    Exited();
                                                    if (mEndDelegate != null)
                                                    {
                                                        mEndDelegate();
                                                    }
                                                    }, 0.0f, EaseType.EaseInQuart);

        Fade(Darken, 0.75f, 0.0f, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);
    }

    public void SetData(Action endDelegate, PurchaseRequestResult result, PurchaseRequestFlags flags)
    {
        // Set callback
        mEndDelegate = endDelegate;

        // Determine the message based on flags
        string headerText = "Error processing purchase!";
        string messageText = string.Empty;
        // PreRequest is checked first, so when it is set, FromRedServer is not looked at.
        // FromRedServer comes next, and a request with neither flag gets the general messages by
        // result.
        if((flags & PurchaseRequestFlags.PreRequest) != 0)
        {
            // classic shop error, text is from store result
            headerText = "Error starting purchase!";
            // The default pre-request message for results not listed below; a declined payment,
            // for example, keeps this text.
            messageText = "There was a problem starting your purchase. Please try again.";

            // Special handling for errors
            if (result == PurchaseRequestResult.DifferentPurchaseInProgress)
            {
                messageText = "You have another purchase under way. Please try again after completing your initial purchase.";
            }
            else if (result == PurchaseRequestResult.UnknownError)
            {
                messageText = "There was a problem with the store. Please restart the app and try again.";
            }
            else if (result == PurchaseRequestResult.ProductUnavailable)
            {
                messageText = "This item is not available.";
            }
            else if (result == PurchaseRequestResult.ExistingPurchasePending)
            {
                messageText = "You have a pending purchase for this item already.";

                // With WillRetry, the pending-purchase message changes its header and adds that
                // validation is being retried.
                if((flags & PurchaseRequestFlags.WillRetry) != 0)
                {
                    headerText = "Already started purchase!";
                    messageText += " Trying to validate again now.";
                }
            }
        }
        else if((flags & PurchaseRequestFlags.FromRedServer) != 0)
        {
            // validation is wrong
            headerText = "Error validating purchase!";
            // A server validation failure without a retry points the player to customer support.
            messageText = "There was an error with your purchase. Please contact customer support at support@gamestudio.example.";

            if((flags & PurchaseRequestFlags.WillRetry) != 0)
            {
                // With WillRetry, the player is asked to try again instead of contacting support.
                messageText = "Your purchase could not be validated. Please try again.";
            }
        }
        else
        {
            // With neither flag, the message depends on the result, and any unlisted result keeps
            // the general message.
            headerText = "Error processing purchase!";
            messageText = "There was an error with your purchase. Please try again.";

            if (result == PurchaseRequestResult.UnknownError)
            {
                // The same result as in the pre-request branch, but without the restart advice.
                messageText = "There was a problem with the store. Please try again.";
            }
            else if (result == PurchaseRequestResult.ProductUnavailable)
            {
                messageText = "This item is not available.";
            }
            else if (result == PurchaseRequestResult.ExistingPurchasePending)
            {
                messageText = "You have a pending purchase for this item already.";
            }
            else if(result == PurchaseRequestResult.PaymentDeclined)
            {
                messageText = "Your payment was declined.";
            }
        }

        // Update the GameObjects
        if(mHeaderText)
        {
            mHeaderText.text = headerText;
        }
        if(mDetailsText)
        {
            mDetailsText.text = messageText;
        }
    }

    // PUBLIC API

    public void Close()
    {
        // The dialog is removed by the name "PurchaseErrorDialog".
        DialogManager.Instance.Remove("PurchaseErrorDialog", null);
    }
}
