/*
 * Sets up the AppsFlyer tracking SDK and reports purchase events to it, tagging each report with a
 * customer user ID. Instantiate must run first: it sets the key, debug and sandbox flags and
 * customer ID before the app ID, then creates a scene object that carries the tracker callback
 * component. PurchaseEvent and Instantiate both call SendCustomerID first, so the ID sent reflects
 * ServerManager's state at that moment.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AppsFlyerContol
{
    public class AppsFlyerController
    {
        static bool sandbox = false;
        static bool debug = false;
        static string appID = string.Empty; 

        public static void Instantiate()
        {
            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");

            AppsFlyer.setIsDebug(debug);
            AppsFlyer.setIsSandbox(sandbox);
            SendCustomerID();

            AppsFlyer.setAppID("YOUR_APP_ID");

            // Each call to Instantiate creates another callback object with this name.
            GameObject eventSystem = new GameObject("AppsFlyerTrackerCallbacks");
            eventSystem.AddComponent<AppsFlyerTrackerCallbacks>();            
        }

        public static void PurchaseEvent(decimal price, string currency, int quantity, string contentType, string contentId ) 
        {
            SendCustomerID();
            
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("af_currency", currency);
            // Invariant culture keeps a dot as the decimal separator whatever the device locale,
            // so 4.99 is sent as "4.99" and not "4,99".
            eventValue.Add("af_revenue", price.ToString(System.Globalization.CultureInfo.InvariantCulture));
            eventValue.Add("af_quantity", quantity.ToString());
            eventValue.Add("af_content_type", contentType);
            eventValue.Add("af_content_id", contentId);
            
            AppsFlyer.trackRichEvent("af_purchase", eventValue);

            Debug.Log( "Sending af_purchase Event\n Event: "+quantity+"x @ "+price+" "+currency+"\n");
        }

        public static void SendCustomerID()
        {
            string ID;
            // FBID wins whenever it is non-empty; DeviceID is the fallback.
            if (!string.IsNullOrEmpty(ServerManager.Instance.FBID))
            {
                ID = ServerManager.Instance.FBID;
            }
            else
            {
                ID = ServerManager.Instance.DeviceID;
            }

            AppsFlyer.setCustomerUserID(ID);
        }
    }
}
