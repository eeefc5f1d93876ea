/*
 * Builds the JSON body for a purchase. The item id is always included; the certificate and
 * transaction id are added only when they are non-empty. The certificate is inserted without
 * quotes, so it must already be JSON text, and CertificateToJson reshapes it first.
 */
using UnityEngine;

[System.Serializable]
public class PurchaseRequest
{
    //----------------------------------------------------------------
    public int      ItemID;
    public string   Certificate;
    public string   TransactionID;

    //----------------------------------------------------------------
    public PurchaseRequest()
    {
        ItemID = -1;
        Certificate = null;
        TransactionID = null;
    }

    //----------------------------------------------------------------
    public PurchaseRequest(int i_item, string i_cert, string i_trans)
    {
        ItemID = i_item;
        Certificate = i_cert;
        TransactionID = i_trans;
    }

    //----------------------------------------------------------------
    public string ToJason()
    {
        string json = "{";
        // Example: ItemID 7, no certificate and TransactionID t1 give
        // {"item_id":7,"transaction_id":"t1"}.
        json += "\"item_id\":" + ItemID.ToString();

        // Convert Certificate
        if (!string.IsNullOrEmpty(Certificate))
        {
            json += ",\"certificate\":" + CertificateToJson();
        }

        // Convert TransactionID
        if (!string.IsNullOrEmpty(TransactionID))
        {
            json += ",\"transaction_id\":\"" + TransactionID + "\"";
        }

        json += "}";
        Logger.Log("Json to pass -- " + json, 1, LogTag.Default);

        return json;
    }

    //----------------------------------------------------------------
    private string CertificateToJson()
    {
        // Removes every space, even inside string values. It then turns a json field that holds an
        // object as a quoted string into a nested object: {"json":"{"a":1}","s":"x"} becomes
        // {"json":{"a":1},"s":"x"}. The second replace applies to every "}", in the text.
        string newString = Certificate;
        newString = newString.Replace(" ", string.Empty);           // Eradicate Spaces
        newString = newString.Replace("\"json\":\"{", "\"json\":{");  // Convert to object
        newString = newString.Replace("\"}\",", "\"},");              // Close replaced object

        return newString;
    }
}
