using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class ServerManager
{
    private static ServerManager sInstance;
    private static string sDirtyFileName = "DirtyFile.json";
    private static string sDeviceIDFile = "DeviceIDs.txt";
    private static System.Object sDataLock = new object();

    [Serializable]
    public class UserSaveData
    {
        public string DeviceID;
        public string FBID;
        public string TrackerID;
        public UserSaveData()
        {
            DeviceID = null;
            FBID = null;
            TrackerID = null;
        }

        public UserSaveData(string i_id, string i_fb)
        {
            DeviceID = i_id;
            FBID = i_fb;
        }
    }

    public class SendRequestFull
    {
        public Dictionary<string, int> LevelScores;
        public Dictionary<string, int> Packs;
        public SendRequestFull()
        {
            LevelScores = new Dictionary<string, int>();
            Packs = new Dictionary<string, int>();
        }
        public SendRequestFull(Dictionary<string, int> i_levelScores, Dictionary<string, int> i_packs)
        {
            LevelScores = i_levelScores;
            Packs = i_packs;
        }
    }

    private class LoginRequest
    {
        public LoginType Type;
        public string FBID;
        public string AccessToken;
        public string FriendsCSV;
        public bool Migrate;
        public bool CreateAccount;
        public LoginRequest() { }

        public LoginRequest(bool i_create, bool i_migrate, string i_at)
        {
            CreateAccount = i_create;
            Migrate = i_migrate;
            AccessToken = i_at;
        }
        public LoginRequest(LoginType i_type, bool i_create, bool i_migrate, string i_at)
        {
            Type = i_type;
            CreateAccount = i_create;
            Migrate = i_migrate;
            AccessToken = i_at;
        }
    }

    private class FailedPutRequest
    {
        public System.Object Data;
        public ProfileResponse.eInclude Type;
        public FailedPutRequest(System.Object i_data, ProfileResponse.eInclude i_type)
        {
            Data = i_data;
            Type = i_type;
        }
    }

    /// <summary>
    /// Only allows the user id data type when reading the user id file
    /// </summary>
    private sealed class UserSaveDataBinder : System.Runtime.Serialization.SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Any other type name in the id file throws, so deserialization stops before that type
            // is created.
            if (typeName == typeof(UserSaveData).FullName)
            {
                return typeof(UserSaveData);
            }
            throw new System.Runtime.Serialization.SerializationException("Unexpected type in user id file: " + typeName);
        }
    }

    public enum LoginType
    {
        NEW,
        DEVICE, //using device id (created when calling new the first time)
        FB, //Facebook id login
        NEW_FB
    }

    public delegate void Callback(string code, string details);
    public delegate void ResultCallback(bool i_result);
    public delegate void RequestCallback();

    private REST.Restful mREST;
    private LoginResponse mLoginDetails;
    private ProfileResponse mProfileDetails;
    private LeaderBoardRequest mLeaderboardDetails;
    private Queue<PurchaseRequest> mPurchaseDetailsQueue;
    private Queue<RequestCallback> mRequestQueue;

    private Callback mSuccessCallback;
    private Callback mFailedCallback;
    private ResultCallback mResultCallback;
    private Dictionary<string, int> mDirtyLevelData;
    private Dictionary<string, int> mDirtyPackData;
    private FailedPutRequest mFailedRequest;
    private LoginRequest mFailedLogin;
    private REST.Restful.eRequestType mRequestType;
    private UserSaveData mUserIDs;
    private LoginType mLoginType;
    private bool mInProgress;
    private bool mCanMoveOn;

    public bool InProgress { get { return mInProgress; } }
    public REST.Restful RESTAPI { get { return mREST; } }
    public ProfileResponse Profile { get { return mProfileDetails; } }
    public string DeviceID { get { return mUserIDs.DeviceID; } }
    public string FBID { get { return mUserIDs.FBID; } }
    public string TrackerID { get { return mUserIDs.TrackerID; } }
    public LoginType LogType { get { return mLoginType; } }

    /// <summary>
    /// True only when logged in and a Facebook id is stored, even if Facebook itself is not logged
    /// in.
    /// </summary>
    public bool UsingFBIDForLogin { get { return IsLoggedIn && !string.IsNullOrEmpty(mUserIDs.FBID); } }
    /// <summary>
    /// Both the CSRF token and the session id must be present; either one alone does not count as
    /// logged in.
    /// </summary>
    public bool IsLoggedIn { get { return !string.IsNullOrEmpty(mLoginDetails.Csrftoken) && !string.IsNullOrEmpty(mLoginDetails.SessionID); } }
    public bool HasFriendsLevelList { get { return mProfileDetails.friends_max_levels.Count > 0; } }
    /// <summary>
    /// True after a login failure that was not retried, or once logged in with a full profile.
    /// </summary>
    public bool CanMoveOn { get { return mCanMoveOn || (IsLoggedIn && HasProfileDetails); } }

    /// <summary>
    /// Are we started with data or do we have data dirty that we haven't updated?
    /// </summary>
    public bool IsDirty
    {
        get
        {
            if (mDirtyLevelData.Count > 0) { return true; }
            if (mDirtyPackData.Count > 0) { return true; }
            return false;
        }
    }

    /// <summary>
    /// For dirty data, which PUT type is required
    /// </summary>
    public ProfileResponse.eInclude DirtyPUTType
    {
        // Example: 2 dirty levels and 0 dirty packs give LEVEL; both non-empty gives FULL; both
        // empty gives NONE.
        get
        {
            if(mDirtyLevelData.Count > 0 && mDirtyPackData.Count > 0)
            {
                return ProfileResponse.eInclude.FULL;
            }
            if(mDirtyLevelData.Count > 0)
            {
                return ProfileResponse.eInclude.LEVEL;
            }
            if(mDirtyPackData.Count > 0)
            {
                return ProfileResponse.eInclude.PACKS;
            }
            return ProfileResponse.eInclude.NONE;
        }
    }

    public bool HasProfileDetails {  get { 
		if(mProfileDetails == null) {return false;}
		// All three collections must be non-null; empty collections still count as details.
		return mProfileDetails.friends_max_levels != null && mProfileDetails.level_scores != null && mProfileDetails.packs != null;
	} }

    /// <summary>
    /// Singleton instance
    /// </summary>
    public static ServerManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new ServerManager();
            }
            return sInstance;
        }
    }

    /// <summary>
    /// Private constructor due to singleton
    /// </summary>
    private ServerManager()
    {
        // The ids are loaded last, after the dirty lists, queues and callbacks exist. A missing or
        // unreadable id file leaves DeviceID null, so the first login creates a new account.
        mREST = REST.Restful.Instance;
        mDirtyLevelData = new Dictionary<string, int>();
        mDirtyPackData = new Dictionary<string, int>();

        mRequestQueue = new Queue<RequestCallback>();
        mPurchaseDetailsQueue = new Queue<PurchaseRequest>();
        mLoginDetails = new LoginResponse();
        mProfileDetails = new ProfileResponse();
        mUserIDs = new UserSaveData();

        mSuccessCallback = OnRequestSuccess;
        mFailedCallback = OnRequestFailure;
        mResultCallback = null;
        mCanMoveOn = false;
		LoadUserIDs(ref mUserIDs);
    }

    /// <summary>
    /// Call at beginning of each loop to update server communication
    /// </summary>
    public void Update()
    {
        // Only one request is in flight at a time. mInProgress is cleared before the handlers run
        // so they can start the next queued request.
        mREST.Update(UnityEngine.Time.deltaTime);
        if(mInProgress && mREST.Finisihed)
        {
            Logger.Log("REST finished", (int)Logger.eLoggerLevel.LOG, LogTag.Server);
            mInProgress = false;
            // The response code is compared as a string, and only "200" counts as success. Every
            // other code, including the three-digit codes preset through SetConnectionDetails,
            // goes to the failure path.
            if (mREST.ResponseCode == "200")
            {
                Logger.Log("Operation finished: " + mREST.RequestType.ToString(), (int)Logger.eLoggerLevel.LOG, LogTag.Server);
                HandleSuccessRequest();
            }
            else
            {
                Logger.Log("Operation failed: " + mREST.RequestType.ToString(), (int)Logger.eLoggerLevel.LOG, LogTag.Server);
                HandleFailedRequest();
            }
        }
    }

    /// <summary>
    /// Attempts to login to the server - this call 
    /// </summary>
    /// <param name="i_accessToken">Facebook id if logging in with facebook</param>
    /// <param name="i_callback">Local callback to know when login is complete</param>
    public void LoginToServer(string i_accessToken = null, ResultCallback i_callback = null)
    {
        mResultCallback = i_callback;
        // mFailedLogin holds the request being made, not only failed ones. The success and failure
        // handlers and RetryLogin all read its Type and AccessToken.
        mFailedLogin = new LoginRequest();
        mFailedLogin.AccessToken = i_accessToken;
        
        //no device id (so create new account/migrate to conection with fb id)
        if (string.IsNullOrEmpty(mUserIDs.DeviceID))
        {
            mFailedLogin.Type = LoginType.NEW;
            mFailedLogin.CreateAccount = true;
            mFailedLogin.Migrate = false;
        }
        //with device id (have played game at some point)
        else
        {
            //only has device id no fb (facebook has been disconnected or never connected)
            if (string.IsNullOrEmpty(mUserIDs.FBID)) 
            {
                //we have a fb access token which means the user has just logged into facebook (previously having no fb account & device account)
                if(!string.IsNullOrEmpty(i_accessToken))
                {
                    mFailedLogin.Type = LoginType.NEW_FB;
                    mFailedLogin.CreateAccount = true;
                    mFailedLogin.Migrate = true;
                    // If Facebook is not logged in, FBID and FriendsCSV stay null and NEW_FB is
                    // sent without them.
                    if(FacebookManager.Instance.IsLoggedIn)
                    {
                        mFailedLogin.FBID = FacebookManager.Instance.UserID;
                        mFailedLogin.FriendsCSV = FacebookManager.Instance.FriendCSVList;
                    }
                }
                //no access token so user is not logged into facebook
                else
                {
                    mFailedLogin.Type = LoginType.DEVICE;
                    mFailedLogin.CreateAccount = false;
                    mFailedLogin.Migrate = false;
                }
            }
            //we have a fb account so use fb id to login
            else
            {
                mFailedLogin.Type = LoginType.FB;
                mFailedLogin.CreateAccount = false;
                mFailedLogin.Migrate = false;
            }
        }
        
        //if we are in progress, new up a login when finished
        if (mInProgress)
        {
            // mFailedLogin was rebuilt above from the latest arguments, so the single queued
            // RetryLogin logs in with the newest token and callback.
            if (!mRequestQueue.Contains(RetryLogin))
            {
                mRequestQueue.Enqueue(RetryLogin);
            }
            return;
        }

        mRequestType = REST.Restful.eRequestType.LOGIN;
        mInProgress = true;
        Logger.Log(string.Format("Start Login - Type:{0} Create:{1} Migrate:{2} Friends:{3}", 
            mFailedLogin.Type.ToString(), mFailedLogin.CreateAccount, mFailedLogin.Migrate, mFailedLogin.FriendsCSV), 
            (int)Logger.eLoggerLevel.LOG, LogTag.Server);
        // Every login reports the same device type whatever the platform.
        string devType = "android";
        switch (mFailedLogin.Type)
        {
            case LoginType.DEVICE:
                mREST.Login(mUserIDs.DeviceID, devType, false, null, null, null);
                break;

            case LoginType.FB:
                mREST.Login(mUserIDs.FBID, devType, false, null, mFailedLogin.AccessToken, null);
                break;

            case LoginType.NEW:
                mREST.Login(null, devType, true, null, null, null);
                break;

            case LoginType.NEW_FB:
                mREST.Login(mFailedLogin.FBID, devType, true, mUserIDs.DeviceID, mFailedLogin.AccessToken, mFailedLogin.FriendsCSV);
                break;
        }
    }

    /// <summary>
    /// Attepmts to get the user profile from the server (logs the user in if they are not currently logged in yet)
    /// </summary>
    /// <param name="i_callback">callback to handle GET result</param>
    public void GETUserProfile(ResultCallback i_callback = null)
    {
        mResultCallback = i_callback;
        if (mInProgress)
        {
            // While busy, the request is only queued and the new callback is kept for it.
            mRequestQueue.Enqueue(RetryGetProfile);
            return;
        }
        
        // if not logged in, queue up GET request to happen when logging in finishes
        if (!IsLoggedIn)
        {
            mRequestQueue.Enqueue(RetryGetProfile);
            LoginToServer(i_callback: mResultCallback);
            return;
        }

        Logger.Log("Start GET", (int)Logger.eLoggerLevel.LOG, LogTag.Server);
        mRequestType = REST.Restful.eRequestType.GETDATA;
        mInProgress = true;
        mREST.GetCurrentUser(mLoginDetails.GetCookieCSRF(), mLoginDetails.GetCookieSession());
    }

    /// <summary>
    /// Attepmts to get the leaderboard details from the server
    /// </summary>
    /// <param name="i_start">0 index start node</param>
    /// <param name="i_end">0 index end node (-1 is end of list)</param>
    /// <param name="i_callback">callback to handle GET result</param>
    public void GETLeaderboard(int i_start, int i_end = -1, ResultCallback i_callback = null)
    {
        mResultCallback = i_callback;
        // Stored before any early return so RetryLeaderboard reuses this start and end.
        mLeaderboardDetails = new LeaderBoardRequest(i_start, i_end);
        if (mInProgress)
        {
            Logger.Log("Leaderboard - process in action", (int)Logger.eLoggerLevel.LOG, LogTag.Server);
            mRequestQueue.Enqueue(RetryLeaderboard);
            return;
        }

        // if not logged in, queue up GET request to happen when logging in finishes
        if (!IsLoggedIn)
        {
            Logger.Log("Leaderboard - need to login first", (int)Logger.eLoggerLevel.LOG, LogTag.Server);
            mRequestQueue.Enqueue(RetryLeaderboard);
            LoginToServer(i_callback: mResultCallback);
            return;
		}
		// A leaderboard request needs the profile first. It is queued and a GET is started, and
		// that GET in turn logs in if needed.
		if(!HasProfileDetails)
		{
			Logger.Log("Leaderboard - need profile first", (int)Logger.eLoggerLevel.WARNING, LogTag.Server);
			mRequestQueue.Enqueue(RetryLeaderboard);
			GETUserProfile(mResultCallback);
			return;
		}

        mRequestType = REST.Restful.eRequestType.LEADERBOARD;
        mInProgress = true;
        mREST.GetLeaderboard(i_start, i_end, mLoginDetails.GetCookieCSRF(), mLoginDetails.GetCookieSession());
    }

    /// <summary>
    /// Attmpts to PUT new profile details to the server
    /// </summary>
    /// <param name="i_include">Which part of the profile are we updating</param>
    /// <param name="i_data">Serialized data to send</param>
    /// <param name="i_callback">callback to handle PUT result</param>
    public void PUTUpdateProfile(ProfileResponse.eInclude i_include, System.Object i_data, ResultCallback i_callback = null)
    {
        mResultCallback = i_callback;
        // Only one PUTRequest is ever queued, and it reads mFailedRequest when it runs. A later
        // call made while waiting replaces the payload stored by an earlier one.
        if (mInProgress)
        {
            mFailedRequest = new FailedPutRequest(i_data, i_include);
            // Delegate equality compares target and method, so a fresh delegate built from the
            // same method group matches an entry already in the queue.
            if (!mRequestQueue.Contains(PUTRequest))
            {
                mRequestQueue.Enqueue(PUTRequest);
            }
            return;
        }
        // if not logged in, queue up PUT request to happen when login finishes
        if (!IsLoggedIn)
        {
            mFailedRequest = new FailedPutRequest(i_data, i_include);
            if (!mRequestQueue.Contains(PUTRequest))
            {
                mRequestQueue.Enqueue(PUTRequest);
            }
            //we have data to PUT kick off login for it
            if(mFailedLogin != null)
            {
                LoginToServer(mFailedLogin.AccessToken, mResultCallback);
            }
            else
            {
                LoginToServer(i_callback: mResultCallback);
            }
            return;
        }
        // if don't have user profile, queue up PUT request to happen when GET request finishes
        if (!HasProfileDetails)
        {
            mFailedRequest = new FailedPutRequest(i_data, i_include);
            if (!mRequestQueue.Contains(PUTRequest))
            {
                mRequestQueue.Enqueue(PUTRequest);
            }
            GETUserProfile(mResultCallback);
            return;
        }

        //if it is a delta update then we need to clear out any data from the our store of user profile so that we don't send bad data to the server
        //we only want to send deltas from the state of the profile the last time GET user profile was called
        if(mProfileDetails != null)
        {
            mProfileDetails.level_scores.Clear();
            mProfileDetails.packs.Clear();
        }

        mRequestType = REST.Restful.eRequestType.PUTDATA;
        mInProgress = true;
        System.Object send = null;
        switch (i_include)
        {
            case ProfileResponse.eInclude.FULL:
                SendRequestFull data = (SendRequestFull)i_data;
                CompareLevelData(data.LevelScores);
                ComparePackData(data.Packs);
                send = (System.Object)data;
                break;
            case ProfileResponse.eInclude.LEVEL:
                CompareLevelData((Dictionary<string, int>)i_data);

                // A LEVEL PUT that finds pending pack data is widened to FULL so both go in one
                // request. The dirty pack list is emptied because its contents now live in the
                // profile's packs.
                if (mDirtyPackData.Count > 0)
                {
                    CompareAndAddDictionaries(ref mProfileDetails.packs, ref mDirtyPackData);
                    i_include = ProfileResponse.eInclude.FULL;
                    mDirtyPackData.Clear();
                    send = (System.Object)new SendRequestFull(mProfileDetails.level_scores, mProfileDetails.packs);
                }
                else
                {
                    send = (System.Object)mProfileDetails.level_scores;
                }
                break;
            case ProfileResponse.eInclude.PACKS:
                ComparePackData((Dictionary<string, int>)i_data);

                if (mDirtyLevelData.Count > 0)
                {
                    lock (sDataLock)
                    {
                        CompareAndAddDictionaries(ref mProfileDetails.level_scores, ref mDirtyLevelData);
                        i_include = ProfileResponse.eInclude.FULL;
                        mDirtyLevelData.Clear();
                    }
                    send = (System.Object)new SendRequestFull(mProfileDetails.level_scores, mProfileDetails.packs);
                }
                else
                {
                    send = (System.Object)mProfileDetails.packs;
                }
                break;
        }
        
        //we may need to store this in case it fails (we will save and clear the dirty data)
        mFailedRequest = new FailedPutRequest(send, i_include);

        Logger.Log("Type to Include: " + i_include.ToString() + " Details\n" + mProfileDetails, (int)Logger.eLoggerLevel.LOG, LogTag.Server);
        mREST.UpdateCurrentUser(mProfileDetails, mLoginDetails.GetCookieCSRF(), mLoginDetails.GetCookieSession(), i_include);
    }

    /// <summary>
    /// Attempts to POST to server to update number of gems user has with details of purchase
    /// </summary>
    /// <param name="i_itemID">Store id of item purchased</param>
    /// <param name="i_certificate">Google cert details</param>
    /// <param name="i_transactionID">Google transaction ID string</param>
    /// <param name="i_callback">callback to handle POST result</param>
    public void POSTPurchaseItem(int i_itemID, string i_certificate, string i_transactionID, ResultCallback i_callback = null)
    {
        mResultCallback = i_callback;

        if (!string.IsNullOrEmpty(i_certificate))
        {
            // Every backslash is removed. Example: {\"a\":1} becomes {"a":1}.
            i_certificate = i_certificate.Replace("\\", string.Empty);
        }
        // Queued before any branch. RetryPurchase dequeues the entry and calls back into this
        // method, which queues it again, so each purchase sits in the queue once.
        mPurchaseDetailsQueue.Enqueue(new PurchaseRequest(i_itemID, i_certificate, i_transactionID));
        
        // if in the middle of a request, add this request to the queue
        if (mInProgress)
        {
            mRequestQueue.Enqueue(RetryPurchase);
            return;
        }

        // if not logged in, queue up POST request to happen when login finishes
        if (!IsLoggedIn)
        {
            mRequestQueue.Enqueue(RetryPurchase);
            if (mFailedLogin == null)
            {
                LoginToServer(i_callback: mResultCallback);
            }
            else
            {
                LoginToServer(mFailedLogin.AccessToken, mResultCallback);
            }   
            return;
        }

        // if don't have user profile, queue up Purchase POST request to happen when GET request finishes
        if (!HasProfileDetails)
        {
            mRequestQueue.Enqueue(RetryPurchase);
            GETUserProfile(mResultCallback);
            return;
        }

        mRequestType = REST.Restful.eRequestType.PURCHASE;
        mInProgress = true;
        mREST.PurchaseItem(mLoginDetails.GetCookieCSRF(), mLoginDetails.GetCookieSession(), i_itemID, i_certificate, i_transactionID);
    }

    /// <summary>
    /// Attempts to log out of the server
    /// </summary>
    /// <param name="i_callback">callback to handle Logout result</param>
    public void LogoutOfServer(ResultCallback i_callback = null)
    {
        mResultCallback = i_callback;
        if (mInProgress)
        {
            mRequestQueue.Enqueue(RetryLogout);
            return;
        }
        if (!IsLoggedIn)
        {
            mInProgress = true;
            mRequestType = REST.Restful.eRequestType.LOGOUT;
            mREST.SetConnectionDetails("001", "Cannot log out when not logged in");
            return;
        }

        Logger.Log("Start Logout", (int)Logger.eLoggerLevel.LOG, LogTag.Server);
        mRequestType = REST.Restful.eRequestType.LOGOUT;
        mInProgress = true;
        mREST.Logout(mLoginDetails.GetCookieCSRF(), mLoginDetails.GetCookieSession());
    }

    /// <summary>
    /// Disconnect from facebook - we will back to device only login
    /// </summary>
    /// <param name="i_callback"></param>
    public void LogoutFacebook(ResultCallback i_callback = null)
    {
        mResultCallback = i_callback;
        // Only a null FBID skips the logout; an empty string does not.
        if(mUserIDs.FBID == null)
        {
            return;
        }
        // LogoutOfServer always leaves mInProgress set, so this login is queued as RetryLogin.
        // RetryLogin runs LoginToServer again after the logout, and by then the logout has cleared
        // FBID, so the login type is recomputed without Facebook.
        LogoutOfServer(mResultCallback);
        if (mFailedLogin == null)
        {
            LoginToServer(i_callback: mResultCallback);
        }
        else
        {
            LoginToServer(mFailedLogin.AccessToken, mResultCallback);
        }
    }

    /// <summary>
    /// Starts a non-async put - does not need to run update. Data is not sent all at once was one shot
    /// </summary>
    /// <param name="i_read">load data from file, otherwise uses in memory data</param>
    public void CheckDirty(bool i_read = false)
    {
        if (i_read)
        {
            LoadAndPUTDirtyFromLocal();
            return;
        }
        
        if (mInProgress) { return; }

        if (IsDirty)
        {
            ProfileResponse.eInclude putType = DirtyPUTType;
            // On failure the dirty lists go to the file and are cleared from memory. A later
            // CheckDirty(true) or profile GET reads them back.
            if (StartNonAsyncUpdateProfile(putType))
            {
                Logger.Log("Success with server of dirty", (int)(Logger.eLoggerLevel.LOG), LogTag.Default);
                lock (sDataLock)
                {
                    mDirtyLevelData.Clear();
                    mDirtyPackData.Clear();
                }
                ClearDityLocalFile();
            }
            else
            {
                Logger.Log("failed with server of dirty, saving to local, 1", (int)(Logger.eLoggerLevel.MUST), LogTag.Default);
                lock (sDataLock)
                {
                    SaveDirtyDataToLocalFile();
                    mDirtyLevelData.Clear();
                    mDirtyPackData.Clear();
                }
            }
        }
    }


    /// <summary>
    /// Save off facebook id after connection
    /// </summary>
    /// <param name="i_id"></param>
    public void SaveFBID(string i_id)
    {
        mUserIDs.FBID = i_id;
        SaveUserIDs(mUserIDs);
    }

    #region Success and Error Handling
    /// <summary>
    /// Handle success Request for all REST requests
    /// </summary>
    private void HandleSuccessRequest()
    {
        // A handler returning false has already set a connection code and details. The request is
        // then routed through the failure path, so success and result callbacks do not fire.
        if (mREST.RequestType == REST.Restful.eRequestType.LOGIN)
        {
            if(!HandleLoginSuccess())
            {
                HandleFailedRequest();
                return;
            }
        }
        else if (mREST.RequestType == REST.Restful.eRequestType.GETDATA)
        {
            if(!HandleGETSuccess())
            {
                HandleFailedRequest();
                return;
            }
        }
        else if (mREST.RequestType == REST.Restful.eRequestType.LOGOUT)
        {
            // Logging out clears the session, profile, Facebook id, all dirty data (memory and
            // file) and the local save, then rebuilds local progress. The device id is kept for
            // the next login.
            mLoginDetails.Clear();
            mProfileDetails.Clear();

            mUserIDs.FBID = null;
            SaveUserIDs(mUserIDs);
            lock (sDataLock)
            {
                mDirtyLevelData.Clear();
                mDirtyPackData.Clear();
                ClearDityLocalFile();
            }
            SaveLoadManager.Instance.ClearSave();
			
			Game.Instance.Progress.VerifyInitialSliceData();
            Game.Instance.Progress.UpdateAllProgress();
        }
        else if (mREST.RequestType == REST.Restful.eRequestType.PUTDATA)
        {
            if(!HandlePUTSuccess())
            {
                HandleFailedRequest();
                return;
            }
            lock (sDataLock)
            {
                ClearDityLocalFile();
                mDirtyLevelData.Clear();
                mDirtyPackData.Clear();
            }
        }
        else if (mREST.RequestType == REST.Restful.eRequestType.PURCHASE)
        {
            if(!HandlePurchaseSuccess())
            {
                HandleFailedRequest();
                return;
            }
        }
        else if(mREST.RequestType == REST.Restful.eRequestType.LEADERBOARD)
        {
            if(!HandleGETLeaderboard())
            {
                HandleFailedRequest();
                return;
            }
        }
        if (mSuccessCallback != null)
        {
            mSuccessCallback(mREST.ResponseCode, mREST.Details);
        }

        //queue a purchase retry if we have a purchase to retry
        if (mPurchaseDetailsQueue.Count > 0)
        {
            if (!mRequestQueue.Contains(RetryPurchase))
            {
                Logger.Log("Adding failed purchase to request stack", (int)Logger.eLoggerLevel.WARNING, LogTag.Server);
                mRequestQueue.Enqueue(RetryPurchase);
            }
        }

        //kick off next request if have one
        if (mRequestQueue.Count > 0)
        {
            RequestCallback retryFunc = mRequestQueue.Dequeue();
            Logger.Log("Grabing next Request -> " + retryFunc.Method.ToString(), (int)Logger.eLoggerLevel.LOG, LogTag.Server);
            retryFunc();
        }
        //check to see if we have a final callback
        else if(mResultCallback != null)
        {
            mResultCallback(true);
            mResultCallback = null;
        }
    }

    private bool HandleLoginSuccess()
    {
        if (IsResponseEmpty(mREST.Details))
        {
            mREST.SetConnectionDetails("800", "Details returned empty");
            return false;
        }

        try
        {
            mLoginDetails.ConvertFromString(mREST.Details);
        }
        catch (Exception e)
        {
            mREST.SetConnectionDetails("700", "Unable to parse details: " + e.Message);
            return false;
        }

        //if we have created a new user then save off the id to the file if we need to login again
        switch (mFailedLogin.Type)
        {
            // A new account's device id is saved so later logins use DEVICE. The local profile is
            // reset, and the first GET compares local data against it.
            case LoginType.NEW:
                mUserIDs.DeviceID = mLoginDetails.DeviceID;
                SaveUserIDs(mUserIDs);
                mLoginType = LoginType.DEVICE;

                //we have a new user so update our profile locally - will be marked as dirty and first GET should detect that
                if (mProfileDetails != null)
                {
                    mProfileDetails.New();
                }
                else
                {
                    mProfileDetails = new ProfileResponse();
                }
                break;
            // The Facebook id is saved only after the server accepts it, so the next login uses
            // FB.
            case LoginType.NEW_FB:
                SaveFBID(mFailedLogin.FBID);
                mLoginType = LoginType.FB;
                break;

            default: break;
        }
        // RetryLogin reads mFailedLogin.AccessToken when it runs, so the failed-login record is
        // kept while a RetryLogin is still queued and dropped only once none is waiting.
        if (!mRequestQueue.Contains(RetryLogin))
        {
            mFailedLogin = null;
        }

        //make sure GET profile occurs after login
		if(!HasProfileDetails)
        {
			Logger.Log("Login putting GET profile to front of Q", (int)Logger.eLoggerLevel.LOG, LogTag.Server);
			//check if we have a que item and we aren't to the request yet
			if(mRequestQueue != null && mRequestQueue.Count > 0 && mRequestQueue.Peek() != RetryGetProfile)
			{
				Queue<RequestCallback> temp = new Queue<RequestCallback>();
				temp.Enqueue(RetryGetProfile);
				while(mRequestQueue.Count > 0)
				{
					RequestCallback r = mRequestQueue.Dequeue();
					if(r != RetryGetProfile)
					{
						temp.Enqueue(r);
					}
				}
				mRequestQueue = temp;
			}
			else
			{
				if(mRequestQueue == null)
				{
					mRequestQueue = new Queue<RequestCallback>();
				}
				mRequestQueue.Enqueue(RetryGetProfile);
			}
		}
        return true;
    }

    private bool HandleGETSuccess()
    {
        if (IsResponseEmpty(mREST.Details))
        {
            mREST.SetConnectionDetails("800", "Response is empty");
            return false;
        }
        Logger.Log("Parse Details: " + mREST.Details, (int)Logger.eLoggerLevel.LOG, LogTag.Server);

        try
        {
            mProfileDetails.ConvertFromString(mREST.Details);
        }
        catch (Exception)
        {
            mREST.SetConnectionDetails("700", "Unable to parse response");
            return false;
        }

        // Progress saved after an earlier failed PUT is merged back into memory, levels keeping
        // the higher score. A PUT is queued to send it now that the session and profile exist.
        if (!IsDirtyFileEmpty())
        {
            //push local dirty data to server
            ProfileResponse dirty = GetDirtyDataFromFile();
            lock (sDataLock)
            {
                AddDataToDirtyLists(dirty, ref mDirtyLevelData, ref mDirtyPackData);
            }
            mRequestQueue.Enqueue(PUTDirtyDataToServer);
        }

        //check to see if local or server data is different and add to a dirty list
        if (Game.SyncLocalAndServer(mProfileDetails.level_scores, mProfileDetails.packs, ref mDirtyLevelData, ref mDirtyPackData))
        {
            Logger.Log("SERVER NEEDS UPDATING AFTER GET - PUSHING DATA TO SERVER", (int)Logger.eLoggerLevel.LOG, LogTag.Server);
            if (!mRequestQueue.Contains(PUTDirtyDataToServer))
            {
                mRequestQueue.Enqueue(PUTDirtyDataToServer);
            }
        }
		SyncGems(mProfileDetails.gems);

        //update friends list for highest level facebook players
        if (FacebookManager.Instance.IsLoggedIn && mProfileDetails.friends_max_levels.Count > 0)
        {
            string listContents = "---- Max Level friend list ----\n";
            foreach (KeyValuePair<string, List<string>> level in mProfileDetails.friends_max_levels)
			{
				listContents += "Level: " + level.Key;
				for(var index =0; index < level.Value.Count; index++)
				{
					listContents += " " + level.Value[index] + ",";
				}
			}
			Logger.Log("Updating friends max levels\n" + listContents, (int)Logger.eLoggerLevel.LOG, LogTag.Server);
            FacebookManager.Instance.AddFriendsWithMaxLevel(mProfileDetails.friends_max_levels);
        }

		// Extract server time and make it available in Globals
        if(mProfileDetails.server_time != default(DateTime))
        {
            Globals.HasServerTime = true;
            Globals.ServerLoginTime = mProfileDetails.server_time;
        }
		
		return true;
    }

    private bool HandlePUTSuccess()
    {
        // While a PUTRequest is still queued it needs mFailedRequest, so the record is kept.
        if (!mRequestQueue.Contains(PUTRequest))
        {
            mFailedRequest = null;
        }
        //we have server data to send back (local was out of date)
        if (!IsResponseEmpty(mREST.Details))
        {
            Logger.Log("PUT response is not empty -- local needs updating", (int)Logger.eLoggerLevel.LOG, LogTag.Server);
            if(!ParseResponseAndUpdateLocalData(mREST.Details))
            {
                return false;
            }
        }
        return true;
    }

    private bool HandlePurchaseSuccess()
    {
        if (mPurchaseDetailsQueue.Count == 0)
        {
            mREST.SetConnectionDetails("800", "Purchase Queue is empty");
            return false;
        }

        if (IsResponseEmpty(mREST.Details))
        {
            mREST.SetConnectionDetails("800", "Response is empty");
            return false;
        }

        // Dequeued only after both checks pass. On an early return the purchase stays queued and
        // is reported as failed by HandleFailedRequest. Responses are matched to purchases in
        // queue order.
        PurchaseRequest request = mPurchaseDetailsQueue.Dequeue();
        ProfileResponse response = new ProfileResponse();
        try
        {
            response.ConvertFromString(mREST.Details);
        }
        catch (Exception)
        {
            mREST.SetConnectionDetails("700", "Unable to parse response");
            return false;
        }

        SyncGems(response.gems);

        //pass back to purchase manager to finish the transaction
        PurchaseManager.Instance.PurchaseValidator(true, request.ItemID, false, request.TransactionID, request.Certificate);
        return true;
    }

    private bool HandleGETLeaderboard()
    {
        if (IsResponseEmpty(mREST.Details))
        {
            mREST.SetConnectionDetails("800", "Details returned empty");
            return false;
        }

        try
        {
            mLeaderboardDetails.ConvertFromString(mREST.Details);
        }
        catch (Exception e)
        {
            mREST.SetConnectionDetails("700", "Unable to parse details: " + e.Message);
            return false;
        }

        foreach (KeyValuePair<string, List<Leaderboard.Leader>> leaderboard in mLeaderboardDetails.LeaderBoards)
        {
            Leaderboard.LeaderboardManager.AddToLeaderboard(leaderboard.Key, leaderboard.Value);
        }

        return true;
    }

    /// <summary>
    /// Handles failed Request for all REST requests
    /// </summary>
    private void HandleFailedRequest()
    {
        //check to see which request failed and handle it
        switch (mRequestType)
        {
            case REST.Restful.eRequestType.LOGIN:
                if (!HandleFailureLogin())
                {
                    return;
                }
                // A login that failed without a retry still sets mCanMoveOn. CanMoveOn then lets
                // the game continue without a server session.
                mCanMoveOn = true;
                break;
            case REST.Restful.eRequestType.GETDATA:
                if (!HandleFailureGET())
                {
                    return;
                }
                break;
            case REST.Restful.eRequestType.PUTDATA:
                {
                    Logger.Log("Handling failed PUT", (int)Logger.eLoggerLevel.WARNING, LogTag.Server);
                    // The file is written from the dirty lists as they stand now. The failed
                    // payload is merged back into memory afterwards by HandleFailurePUT.
                    SaveDirtyDataToLocalFile();
                    if (!HandleFailurePUT())
                    {
                        return;
                    }
                }
                break;
            case REST.Restful.eRequestType.PURCHASE:
                if (!HandleFailurePurchase())
                {
                    return;
                }
                break;
            case REST.Restful.eRequestType.LEADERBOARD:
                //handle in base code
                break;
        }

        // if we have a purchase queue - dequeue items and tell purchase manager the details of what happened
        if (mPurchaseDetailsQueue != null && mPurchaseDetailsQueue.Count > 0)
        {
            while(mPurchaseDetailsQueue.Count > 0)
            {
                PurchaseRequest failedDetails = mPurchaseDetailsQueue.Dequeue();
                // Entries with ItemID 0 are removed without being reported.
                if(failedDetails.ItemID != 0)
                {
                    Logger.Log("Failing purchse " + failedDetails.ItemID, (int)Logger.eLoggerLevel.WARNING, LogTag.Server);
                    PurchaseManager.Instance.PurchaseValidator(false, failedDetails.ItemID, DoesPurchaseNeedRetry(mREST.ResponseCode), failedDetails.TransactionID, null);
                }
            }
        }
		
        //clear local request queue
        if (mRequestQueue != null)
        {
            mRequestQueue.Clear();
        }

        //handle failure callback
        if (mFailedCallback != null)
        {
            mFailedCallback(mREST.ResponseCode, mREST.Details);
        }

        if(mResultCallback != null)
        {
            mResultCallback(false);
            mResultCallback = null;
        }
    }
    private bool HandleFailureLogin()
    {
        Logger.Log("Failure of login type " + mFailedLogin.Type.ToString(), (int)Logger.eLoggerLevel.WARNING, LogTag.Server);

        //add failed PUT data to dirty list to store off locally
        if (mFailedRequest != null)
        {
            lock (sDataLock)
            {
                AddDataToDirtyLists(mFailedRequest, ref mDirtyLevelData, ref mDirtyPackData);
            }
        }

        //handle login errors
        switch(mREST.ResponseCode)
        {
            // The stored id that matched the login type is cleared and saved. LoginToServer then
            // recomputes the type from what is left: clearing FBID drops to a device login, and
            // clearing DeviceID leads to a NEW account. CheckLocalData queues a PUT of local
            // progress for the new session.
            case "003":
                    // Device not found - possibly logged into a different team having been disconnected
                if(mFailedLogin.Type == LoginType.FB)
                {
                    mUserIDs.FBID = null;
                }
                else if(mFailedLogin.Type == LoginType.DEVICE)
                {
                    mUserIDs.DeviceID = null;
                }
                else
                {
                    mUserIDs.DeviceID = null;
                    mUserIDs.FBID = null;
                }
                
                SaveUserIDs(mUserIDs);
                CheckLocalData();
				LoginToServer(mFailedLogin.AccessToken, mResultCallback);
				
                return false;
            case "400":
                // Monster ID not created - failed at one point and then log in and it failed but we saved the fb id so now we need to log in with fb ID to create and migrate
                if(mFailedLogin.Type == LoginType.NEW_FB && FacebookManager.Instance.IsLoggedIn)
                {
                    SaveFBID(FacebookManager.Instance.UserID);
                    LoginToServer(mFailedLogin.AccessToken, mResultCallback);
                    return false;
                }
                break;
            case "401":
                // If this is a timeout error and we are a device id then we no longer have a monster id returned from gpg - log in with no fb id and create a new user
                if (mFailedLogin.Type == LoginType.DEVICE)
                {
                    mUserIDs.DeviceID = null;
                    SaveUserIDs(mUserIDs);
                    LoginToServer(mFailedLogin.AccessToken, mResultCallback);
                    return false;
                }
                else if (mFailedLogin.Type == LoginType.FB)
                {
                    mUserIDs.FBID = null;
                    SaveUserIDs(mUserIDs);
                    LoginToServer(mFailedLogin.AccessToken, mResultCallback);
                    return false;
                }
                break;
        }
        return true;
    }

    private bool HandleFailureGET()
    {
        switch(mREST.ResponseCode)
        {
            // not logged in -- login and then GET again
            case "001":
                // Code 001 on a GET re-logs in and then retries the GET.
                mRequestQueue.Enqueue(RetryGetProfile);
                LoginToServer(mFailedLogin != null ? mFailedLogin.AccessToken : null, mResultCallback);
                return false;
        }
        return true;
    }

    private bool HandleFailurePUT()
    {
        //add failed PUT data back to dirty lists
        switch (mFailedRequest.Type)
        {
            case ProfileResponse.eInclude.FULL:
                SendRequestFull failedData = (SendRequestFull)mFailedRequest.Data;
                lock (sDataLock)
                {
                    // Unlike AddDataToDirtyLists, this merge keeps the higher value for packs too.
                    CompareAndAddDictionaries(ref mDirtyPackData, ref failedData.Packs);
                    CompareAndAddDictionaries(ref mDirtyLevelData, ref failedData.LevelScores);
                }
                break;
            case ProfileResponse.eInclude.LEVEL:
                Dictionary<string, int> failedLevelData = (Dictionary<string, int>)mFailedRequest.Data;
                lock (sDataLock)
                {
                    CompareAndAddDictionaries(ref mDirtyLevelData, ref failedLevelData);
                }
                break;
            case ProfileResponse.eInclude.PACKS:
                Dictionary<string, int> failedPackData = (Dictionary<string, int>)mFailedRequest.Data;
                lock (sDataLock)
                {
                    CompareAndAddDictionaries(ref mDirtyPackData, ref failedPackData);
                }
                break;
        }
        switch(mREST.ResponseCode)
        {
            // not logged in -- relogin and retry PUT
            case "001":
                // FailedUpdateRetry resends mFailedRequest, the merged payload that was sent,
                // after the new login or GET completes.
                mRequestQueue.Enqueue(FailedUpdateRetry);
                LoginToServer(mFailedLogin != null ? mFailedLogin.AccessToken : null, mResultCallback);
                return false;
            // don't have user profile - user GET to update profile and then retry PUT
            case "002":
                mRequestQueue.Enqueue(FailedUpdateRetry);
                GETUserProfile(mResultCallback);
                return false;
        }
        return true;
    }

    private bool HandleFailurePurchase()
    {
        //clear first entry in purchase details
        if (mPurchaseDetailsQueue.Count == 0)
        {
            mREST.SetConnectionDetails("700", "Purchase queue is empty");
            return true;
        }

        PurchaseRequest details = mPurchaseDetailsQueue.Dequeue();
        if (details == null)
        {
            mREST.SetConnectionDetails("700", "Purchase in Queue is null");
            return true;
        }
        switch (mREST.ResponseCode)
        {
            // need to login & and then POST purchase again
            case "001":
                mRequestQueue.Enqueue(RetryPurchase);
                LoginToServer(mFailedLogin != null ? mFailedLogin.AccessToken : null, mResultCallback);
                return false;

            // don't have user profile - user GET to update profile and then POST purchase again
            case "002":
                mRequestQueue.Enqueue(RetryPurchase);
                GETUserProfile(mResultCallback);
                return false;

            // Any code other than 001 or 002 ends this purchase. PurchaseManager is told whether
            // to retry, and if the body has a gems value the local count is set to it.
            default:
                bool needsRetry = DoesPurchaseNeedRetry(mREST.ResponseCode);
                PurchaseManager.Instance.PurchaseValidator(false, details.ItemID, needsRetry, details.TransactionID, null);
                if (!IsResponseEmpty(mREST.Details))
                {
                    try
                    {
                        Dictionary<string, System.Object> response = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, System.Object>>(mREST.Details);
                        if (response != null)
                        {
                            if (response.ContainsKey("gems"))
                            {
                                SyncGems((int)response["gems"]);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Log("Bad response unable to parse: " + e.Message, (int)Logger.eLoggerLevel.ERROR, LogTag.Server);
                    }

                }
                return true;
        }
    }
    #endregion

    /// <summary>
    /// Starts a non async put request with using dirty data
    /// </summary>
    /// <param name="i_putType"></param>
    /// <returns></returns>
    private bool StartNonAsyncUpdateProfile(ProfileResponse.eInclude i_putType)
    {
        // This request blocks on the calling thread and bypasses Update, so it is refused while an
        // async request owns mREST.
        if(mInProgress) { return false; }

        if (mLoginDetails == null || mProfileDetails == null)
        {
            mInProgress = false;
            return false;
        }

        Logger.Log("Start non-async PUT", (int)Logger.eLoggerLevel.LOG, LogTag.Default);

        switch (i_putType)
        {
            // NONE reports success so the caller clears its dirty state even though nothing was
            // sent.
            case ProfileResponse.eInclude.NONE:
                return true;
            case ProfileResponse.eInclude.FULL:
                {
                    lock (sDataLock)
                    {
                        CompareAndAddDictionaries(ref mProfileDetails.level_scores, ref mDirtyLevelData);
                        CompareAndAddDictionaries(ref mProfileDetails.packs, ref mDirtyPackData);
                    }

                    //send PUT request
                    return mREST.NonAsyncUpdateProfile(mProfileDetails, mLoginDetails.GetCookieCSRF(), mLoginDetails.GetCookieSession(), i_putType) == 200;
                }
            case ProfileResponse.eInclude.LEVEL:
                {
                    lock (sDataLock)
                    {
                        CompareAndAddDictionaries(ref mProfileDetails.level_scores, ref mDirtyLevelData);
                    }

                    //send PUT request
                    return mREST.NonAsyncUpdateProfile(mProfileDetails, mLoginDetails.GetCookieCSRF(), mLoginDetails.GetCookieSession(), i_putType) == 200;
                }
            case ProfileResponse.eInclude.PACKS:
                {
                    lock (sDataLock)
                    {
                        CompareAndAddDictionaries(ref mProfileDetails.packs, ref mDirtyPackData);
                    }

                    //send PUT request
                    return mREST.NonAsyncUpdateProfile(mProfileDetails, mLoginDetails.GetCookieCSRF(), mLoginDetails.GetCookieSession(), i_putType) == 200;
                }

            
        }
        return false;
    }

    /// <summary>
    /// Syn auto saved data to the server
    /// </summary>
    private void CheckLocalData()
    {
        // Local level and pack data is pulled into the dirty lists and a PUT is queued so the next
        // session receives it. Nothing is queued when there is no local data.
        if (!Game.LocalHasData())
        {
            //no data local
            return;
        }
        lock (sDataLock)
        {
            Game.GetLocalLevelData(ref mDirtyLevelData);
            Game.GetLocalPieData(ref mDirtyPackData);
        }
        
        //local is out of sync with server - sync when we do the next server sync
        mRequestQueue.Enqueue(PUTDirtyDataToServer);
    }

    /// <summary>
    /// Is current JSON empty
    /// </summary>
    /// <param name="i_details"></param>
    /// <returns></returns>
    private bool IsResponseEmpty(string i_details)
    {
        // Only the literal "{}" counts as empty; null or whitespace do not.
        return i_details == "{}";
    }

    /// <summary>
    /// Put teh dirty data to the server correct type is looked up internally
    /// </summary>
    private void PUTDirtyDataToServer()
    {
        ProfileResponse.eInclude include = DirtyPUTType;
        System.Object data = null;
        switch(include)
        {
            case ProfileResponse.eInclude.FULL:
                // The dirty dictionaries are passed as they are, not copied. PUTUpdateProfile
                // merges them into the profile and then clears them.
                SendRequestFull sendData = new SendRequestFull(mDirtyLevelData, mDirtyPackData);
                data = (System.Object)sendData;
                break;
            case ProfileResponse.eInclude.LEVEL:
                data = (System.Object)mDirtyLevelData;
                break;
            case ProfileResponse.eInclude.PACKS:
                data = (System.Object)mDirtyPackData;
                break;
            default:
                return;
        }
        PUTUpdateProfile(include, data, mResultCallback);
    }


    /// <summary>
    /// Load saved off data from the file if we do not have data in memory - still need to pass it through sync code since we may be out of sync with the server
    /// </summary>
    private void LoadAndPUTDirtyFromLocal()
    {
        if (IsDirtyFileEmpty())
        {
            return;
        }

        Logger.Log("Dirty file is not empty", (int)Logger.eLoggerLevel.WARNING, LogTag.Server);
        ProfileResponse dirty = null;
        try
        {
            dirty = GetDirtyDataFromFile();
        }
        catch (Exception e)
        {
            Logger.Log("Unable to get dirty data from file: " + e.Message, (int)Logger.eLoggerLevel.ERROR, LogTag.Server);
            return;
        }

        if (dirty == null)
        {
            return;
        }

        //clear data before our PUT completes so we don't push out dirty data in the future
        ClearDityLocalFile();

        lock (sDataLock)
        {
            AddDataToDirtyLists(dirty, ref mDirtyLevelData, ref mDirtyPackData);
        }
        ProfileResponse.eInclude include = ProfileResponse.eInclude.NONE;
        if (mDirtyLevelData.Count > 0 && mDirtyPackData.Count > 0)
        {
            include = ProfileResponse.eInclude.FULL;
            SendRequestFull data = new SendRequestFull(mDirtyLevelData, mDirtyPackData);
            PUTUpdateProfile(include, data, mResultCallback);
        }
        else if (mDirtyLevelData.Count > 0 && include != ProfileResponse.eInclude.FULL)
        {
            include = ProfileResponse.eInclude.LEVEL;
            PUTUpdateProfile(include, mDirtyLevelData, mResultCallback);
        }
        else if (mDirtyPackData.Count > 0 && include != ProfileResponse.eInclude.FULL)
        {
            include = ProfileResponse.eInclude.PACKS;
            PUTUpdateProfile(include, mDirtyPackData, mResultCallback);
        }
    }

    /// <summary>
    /// Compare and add PUT data into dirty data - higher scores win
    /// </summary>
    /// <param name="i_failure"></param>
    /// <param name="o_score"></param>
    /// <param name="o_packs"></param>
    private void AddDataToDirtyLists(FailedPutRequest i_failure, ref Dictionary<string, int> o_score, ref Dictionary<string, int> o_packs)
    {
        // Levels keep the higher score and packs take the incoming value. Example: a stored level
        // 500 with an incoming 400 stays 500, while a stored pack 3 with an incoming 1 becomes 1.
        if (i_failure.Type == ProfileResponse.eInclude.FULL)
        {
            SendRequestFull data = (SendRequestFull)i_failure.Data;
            foreach (KeyValuePair<string, int> level in data.LevelScores)
            {
                if (o_score.ContainsKey(level.Key))
                {
                    if (level.Value > o_score[level.Key])
                    {
                        o_score[level.Key] = level.Value;
                    }
                }
                else
                {
                    o_score.Add(level.Key, level.Value);
                }
            }
            foreach (KeyValuePair<string, int> pack in data.Packs)
            {
                if (o_packs.ContainsKey(pack.Key))
                {
                    o_packs[pack.Key] = pack.Value;
                }
                else
                {
                    o_packs.Add(pack.Key, pack.Value);
                }
            }
        }
        else if (i_failure.Type == ProfileResponse.eInclude.LEVEL)
        {
            Dictionary<string, int> data = (Dictionary<string, int>)i_failure.Data;
            foreach (KeyValuePair<string, int> level in data)
            {
                if (o_score.ContainsKey(level.Key))
                {
                    if (level.Value > o_score[level.Key])
                    {
                        o_score[level.Key] = level.Value;
                    }
                }
                else
                {
                    o_score.Add(level.Key, level.Value);
                }
            }
        }
        else if (i_failure.Type == ProfileResponse.eInclude.PACKS)
        {
            Dictionary<string, int> data = (Dictionary<string, int>)i_failure.Data;
            foreach (KeyValuePair<string, int> pack in data)
            {
                if (o_packs.ContainsKey(pack.Key))
                {
                    o_packs[pack.Key] = pack.Value;
                }
                else
                {
                    o_packs.Add(pack.Key, pack.Value);
                }
            }
        }
    }

    /// <summary>
    /// Add ProfileResponse to data lists passed in
    /// </summary>
    /// <param name="i_data"></param>
    /// <param name="o_score"></param>
    /// <param name="o_packs"></param>
    private void AddDataToDirtyLists(ProfileResponse i_data, ref Dictionary<string, int> o_score, ref Dictionary<string, int> o_packs)
    {
        // Same merge rules as the FailedPutRequest overload: levels keep the maximum, packs are
        // overwritten.
        if(i_data.level_scores.Count > 0)
        {
            foreach(KeyValuePair<string, int> level in i_data.level_scores)
            {
                if(o_score.ContainsKey(level.Key))
                {
                    if(level.Value > o_score[level.Key])
                    {
                        o_score[level.Key] = level.Value;
                    }
                }
                else
                {
                    o_score.Add(level.Key, level.Value);
                }
            }
        }
        if(i_data.packs.Count > 0)
        {
            foreach(KeyValuePair<string, int> pack in i_data.packs)
            {
                if (o_packs.ContainsKey(pack.Key))
                {
                    o_packs[pack.Key] = pack.Value;
                }
                else
                {
                    o_packs.Add(pack.Key, pack.Value);
                }
            }
        }
    }

    #region File handling
    /// <summary>
    /// Checks to see if local dirty file has anything in it worth reading
    /// </summary>
    /// <returns></returns>
    private bool IsDirtyFileEmpty()
    {
        string path = Application.persistentDataPath + "/GameSave/" + sDirtyFileName;
        if(!File.Exists(path))
        {
            return true;
        }
        string json = File.ReadAllText(path);
        // Missing file, zero length and "{}" all count as empty. ClearDityLocalFile writes a
        // zero-length file, so a cleared file reads as empty here.
        if (string.IsNullOrEmpty(json) || json == "{}")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clear local file
    /// </summary>
    private void ClearDityLocalFile()
    {
        string path = Application.persistentDataPath + "/GameSave/" + sDirtyFileName;
        // A missing file is left missing rather than created.
        if (!File.Exists(path)) { return; }
        File.WriteAllText(path, string.Empty);
    }

    /// <summary>
    /// Pack up dirty data into a json blob and write it to file
    /// </summary>
    private void SaveDirtyDataToLocalFile()
    {
        ProfileResponse dirtyData = new ProfileResponse();
        // Copies are serialized, so clearing the dirty lists afterwards does not touch what was
        // written.
        dirtyData.level_scores = new Dictionary<string, int>(mDirtyLevelData);
        dirtyData.packs = new Dictionary<string, int>(mDirtyPackData);


        string json = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(dirtyData);
        string path = Application.persistentDataPath + "/GameSave";
        DirectoryInfo info = Directory.CreateDirectory(path);
        if (!info.Exists)
        {
            Logger.Log("Unable to create directory for dirty data", (int)Logger.eLoggerLevel.ERROR, LogTag.Default);
            return;
        }
        path = path + "/" + sDirtyFileName;
        File.WriteAllText(path, json);
        Logger.Log("Finished Writing Dirty data to file\n" + json, (int)Logger.eLoggerLevel.LOG, LogTag.Server);
    }

    /// <summary>
    /// Parses file into json and then converts json into dictionaries
    /// </summary>
    /// <returns></returns>
    private ProfileResponse GetDirtyDataFromFile()
    {
        string path = Application.persistentDataPath + "/GameSave/" + sDirtyFileName;
        string json = File.ReadAllText(path);
        return Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<ProfileResponse>(json);
    }

    /// <summary>
    /// Sync local and server gems
    /// </summary>
    /// <param name="i_serverGems"></param>
    /// <returns></returns>
    private void SyncGems(int i_serverGems)
    {
        // The server count wins. Example: with 100 local gems, a server value of 120 adds 20 and a
        // server value of 80 adds -20.
        int diff = i_serverGems - Inventory.Instance.CountOf(RCRID.Gem);
        Inventory.Add(RCRID.Gem, diff);
        Inventory.Instance.Save();
    }

    /// <summary>
    /// Parses the response from the server and updates local data with the parsed data
    /// </summary>
    /// <param name="i_details"></param>
    /// <returns></returns>
    private bool ParseResponseAndUpdateLocalData(string i_details)
    {
        ProfileResponse response = new ProfileResponse();
        try
        {
            response.ConvertFromString(i_details);
        }
        catch (Exception)
        {
            mREST.SetConnectionDetails("700", "Unable to parse response");
            return false;
        }

        Logger.Log("--- LOCAL DATA NEEDS UPDATING FROM SERVER ---\n" + response, (int)Logger.eLoggerLevel.LOG, LogTag.Server);
        Game.UpdateLocalDataFromServer(response.level_scores, response.packs);
        return true;
    }

    /// <summary>
    /// Parses json into dictionaries
    /// </summary>
    /// <param name="i_json"></param>
    /// <param name="o_levelScores"></param>
    /// <param name="o_packs"></param>
    /// <returns></returns>
    private bool ParseJson(string i_json, ref Dictionary<string, int> o_levelScores, ref Dictionary<string, int> o_packs)
    {
        ProfileResponse response = new ProfileResponse();
        try
        {
            response.ConvertFromString(i_json);
        }
        catch (Exception e)
        {
            Logger.Log("Unable to parse json data: " + e.Message, (int)Logger.eLoggerLevel.ERROR, LogTag.Server);
            return false;
        }
        if (response.level_scores.Count > 0)
        {
            //push local and server scores together
            foreach (KeyValuePair<string, int> level in response.level_scores)
            {
                if (o_levelScores.ContainsKey(level.Key))
                {
                    if (level.Value > o_levelScores[level.Key])
                    {
                        o_levelScores[level.Key] = level.Value;
                    }
                }
                else
                {
                    o_levelScores.Add(level.Key, level.Value);
                }
            }
        }
        if (response.packs.Count > 0)
        {
            //push local and server packs together
            foreach (KeyValuePair<string, int> pack in response.packs)
            {
                if (o_packs.ContainsKey(pack.Key))
                {
                    o_packs[pack.Key] = pack.Value;
                }
                else
                {
                    o_packs.Add(pack.Key, pack.Value);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Compare and add dictioanry
    /// </summary>
    /// <param name="i_lhs"></param>
    /// <param name="i_rhs"></param>
    private void CompareAndAddDictionaries(ref Dictionary<string, int> i_lhs, ref Dictionary<string, int> i_rhs)
    {
        // Only i_lhs is changed; i_rhs is read. For each key the higher value wins and missing
        // keys are added. Example: lhs {a:5, b:2} with rhs {a:3, b:7, c:1} gives {a:5, b:7, c:1}.
        // If either side is null nothing happens.
        if (i_lhs == null || i_rhs == null) { return; }

        foreach (KeyValuePair<string, int> level in i_rhs)
        {
            if (i_lhs.ContainsKey(level.Key))
            {
                if (level.Value > i_lhs[level.Key])
                {
                    i_lhs[level.Key] = level.Value;
                }
            }
            else
            {
                i_lhs.Add(level.Key, level.Value);
            }
        }
    }
    
    /// <summary>
    /// Copmare and add pack data to dirty data
    /// </summary>
    /// <param name="i_local"></param>
    private void ComparePackData(Dictionary<string, int> i_local)
    {
        
        //combine local and server details
        CompareAndAddDictionaries(ref mProfileDetails.packs, ref i_local);

        //combine dirty data
        if (mDirtyPackData.Count > 0)
        {
            Logger.Log("Adding dirty pack data", (int)Logger.eLoggerLevel.LOG, LogTag.Server);
            lock (sDataLock)
            {
                CompareAndAddDictionaries(ref mProfileDetails.packs, ref mDirtyPackData);
                mDirtyPackData.Clear();
            }
        }
    }

    /// <summary>
    /// Compare and add level data to dirty data
    /// </summary>
    /// <param name="i_local"></param>
    private void CompareLevelData(Dictionary<string, int> i_local)
    {
        //combine local and server details
        CompareAndAddDictionaries(ref mProfileDetails.level_scores, ref i_local);

        //combine dirty data
        if (mDirtyLevelData.Count > 0)
        {
            Logger.Log("Adding dirty level data", (int)Logger.eLoggerLevel.LOG, LogTag.Server);
            CompareAndAddDictionaries(ref mProfileDetails.level_scores, ref mDirtyLevelData);
            mDirtyLevelData.Clear();
        }
    }

    /// <summary>
    /// Serilaize user data object to the file
    /// </summary>
    /// <param name="i_data"></param>
    /// <returns></returns>
    private bool SaveUserIDs(UserSaveData i_data)
    {
        //make sure the file exists
        string path = Application.persistentDataPath + "/GameSave/";
        if (!Directory.Exists(path)) 
        { 
            Directory.CreateDirectory(path); 
        }

        //write data
        path += sDeviceIDFile;
        try
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // The file is written at the start and any existing bytes are overwritten in place.
            using (FileStream file = new FileStream(path, FileMode.OpenOrCreate))
            {
                bf.Serialize(file, i_data);
            }
            return true;
        }
        catch (Exception e)
        {
            Logger.Log("Warning: Expection: " + e.Message + " -- unable to serialize UserSaveData", (int)Logger.eLoggerLevel.ERROR, LogTag.Server);
            return false;
        }
    }
    private bool SaveUserIDs(string i_id, string i_fb)
    {
        return SaveUserIDs(new UserSaveData(i_id, i_fb));
    }

    /// <summary>
    /// Read in user ids from the file
    /// </summary>
    /// <param name="o_userData"></param>
    /// <returns></returns>
    private bool LoadUserIDs(ref UserSaveData o_userData)
    {
        string path = Application.persistentDataPath + "/GameSave/" + sDeviceIDFile;
        if(!File.Exists(path))
        {
            return false;
        }

        try
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            bf.Binder = new UserSaveDataBinder();
            // The binder rejects every type except UserSaveData. The exception is caught below and
            // the ids passed in stay unchanged; in the constructor that means all three ids are
            // null, which leads to a NEW login.
            using (FileStream file = new FileStream(path, FileMode.Open))
            {
                o_userData = (UserSaveData)bf.Deserialize(file);
            }
            return true;
        }
        catch (Exception e)
        {
            Logger.Log("Warning: Expection: " + e.Message + " -- unable to deserialize UserSaveData", (int)Logger.eLoggerLevel.ERROR, LogTag.Server);
            return false;
        }
    }
    #endregion

    /// <summary>
    /// Do we need to retry the purchase
    /// </summary>
    /// <param name="i_code"></param>
    /// <returns></returns>
    private bool DoesPurchaseNeedRetry(string i_code)
    {
        // Example: "0" and "503" give true. "401", "001" (parsed as 1) and "abc" (fails to parse)
        // give false.
        bool retry = false;
        int responseNumber;
        if (Int32.TryParse(i_code, out responseNumber))
        {
            if (responseNumber == 0 || responseNumber >= 500)  
            {
                retry = true;
            }
        }
        return retry;
    }

    #region Retry functions
    /// <summary>
    /// Retry login with failed data
    /// </summary>
    private void RetryLogin()
    {
        LoginToServer(mFailedLogin.AccessToken, mResultCallback);
    }

    private void RetryLogout()
    {
        LogoutOfServer(mResultCallback);
    }

    /// <summary>
    /// Retry PUT with failed data
    /// </summary>
    private void FailedUpdateRetry()
    {
        PUTUpdateProfile(mFailedRequest.Type, mFailedRequest.Data, mResultCallback);
    }

    /// <summary>
    /// Send the queued PUT data
    /// </summary>
    private void PUTRequest()
    {
        if (mFailedRequest == null)
        {
            Logger.Log("Cannot PUT because failed request is null", (int)Logger.eLoggerLevel.WARNING, LogTag.Server);
            return;
        }
        PUTUpdateProfile(mFailedRequest.Type, mFailedRequest.Data, mResultCallback);
    }
    
    /// <summary>
    /// Retry purchase details with data still in queue
    /// </summary>
    private void RetryPurchase()
    {
        // An empty queue is logged and ignored, so the chain stops here without a result callback.
        if (mPurchaseDetailsQueue.Count == 0)
        {
            Logger.Log("Trying to retry a purchase but queue is empty", (int)Logger.eLoggerLevel.WARNING, LogTag.Server);
            return;
        }
        //retry purchase details
        PurchaseRequest details = mPurchaseDetailsQueue.Dequeue();
        if (details == null)
        {
            return;
        }
        POSTPurchaseItem(details.ItemID, details.Certificate, details.TransactionID, mResultCallback);
    }

    /// <summary>
    /// Retry GET profile as last one failed
    /// </summary>
    private void RetryGetProfile()
    {
        GETUserProfile(mResultCallback);
    }

    /// <summary>
    /// Retry GET leaderboard with locally saved start and end
    /// </summary>
    private void RetryLeaderboard()
    {
        GETLeaderboard(mLeaderboardDetails.Start, mLeaderboardDetails.End, mResultCallback);
    }
    #endregion

    #region Request CallBacks
    /// <summary>
    /// Base class on errors print to console
    /// </summary>
    /// <param name="code"></param>
    /// <param name="details"></param>
    private void OnRequestFailure(string i_code, string i_details)
    {
        Logger.Log("Request failure: " + i_code + " Details: " + i_details, (int)Logger.eLoggerLevel.ERROR, LogTag.Server);
    }

    /// <summary>
    /// Base callback on success print to console out
    /// </summary>
    /// <param name="code"></param>
    /// <param name="details"></param>
    private void OnRequestSuccess(string i_code, string i_details)
    {
        // Login responses are not logged.
        string shownDetails = mREST.RequestType == REST.Restful.eRequestType.LOGIN ? "<hidden>" : i_details;
        Logger.Log("Request success: " + i_code + " Details: " + shownDetails, (int)Logger.eLoggerLevel.LOG, LogTag.Server);
    }
    #endregion
    public void PostObject(string fileName)
    {
    }
}
