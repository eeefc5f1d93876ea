/*
 * Holds the session values returned by a login call. ConvertFromString fills all three fields from
 * a JSON reply. GetCookieCSRF and GetCookieSession wrap the current values as csrftoken and
 * sessionid cookies for later requests, and Clear resets every field to null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net;
using Pathfinding.Serialization.JsonFx;

[System.Serializable]
public class LoginResponse
{
    //----------------------------------------------------------------
	public string Csrftoken;
    public string SessionID;
	public string DeviceID;

    //----------------------------------------------------------------
    public LoginResponse()
	{
        Csrftoken = null;
        SessionID = null;
        DeviceID = null;
    }

    //----------------------------------------------------------------
	public LoginResponse(string csrf, string session, string deviceID)
	{
		Csrftoken = csrf;
		SessionID = session;
		DeviceID = deviceID;
    }

	//----------------------------------------------------------------
    public void Clear()
    {
        Csrftoken = null;
        SessionID = null;
        DeviceID = null;
    }

    //----------------------------------------------------------------
    public Cookie GetCookieCSRF()
    {
        return new Cookie("csrftoken", Csrftoken);
    }

    //----------------------------------------------------------------
    public Cookie GetCookieSession()
    {
        return new Cookie("sessionid", SessionID);
    }

    //----------------------------------------------------------------
    public void ConvertFromString(string i_details)
	{
        Logger.Log("RAW RESPONSE received, length: " + (i_details == null ? 0 : i_details.Length), 1, LogTag.Server);
        // Fields are nulled before parsing, so if the deserialize or a cast throws, no values from
        // an earlier login remain.
        Csrftoken = null;
        SessionID = null;
        DeviceID = null;

		Dictionary<string, object> dict = JsonReader.Deserialize<Dictionary<string, object>>(i_details);
		
		// All three keys must be present; a missing csrftoken, sessionid or username makes the
		// indexer throw. The account id is taken from the username key.
		Csrftoken = (string)dict["csrftoken"];
		SessionID = (string)dict["sessionid"];
		DeviceID  = (string)dict["username"];
	
		Logger.Log("Converted Values: ACCOUNTID: " + DeviceID, 1, LogTag.Server);
    }

public override string ToString()
{
    return string.Format("CSRFTOKEN: {0}\nSESSIONID: {1}\nACCOUNTID: {2}", Csrftoken, SessionID, DeviceID);
}
}
