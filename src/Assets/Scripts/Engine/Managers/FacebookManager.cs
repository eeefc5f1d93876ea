/*
 * Manages one Facebook SDK session for the game: it initializes the SDK, logs in with read
 * permissions and logs out, and caches the player's profile name, avatar images and friends in a
 * serializable FacebookData that it saves and reloads through DataManager. The Instance getter
 * finds or creates the component and initializes the SDK, and Parse must load the cached data
 * before code that dereferences mFBData runs. Login leads through LoginAuthCallback to
 * GetFacebookProfile. That coroutine waits for Graph API callbacks by counting outstanding
 * requests in mRequest and reading any error from mRequestDetails, then downloads avatars and
 * saves. Friend lists come from a single Graph query, are merged into the cache by account ID, and
 * their pictures are downloaded one at a time before saving.
 */
using System.Collections;

using System.Collections.Generic;

using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using FB = Facebook.Unity;
using System.Text.RegularExpressions;


//
// FacebookManager
// Handles Facebook functionality like Login, Logout, and Inivtes
//
public class FacebookManager : MonoBehaviour
{
	#region PublicVarsAndEnums
	
	/// <summary>
	/// Set either by Awake or by the Instance getter, whichever runs first; later components do not
	/// replace it.
	/// </summary>
	static FacebookManager s_Instance;

	//Edit permissions here.
	//"public_profile" makes birthday attribute blank so use that at your peril
	List<string> mReadPermissions = new List<string>{"public_profile", "email", "user_friends"};

	List<string> mPushPermissions = new List<string>{"publish_actions"};
	#endregion

	#region PrivateVars
	
	/// <summary>
	/// Cached profile, avatar and friend data, null until Parse, LoadFBData, AddFriendsWithMaxLevel
	/// or GetFacebookProfile creates it. FriendCSVList, GetFriendWithFBID and InitCallback read it
	/// without a null check, so it must be loaded before they run.
	/// </summary>
	private FacebookData mFBData;
	
	private FacebookCallback mLoginCallback;
	/// <summary>
	/// When set, GetFacebookProfile reports a profile request error to it with false instead of
	/// calling LoginFail.
	/// </summary>
	private FacebookCallback mRequestCallback;
	
	/// <summary>
	/// Stored by Login and invoked later from LoginAuthCallback or LazyServerCallback. mOnFail is
	/// also handed to the error dialog that LoginFail shows.
	/// </summary>
	private System.Action mOnSuccess;
	private System.Action mOnFail;
	
	/// <summary>
	/// Number of outstanding asynchronous requests in GetFacebookProfile. Each callback decrements
	/// it on success or sets it to 0 on failure, so the coroutine's wait loops end either way.
	/// </summary>
	private int mRequest = 0;
	/// <summary>
	/// Error text from the last failed profile request. A non-empty value after a wait loop aborts
	/// GetFacebookProfile.
	/// </summary>
	private string mRequestDetails;
	
	/// <summary>
	/// Picture URLs returned by ConfirmFBProfilePictureUrl. An empty value makes
	/// DownloadFacebookPictureFromUrl skip that size.
	/// </summary>
	private string mUrlLarge = "";
	private string mUrlNormal = "";
	
	/// <summary>
	/// Captured in LoginAuthCallback and passed to the game server by ServerLogin.
	/// </summary>
	private string mAccessToken = null;

	/// <summary>
	/// Once true, Login succeeds immediately without another SDK login. OnLogout clears it.
	/// </summary>
	private bool mDoneReadPerm = false;
	private bool mDonePushPerm = false;

	/// <summary>
	/// Set when LoadFBData had to create empty data, so that VerifyProfile fetches the profile once
	/// the player is logged in.
	/// </summary>
	private bool mNeedsUpdate = false;

	/// <summary>
	/// Passed to SaveFBDataAsBinary and LoadFBData. ConvertFacebookData uses its own literal of the
	/// same name for the legacy binary file.
	/// </summary>
	private static string FACEBOOK_DATA_FILENAME = "FacebookData.txt";
	#endregion
	
	#region PublicProperties
	
	//Singleton
	public static FacebookManager Instance {
		get {
			// The lookup runs only while no instance is known, and Initialize (SDK init) is called
			// only on this path, not when Awake already set s_Instance.
			if(s_Instance == null) 
			{
				s_Instance = FindObjectOfType<FacebookManager>();
				if(s_Instance == null) 
				{
					s_Instance =  new GameObject("FacebookManager").AddComponent<FacebookManager>();
				}
				s_Instance.Initialize();
			}
			return s_Instance;
		}
	}
	
	/// <summary>
	/// Returns a fresh array copied from the friends dictionary, so callers can modify it without
	/// affecting the cache.
	/// </summary>
	public FacebookFriend[] FriendsArray {
		get {
			if (mFBData == null) {
				return new FacebookFriend[0];
			}
			return mFBData.GetFriends();
		}
	}

	public string CurrentAccessToken 
	{
		get { return mAccessToken; }
	}

	public string UserID
	{
		// Reads the SDK's current token directly, so it is only meaningful after a successful
		// login.
		get { return FB.AccessToken.CurrentAccessToken.UserId; }
	}

	public string FBProfileName
	{
		get
		{
			if(mFBData == null)
				return "Profile";

			return mFBData.ProfileName;
		}
	}

	public string FriendCSVList
	{
		get { return mFBData.FriendsCSVList(); }
	}

	public int FriendsCount {
		get {
			if (mFBData == null) {
				return 0;
			}
			return mFBData.Friends.Count;
		} 
	}

	public bool IsLoggedIn {
		get {
			return FB.FB.IsLoggedIn;
		} 
	}

	public bool HasCollectedGems {
		get {
			if (mFBData == null) {
				return false;
			}
			return mFBData.HasCollectedGems;
		}
	}

	public bool HasAvatarTexture {
		// True only when data exists and at least one avatar size has been stored.
		get { return mFBData == null || mFBData.AvatarImagesBytes == null ? false : mFBData.AvatarImagesBytes.Count > 0; }
	}

	public bool UpdateNeeded {
		// With no data loaded this reports true, so a fresh install triggers a profile and friends
		// refresh on first login.
		get { 
			if (mFBData == null) {
				return true;
			}
			return mFBData.Update;
		}
	}


	#endregion
	
	#region MonoBehavior

	public enum PictureSize
	{
		small,
		normal,
		large
	}

	/// <summary>
	/// Registers the scene's component as the singleton if none is known yet. It does not
	/// initialize the SDK.
	/// </summary>
	void Awake() 
	{
		 if (s_Instance == null)
		{
			s_Instance = this;			
		}

	}

	#endregion

	#region PublicMethods

	public void Initialize()
	{
		FBSDKInit();
	}

	/// <summary>
	/// Loads cached data only once; later calls keep the data already in memory.
	/// </summary>
	public void Parse() {
		if (mFBData == null) {
			mFBData = LoadFBData(FACEBOOK_DATA_FILENAME);
		}
	}

	//Called from GameControl if a check is needed to get the FB profile
	public Coroutine VerifyProfile()
	{
		// Returns the started coroutine so the caller can yield on it, or null when no fetch is
		// needed. The flag is cleared first so repeated calls start only one fetch.
		if (mNeedsUpdate && IsLoggedIn) {
			mNeedsUpdate = false;
			return StartCoroutine(GetFacebookProfile(null));
		}
		return null;
	}
	
	//Subclass to hold FB data
	[Serializable]
	public class FacebookData : DataFile
	{
		/// <summary>
		/// "Profile" doubles as the marker for a name not yet fetched: GetFacebookProfile requests
		/// the first name only while it holds this value.
		/// </summary>
		public string ProfileName;
		/// <summary>
		/// Keyed by Facebook account ID, so adding the same ID twice merges rather than duplicates.
		/// </summary>
		public Dictionary<string, FacebookFriend> Friends;
		/// <summary>
		/// Keyed by the PictureSize name, e.g. "large" or "normal", and holding JPG-encoded bytes
		/// so the data stays serializable.
		/// </summary>
		public Dictionary<string, byte[]> AvatarImagesBytes;
		public bool HasCollectedGems;
		/// <summary>
		/// Minutes value from CalulateDateInMins at the last friends refresh. 0 means never, which
		/// makes NeedToUpdate report true.
		/// </summary>
		private int mLastUpdated;
		
		public FacebookData()
		{
			ProfileName = "Profile";
			HasCollectedGems = false;
			Friends = new Dictionary<string, FacebookFriend>();
			AvatarImagesBytes = new Dictionary<string, byte[]>();
			mLastUpdated = 0;
		}

		/// <summary>
		/// Resets profile, friends, avatars and refresh time but keeps HasCollectedGems.
		/// </summary>
		public void ClearData()
		{
			ProfileName = "Profile";
			Friends.Clear();
			AvatarImagesBytes.Clear();
			mLastUpdated = 0;
		}

		public FacebookFriend[] GetFriends()
		{
			List<FacebookFriend> friends = new List<FacebookFriend>(Friends.Values);
			return friends.ToArray();
		}

		public bool HasFriends {
			get { return Friends.Count > 0; }
		}

		public bool Update {
			get { return NeedToUpdate(); }
		}

		public string FriendsCSVList()
		{
			// Joins account IDs with commas and no trailing comma, e.g. friends "11", "22" and
			// "33" give "11,22,33". No friends give an empty string.
			string rtn = string.Empty;
			int i = 0;
			foreach (KeyValuePair<string, FacebookFriend> keyValuePair in Friends)
			{
				rtn += keyValuePair.Value.AccountID;
				if (i < Friends.Count - 1)
					rtn += ",";
				i++;
			}

			return rtn;
		}

		/// <summary>
		/// Keys are level numbers as strings and are parsed with int.Parse, so a non-numeric key
		/// throws. Known IDs get their HighLevel overwritten, and an ID listed under several levels
		/// ends with the last level seen. Unknown IDs are added with no name and HighLevel 0.
		/// Returns true when any ID was new.
		/// </summary>
		public bool AddFriendsWithMaxLevel(Dictionary<string,List<string>> i_data) {
			bool newFriends = false;
			foreach (KeyValuePair<string, List<string>> levelFriends in i_data) {
				int level = int.Parse(levelFriends.Key);
				for (int i = 0; i < levelFriends.Value.Count; i++) {
					if (Friends.ContainsKey(levelFriends.Value[i])) {
						Friends[levelFriends.Value[i]].HighLevel = level;
						continue;
					}
					Friends.Add(levelFriends.Value[i], new FacebookFriend(levelFriends.Value[i], null) );
					newFriends = true;
				}
			}
			return newFriends;
		}

		/// <summary>
		/// Matches HighLevel exactly, not "at least" the given level.
		/// </summary>
		public FacebookFriend[] GetFriendsWithMaxLevel(int i_level) {
			List<FacebookFriend> rtnFriends = new List<FacebookFriend>();
			foreach (KeyValuePair<string, FacebookFriend> friend in Friends) {
				if ( friend.Value.HighLevel == i_level) {
					rtnFriends.Add(friend.Value);
				}
			}
			return rtnFriends.ToArray();
		}

		public List<FacebookFriend> GetFriendsWithLevel(int i_level) {
			List<FacebookFriend> rtnFriends = new List<FacebookFriend>();
			foreach (KeyValuePair<string, FacebookFriend> friend in Friends) {
				// LevelScores uses the level's string form as key, so level 5 is looked up as "5".
				if (friend.Value.LevelScores.ContainsKey(i_level.ToString())) {
					rtnFriends.Add(friend.Value);
				}
			}
			return rtnFriends;
		}

		//Add Friend
		public void AddFriend(FacebookFriend i_friend)
		{
			// An existing entry is updated in place through CompareValues, so its cached images
			// and scores survive a friends refresh.
			if (Friends.ContainsKey(i_friend.AccountID))
			{
				Friends[i_friend.AccountID].CompareValues(i_friend);
			}
			else
			{
				Friends.Add(i_friend.AccountID, i_friend);
			}
		}
		
		public void RemoveFriend(string i_friendID)
		{
			if (Friends.ContainsKey(i_friendID))
			{
				Friends.Remove(i_friendID);
			}
		}
		
		//Add Texture
		public void AddTexture(PictureSize i_size, Texture2D i_texture)
		{
			Logger.Log("Adding facebook Avatar texture: " + i_size.ToString());
			// Re-encodes the texture to JPG and replaces any bytes already stored for that size.
			if (AvatarImagesBytes.ContainsKey(i_size.ToString()))
			{
				AvatarImagesBytes[i_size.ToString()] = i_texture.EncodeToJPG();
			}
			else
			{
				AvatarImagesBytes.Add(i_size.ToString(), i_texture.EncodeToJPG());
			}
		}
	
		//Override ToString
		public override string ToString()
		{
			return "FacebookData: " + "Name: " + ProfileName + " Image Count: " + AvatarImagesBytes.Count.ToString() + " Friends Count: " + Friends.Count + " UpdateDate: " + mLastUpdated;
		}

		public void UpdateTime() {
			// Stamps the current time as the last refresh; if the formatted date does not split
			// into five fields, the old stamp is kept.
			string[] value = ParseDateTime( System.DateTime.Now );
			if(value.Length != 5) return;
			mLastUpdated = CalulateDateInMins( int.Parse(value[0]), int.Parse(value[1]), int.Parse(value[2]), int.Parse(value[3]), int.Parse(value[4]) );
		}

		private bool NeedToUpdate() {
			string[] value = ParseDateTime( System.DateTime.Now );
			if(value.Length != 5) return false;
			
			int dateInMins = CalulateDateInMins( int.Parse(value[0]), int.Parse(value[1]), int.Parse(value[2]), int.Parse(value[3]), int.Parse(value[4]) );
			// The window is 3 * 24 * 60 = 4320 minutes. With mLastUpdated at 0 any current date
			// exceeds it, so new data always reports an update.
			return dateInMins > mLastUpdated + (3 * 24 * 60); // 3 days
		}

		/// <summary>
		/// Each year counts as 365 days and each month as 43800 minutes. A year value of 2000 alone
		/// contributes 2000 * 525600 = 1,051,200,000 minutes, which is still within int range.
		/// </summary>
		private int CalulateDateInMins(int i_year, int i_month, int i_day, int i_hour, int i_mins) {
			int yearMins = i_year * 365 * 24 * 60;
			int monthMins = i_month * 43800;
			int dayMins = i_day * 24 * 60;
			int hourMins = i_hour * 60;			
			return yearMins + monthMins + dayMins + hourMins + i_mins;
		}

		private string[] ParseDateTime(DateTime i_date) {
			// The format uses a 24-hour clock and yields five colon-separated numeric fields in
			// year, month, day, hour, minute order, matching the parameters of CalulateDateInMins.
			string setFormat = "yyyy:MM:dd:HH:mm";
			string date = i_date.ToString(setFormat);
			return date.Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
		}

	}
	
	//Subclass to hold FB friend data
	[Serializable]
	public class FacebookFriend
	{
		/// <summary>
		/// Keyed by PictureSize name. A null value marks an image invalidated by CompareValues,
		/// which DownloadFriendImageFromUrl treats as missing.
		/// </summary>
		public Dictionary<string, byte[]> ProfileImagesBytes;
		public Dictionary<string, string> ImageURLs;
		public Dictionary<string, int> LevelScores;
		public string AccountID;
		public string Name;
		/// <summary>
		/// Highest level reported for this friend by AddFriendsWithMaxLevel, 0 until set.
		/// </summary>
		public int HighLevel;
		
		public FacebookFriend(string i_id, string i_name)
		{
			ProfileImagesBytes = new Dictionary<string, byte[]>();
			LevelScores = new Dictionary<string, int>();
			ImageURLs = new Dictionary<string, string>();
			HighLevel = 0;
			AccountID = i_id;
			Name = i_name;
		}
		
		//Add Texture
		public void AddTexture(PictureSize i_size, Texture2D i_texture)
		{
			if (ProfileImagesBytes.ContainsKey(i_size.ToString()))
			{
				ProfileImagesBytes[i_size.ToString()] = i_texture.EncodeToJPG();
			}
			else
			{
				ProfileImagesBytes.Add(i_size.ToString(), i_texture.EncodeToJPG());
			}
		}

		/// <summary>
		/// Returns null when no URL is stored for that size; DownloadAllFriendsAvatars skips such
		/// friends.
		/// </summary>
		public string GetUrl(PictureSize i_size)
		{
			if (!ImageURLs.ContainsKey(i_size.ToString()))
				return null;
			
			return ImageURLs[i_size.ToString()];
		}
		
		public void AddUrl(PictureSize i_size, string i_url)
		{
			if (ImageURLs.ContainsKey(i_size.ToString()))
			{
				ImageURLs[i_size.ToString()] = i_url;
			}
			else
			{
				ImageURLs.Add(i_size.ToString(), i_url);
			}
		}
		
		public Texture2D GetTexture(PictureSize i_size)
		{
			if (!ProfileImagesBytes.ContainsKey(i_size.ToString()))
				return null;
			
			// The 200x200 size is replaced by LoadImage with the decoded image's size. A decode
			// failure returns null instead of a blank texture.
			var rtnTexture = new Texture2D(200, 200);
			if (!rtnTexture.LoadImage(ProfileImagesBytes[i_size.ToString()])) {
				return null;
			}
			return rtnTexture;
		}
		
		//Add Level Score
		public void AddLevelScore(int i_level, int i_score)
		{
			if (LevelScores.ContainsKey(i_level.ToString()))
			{
				LevelScores[i_level.ToString()] = i_score;
			}
			else
			{
				LevelScores.Add(i_level.ToString(), i_score);
			}
		}
		
		public int GetLevelScore(int i_level)
		{
			// -1 means no score recorded for that level.
			if (!LevelScores.ContainsKey(i_level.ToString()))
				return -1;
			
			return LevelScores[i_level.ToString()];
		}

		/// <summary>
		/// Copies the incoming name, adopts the other friend's URL dictionary when this one has
		/// none, and otherwise replaces only URLs present in both that differ. For each replaced
		/// URL the cached bytes are set to null so the next avatar pass downloads the new picture.
		/// </summary>
		public void CompareValues (FacebookFriend i_other) {
			if (Name != i_other.Name) {
				Name = i_other.Name;
			}
			if (ImageURLs.Count == 0) {
				ImageURLs = i_other.ImageURLs;
			}else {
				List<string> keys = new List<string>(i_other.ImageURLs.Keys);
				for (int i = 0; i < keys.Count; i++) {
					if (ImageURLs.ContainsKey(keys[i]) && ImageURLs[keys[i]] != i_other.ImageURLs[keys[i]] ) {
						ImageURLs[keys[i]] = i_other.ImageURLs[keys[i]];
						ProfileImagesBytes[keys[i].ToString()] = null;
					}
				}
			}
		}
	}
	
	//Save FBDataAsBinary
	public void SaveFBDataAsBinary(string i_fileName) {
		// Writes mFBData through DataManager into the same DataType.Facebook slot that LoadFBData
		// reads.
		DataManager.Instance.SaveUnversionedDataForConversionEditor<FacebookData>(DataType.Facebook, mFBData, "x");
	}
	
	#endregion

	private FacebookData LoadFBData(string i_fileName) {
		// Load order: the DataManager store first, then the older BinaryFormatter file, then fresh
		// empty data, which also flags mNeedsUpdate.
		FacebookData data = DataManager.Instance.GetFromLocal<FacebookData>(DataType.Facebook, "x");

		//This is because we need to chect to assure we load the properly serialized data from the previous regime
		if (data == null) {
			data = ConvertFacebookData();
		}

		if (data == null) {

			mNeedsUpdate = true;
			data = new FacebookData();
		}
		return data;
	}

	public FacebookData ConvertFacebookData() {
		string fileName = "FacebookData.txt";
		// The legacy file lives under DataManager.PATH. A missing file or any deserialization
		// exception returns null, so LoadFBData falls through to fresh data.
		string fileName_all = DataManager.Instance.PATH + fileName;
		if (!File.Exists(fileName_all)) {		
			Logger.Log("FB file does not exist: " + fileName);
			return null;
		}
		
		BinaryFormatter bf = new BinaryFormatter();
		FacebookData tempHolder = null;
		try {
			using (FileStream file = new FileStream(fileName_all, FileMode.Open)) {
				tempHolder = (FacebookData)bf.Deserialize(file);
			}
		}catch (Exception e) {
			Logger.Log("Failed to deserialize FacebookData: " + e.Message, 2, LogTag.Server);
			return null;
		}
		return tempHolder;
	}
	
	#region MonoBehaviors
	//Resume game handling
	public void OnApplicationPause(bool pauseStatus)
	{
		// On resume (pauseStatus false) the app is reactivated with the SDK, but only once init
		// has completed.
		if (!pauseStatus && FB.FB.IsInitialized)
		{
			FB.FB.ActivateApp();
		}
	}
	#endregion
	
	#region StartAndInit

	//Init the FB SDK, or activate the app if already initialized
	private void FBSDKInit()
	{
		// Init is asynchronous, and InitCallback continues once the SDK reports back. OnHideUnity
		// is registered so the game pauses while Facebook UI covers it.
		if (!FB.FB.IsInitialized)
		{
			FB.FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			FB.FB.ActivateApp();
		}
	}

	//SDK init finished
	private void InitCallback()
	{
		if (FB.FB.IsInitialized)
		{
			FB.FB.ActivateApp();
			// Refreshes friends only for a logged-in player who already has cached friends whose
			// 3-day window has expired. mFBData must already be loaded by Parse at this point.
			if (FB.FB.IsLoggedIn && mFBData.HasFriends && mFBData.Update)
			{
				GetFriendsList(PictureSize.large);
			}
		}
		else
		{
			Logger.Log("Facebook Initialization failed", 3, LogTag.Default);
		}
	}

	//Pause the game while FB is shown
	private void OnHideUnity(bool isGameShown)
	{
		// Pauses while Facebook UI is showing and resumes when the game is visible again.
		GameControl.Instance.PauseApplication(!isGameShown);
	}
	
	//Login command, takes success and fail callback
	public void Login(System.Action onSuccess, System.Action onFail)
	{
		bool needsNewToken = true;
		mOnFail = onFail;
		mOnSuccess = onSuccess;
		// The processing dialog is shown first, so every later path removes it, either directly,
		// in LoginFail, or in LazyServerCallback.
		DialogManager.Instance.Show("GenericProcessingDialog", (System.Action)null);
		if(!NetworkTest.ConnectionTest())
		{
			Logger.Log("Cannnot connect to FB, network error");
			LoginFail();
			return;
		}
		if (FB.FB.IsLoggedIn)
		{
			Logger.Log("FB already logged in", 0, LogTag.Default);
		}
		// After a successful read-permission login in this session, the SDK is not asked again and
		// onSuccess runs at once.
		if (!mDoneReadPerm)
		{
			FB.FB.LogInWithReadPermissions(mReadPermissions, LoginAuthCallback);
		}
		else
		{
			DialogManager.Instance.Remove("GenericProcessingDialog", null);
			if(onSuccess != null)
				onSuccess.Invoke();
		}
	}

	private void ConnectionFBResult(bool i_result) {
		Signal.Send<bool, string>(SigType.FBLogin, i_result, "FacebookConnect_MainMenuSettings");
	}
	//Login fail
	public void LoginFail()
	{
		// Sends a failed FBLogin signal, closes the processing dialog and shows an error dialog
		// wired to the stored mOnFail.
		Signal.Send<bool, string>(SigType.FBLogin, false, "FacebookConnect_LevelComplete");
		DialogManager.Instance.Remove("GenericProcessingDialog", null);
		
		GenericDialogController errorDialog = (GenericDialogController)(object)DialogManager.Instance.Show("GenericDialog", (System.Action)null);
		
		errorDialog.SetData("Unable to login to Facebook", mOnFail);
	}
	
	//Authenticate login success for read perms
	private void LoginAuthCallback(FB.ILoginResult i_result)
	{
		// Success is judged by the SDK login state rather than by the result object. Cancelling or
		// failing leads to LoginFail.
		if(FB.FB.IsLoggedIn)
		{
			Logger.Log("Login FB successful");
			mDoneReadPerm = true;
			
			//Commit to Login rewards
			if(!SaveUtils.CollectedFBReward(false))
				SaveUtils.CollectedFBReward(true);
			
			//Unlock Game center achievement
			GameCenterManager.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID");
			
			//Keep access token
			mAccessToken = FB.AccessToken.CurrentAccessToken.TokenString;
			
			//Output Check
			string permissionsLog = "FB Permissions:\n";
			foreach(string s in FB.AccessToken.CurrentAccessToken.Permissions) {
				permissionsLog += s + "\n";
			}
			Logger.Log(permissionsLog);
			
			//Make that they have collected the login gems
			if (mFBData != null && !mFBData.HasCollectedGems) { 
				// The flag is saved right away so the login gems are marked collected even if
				// later profile steps fail.
				Logger.Log("Setting that has collected Login gems");
				mFBData.HasCollectedGems = true;
				SaveFBDataAsBinary(FACEBOOK_DATA_FILENAME);
			}

			//Profile must be updated if logging in and server needs them
			if (UpdateNeeded) {
				// In this branch the processing dialog stays up and the callbacks are deferred:
				// GetFacebookProfile calls ServerLogin when it finishes, and LazyServerCallback
				// reports the outcome. The friends list is requested in parallel.
				Debug.Log("Need to update profile data");
				//Try login to server after getting profiles
				StartCoroutine(GetFacebookProfile(ServerLogin));
				GetFriendsList(PictureSize.large);
			}
			else if ( mOnSuccess != null) {
				Logger.Log("Call Login callback");
				DialogManager.Instance.Remove("GenericProcessingDialog", null);
				mOnSuccess();
			}
			else {
				DialogManager.Instance.Remove("GenericProcessingDialog", null);
			}
			Signal.Send<bool, string>(SigType.FBLogin, true, "FacebookConnect_Generic");
		}
		else
		{
			Logger.Log("User cancelled FB login : " +  i_result);
			LoginFail();
		}
	}

	private void ServerLogin () {
		//Server message
		ServerManager.Instance.LogoutOfServer();
		// Logs out of the server first so the new session is created with the freshly captured
		// access token.
		ServerManager.Instance.LoginToServer(Instance.CurrentAccessToken, LazyServerCallback);
	}

	private void LazyServerCallback(bool result) {
		// Runs whichever stored callback matches the server result, then closes the processing
		// dialog in both cases.
		if (result && mOnSuccess != null) {
			mOnSuccess();
		}
		if (!result && mOnFail != null) {
			mOnFail();
		}
		DialogManager.Instance.Remove("GenericProcessingDialog", null);
	}
	#endregion
	
	#region Logout	
	
	//Logout external call
	public void Logout(System.Action onLogout)
	{
		DialogManager.Instance.Remove("GenericProcessingDialog", null);
		// Only shows a confirmation dialog; the actual logout happens in OnLogout when the player
		// confirms.
		DialogManager.Instance.SetUpAndShowDialog<GenericChoiceDialog>("GenericChoiceDialog", (ctrl) =>{
				ctrl.CancelText.text = "NEVER MIND";
				ctrl.ConfirmText.text = "LOGOUT";
				ctrl.TitleText.text = "ARE YOU SURE?";
				ctrl.TextBody.text = "If you log out of Facebook, your gems will stay on your Facebook account and your login streak will reset back to Day 1.";
				ctrl.UseText = true;
				ctrl.SetConfirmAction(()=>{
					OnLogout(onLogout);
				});
			}, null);
	}

	//Logout
	public void OnLogout(System.Action onLogout)
	{
		//Logout of FB

		if (FB.FB.IsLoggedIn)
		{
			// Both permission flags are cleared so the next Login performs a full SDK login.
			mDonePushPerm = false;
			mDoneReadPerm = false;
			FB.FB.LogOut();
		}

		if (mFBData != null) {
			// Replaces the cache with empty data but carries over HasCollectedGems, so logging out
			// does not re-enable the login gem reward.
			FacebookData newData = new FacebookData();
			newData.HasCollectedGems = mFBData.HasCollectedGems;
			mFBData = newData;
			SaveFBDataAsBinary(FACEBOOK_DATA_FILENAME);
		}
		
		//Logout of server
		ServerManager.Instance.LogoutFacebook();
		
		if(onLogout != null) {
			onLogout();
		}
	}
	#endregion
	
	#region GetProfile
	
	//Get Profile Contents
	public IEnumerator GetFacebookProfile(System.Action onSuccess)
	{
		// Per-run state is reset so that results from a previous run cannot satisfy this run's
		// wait loops or error check.
		mRequest = 0;
		mRequestDetails = string.Empty;
		mUrlLarge = string.Empty;
		mUrlNormal = string.Empty;
		
		//Early out if we arent logged in or have insufficient connection
		if (!FBConnectionTests()) {
			Logger.Log("Unable to get FB profile - failure of FB connection test", 2, LogTag.Default);
			LoginFail();
			yield break;
		}
		
		if (mFBData == null)
			mFBData = new FacebookData();

		//Load fbProfileName if we need to
		if (mFBData.ProfileName == "Profile") {
			//Get FB name from the FB API
			Logger.Log("Request fb name");
			// The counter is raised before the API call so the wait loop below cannot pass before
			// the callback arrives.
			mRequest++;
			string queryName = "/" + FB.AccessToken.CurrentAccessToken.UserId + "?fields=first_name";
			FB.FB.API(queryName, FB.HttpMethod.GET, ConfirmFBProfileName);
		}

		//Make sure we get URLs for the Profile Pics
		if (!mFBData.AvatarImagesBytes.ContainsKey(PictureSize.large.ToString())) {
			// A picture URL is requested only for sizes with no stored bytes. Skipped sizes keep
			// an empty URL, and their download step later completes immediately.
			GetFBProfilePictureURL(PictureSize.large);
		}
		
		if (!mFBData.AvatarImagesBytes.ContainsKey(PictureSize.normal.ToString())) {
			GetFBProfilePictureURL(PictureSize.normal);
		}
		
		//Make sure we got FBProfile name and FBPic URLS before continuing
		while (mRequest > 0) {
			yield return null;
		}
		
		//Check if we had an errors retrieving Profile info, we still need to send message to server
		if (!string.IsNullOrEmpty(mRequestDetails))
		{
			// A profile request failed, so the error goes to mRequestCallback when set, otherwise
			// to LoginFail, and no server login follows.
			Logger.Log(mRequestDetails);
			if (mRequestCallback != null) {
				mRequestCallback(false);
			} else {
				LoginFail();
			}
			yield break;
		}
		
		//Coroutines to download FB profile picture images
		mRequest++;
		// Each download is counted before it starts, and both run concurrently. Each one
		// decrements the counter when done, or zeroes it on error.
		StartCoroutine(DownloadFacebookPictureFromUrl(mUrlLarge, PictureSize.large));

		mRequest++;
		StartCoroutine(DownloadFacebookPictureFromUrl(mUrlNormal, PictureSize.normal));

		Logger.Log("Send request for images");
		//Make sure we got the pics before continuing
		while (mRequest > 0) {
			yield return null;
		}
		
		//Check for error downloading images
		if (!string.IsNullOrEmpty(mRequestDetails))
		{
			Logger.Log(mRequestDetails);
			LoginFail();
			yield break;
		}

		// Saves only after both phases succeeded, so avatar bytes and profile name are stored
		// together.
		SaveFBDataAsBinary(FACEBOOK_DATA_FILENAME);

		//SUCCESS - call callback if we have one
		if (onSuccess != null)
			onSuccess();
	}
	
	//Send API request for FB Pic URL
	private void GetFBProfilePictureURL(PictureSize i_type)
	{
		Logger.Log("Request URL for pic");
		// The counter is raised here rather than by the caller, so each call accounts for its own
		// callback.
		mRequest++;
		string queryPic = "/" + FB.AccessToken.CurrentAccessToken.UserId +  "/picture?";
		// redirect=false makes the Graph API return JSON with data.url instead of the image
		// itself, which ConfirmFBProfilePictureUrl then reads.
		queryPic += "type=" + i_type.ToString() + "&redirect=false";
		FB.FB.API(queryPic, FB.HttpMethod.GET, (FB.IGraphResult result) => ConfirmFBProfilePictureUrl(result, i_type));
	}
	
	//Confirm FB Profile Name
	private void ConfirmFBProfileName(FB.IGraphResult i_result)
	{
		string details = string.Empty;
		// On failure the counter is zeroed, not decremented, so GetFacebookProfile's wait ends at
		// once and its error check sees mRequestDetails.
		if (!GraphResultsOK("FB Profile Name", i_result, ref details))
		{
			Logger.Log(details);
			mRequestDetails = details;
			mRequest = 0;
			return;
		}
		
		//Get info from the graph result and check for errors
		IDictionary<string, object> dict = i_result.ResultDictionary;
		if (dict != null && dict.Count > 0)
		{
			string fbProfileName = string.Empty;
			// A response without first_name resets the name to the "Profile" marker and aborts the
			// wait, like a request error.
			if (FB.Utilities.TryGetValue(dict, "first_name", out fbProfileName)) {
				Logger.Log("Got FB profile name");
				mFBData.ProfileName = fbProfileName;
				mRequest--;
			} else {
				Logger.Log("Try Get Failed");
				mFBData.ProfileName = "Profile"; //default
				mRequestDetails = "Try get failure on profile";
				mRequest = 0;
			}
		}
	}
	
	//Confirm FB Profile Picture URL
	private void ConfirmFBProfilePictureUrl(FB.IGraphResult i_result, PictureSize i_size)
	{
		string details = string.Empty;
		if (!GraphResultsOK("FB PIC URL", i_result, ref details))
		{
			Logger.Log(details);
			mRequestDetails = details;
			mRequest = 0;
			return;
		}
		
		// The picture response nests the URL under "data", e.g. data.url. A missing or empty block
		// falls through to the failure path below.
		IDictionary<string, object> dict2 = i_result.ResultDictionary["data"] as IDictionary<string, object>;
		if (dict2 != null && dict2.Count > 0)
		{
			string picURL = string.Empty;
			if (FB.Utilities.TryGetValue(dict2, "url", out picURL)) {
				Logger.Log("Got picture URL: " + picURL);
				if (i_size == PictureSize.large) {
					mUrlLarge = picURL;
				} else {
					mUrlNormal = picURL;
				}
				mRequest--;
				return;
			}
			
		}
		//If we failed set the mRequest befault back to 0 so we dont hang
		Logger.Log("TryGetValue failure on picture");
		mRequestDetails = "TryGetValue failure on picture";
		mRequest = 0;
	}	
	
	//Coroutine to download FB profile icon
	private IEnumerator DownloadFacebookPictureFromUrl(string i_url, PictureSize i_size)
	{
		// An empty URL means this size was not requested, so it counts as finished without a
		// download.
		if (string.IsNullOrEmpty(i_url))
		{
			mRequest--;
			yield break;
		}
		Logger.Log("Start downloading image");
		using (var request = new WWW(i_url)) {
			
			// Polls once per frame until the WWW request completes.
			while (!request.isDone) {
				yield return null;
			}
			Logger.Log("Finished downloading image");
			
			if (!string.IsNullOrEmpty(request.error)) {
				Logger.Log("Error downloading FB picture : " + request.error);
				mRequestDetails = "Error downloading FB picture : " + request.error ;
				mRequest = 0;
				yield break;
			}
			
			var texture = request.texture;
			if (texture == null) {
				Logger.Log("DownloadHandler returned null!");
				mRequestDetails = "Details: DownloadHandler returned null!";
				mRequest = 0;
				yield break;
			}

			Logger.Log("Downloaded FB picture size " + i_size.ToString());
			//Add to texture dictionary
			mFBData.AddTexture(i_size, texture);
			// Only a successful download decrements. The error paths above zero the counter so the
			// wait loop exits and the error check fires.
			mRequest--;
		}
	}
	#endregion

	#region Friends
	public FacebookFriend GetFriendWithFBID(string i_id) {
		// Returns null for an unknown ID. mFBData must already be loaded.
		if (mFBData.Friends.ContainsKey(i_id)) {
			return mFBData.Friends[i_id];
		}
		return null;
	}

	//Add friends from level completed
	public void AddFriendsWithMaxLevel(Dictionary<string,List<string>> i_data) {
		// Loads or creates data on demand so level results can be recorded even before Parse runs.
		if (mFBData == null) {
			mFBData = LoadFBData(FACEBOOK_DATA_FILENAME);
			if (mFBData == null) {
				mFBData = new FacebookData();
			}
		}
		//Check for new friends, if found update current friend list
		if (mFBData.AddFriendsWithMaxLevel(i_data)) {
			// New IDs were added with no name or picture, so the full friends list is fetched to
			// fill them in.
			GetFriendsList(PictureSize.large);
		}
	}

	//Get friends
	public void GetFriendsList (PictureSize i_size) {
		if (!FBConnectionTests()) {
			Logger.Log("Unable to get FB profile - failure of FB connection test", 2, LogTag.Default);
			LoginFail();
			return;
		}

		//Get Friends from the FB API
		string queryName = "/" + FB.AccessToken.CurrentAccessToken.UserId +  "?fields=friends.limit(1000).fields(id,first_name,picture.type(" + i_size.ToString() + "))";
		FB.FB.API(queryName, FB.HttpMethod.GET, (FB.IGraphResult result) => ConfirmFriendsList(result, i_size));
	}

	private void ConfirmFriendsList (FB.IGraphResult i_result, PictureSize i_size) {
		string details = string.Empty;
		if (!GraphResultsOK("Friends List", i_result, ref details))
		{
			Logger.Log(details, 1, LogTag.Server);
			LoginFail();
			return;
		}
		//Get info from the graph result and check for errors
		IDictionary<string, object> dict = i_result.ResultDictionary;
		if (dict != null && dict.Count > 0)
		{
			// The casts assume the Graph response shape friends.data[].picture.data.url; a missing
			// key or different type throws here.
			Dictionary<string, object> friendList = (Dictionary<string, object>)dict["friends"];
			List<object> friendData = (List<object>)friendList["data"];
			for(int i = 0; i < friendData.Count; i++) {
				Dictionary<string, object> curFriend = (Dictionary<string, object>)friendData[i];

				//Get Id and UserName
				string id = curFriend["id"] as string;
				string userName = curFriend["first_name"] as string;
				
				//Get Picture URL
				Dictionary<string, object> pictureData = (Dictionary<string, object>)curFriend["picture"];
				Dictionary<string, object> urlData = (Dictionary<string, object>)pictureData["data"];
				string curUrl = urlData["url"] as string;
				
				//Add friend info
				FacebookFriend friend = new FacebookFriend(id, userName);
				friend.AddUrl(i_size, curUrl);
				// Merges into the cache by account ID, so existing entries keep scores and levels
				// and only get a new name or URL.
				mFBData.AddFriend(friend);
			}
			// Restarts the 3-day refresh window, then fetches avatars for friends that have a URL.
			mFBData.UpdateTime();
			StartCoroutine(DownloadAllFriendsAvatars (PictureSize.large));		
		} else {
			LoginFail();
		}
	}

	public IEnumerator DownloadAllFriendsAvatars(PictureSize i_size) {
		if (mFBData.Friends.Count == 0) {
			yield break;
		}

		System.Action downloadAction = null;
	 	// Iterates over a copy so the friends dictionary can change during the yields without
	 	// breaking the enumeration. Downloads run one after another.
	 	foreach(KeyValuePair<string, FacebookFriend> friend in new List<KeyValuePair<string, FacebookFriend>>(mFBData.Friends)) {
			if (!string.IsNullOrEmpty(friend.Value.GetUrl(i_size))) {
				yield return StartCoroutine(DownloadFriendImageFromUrl(friend.Value, i_size, downloadAction));
			}
		}
		//Download friends for level before saving, 
		if (downloadAction != null) {
			downloadAction();
		}

		// Saves once after all downloads, including friends whose download failed and so have no
		// image.
		SaveFBDataAsBinary(FACEBOOK_DATA_FILENAME);
	}

	//Coroutine to download FB profile icon
	private IEnumerator DownloadFriendImageFromUrl(FacebookFriend i_friend, PictureSize i_size, System.Action onComplete = null)
	{
		// Skips a size that already has bytes. Bytes set to null by CompareValues count as missing
		// and are fetched again.
		if (i_friend.ProfileImagesBytes.ContainsKey(i_size.ToString()) && i_friend.ProfileImagesBytes[i_size.ToString()] != null) {
			yield break;
		}
		using (var request = new WWW(i_friend.GetUrl(i_size))) {
			
			while (!request.isDone) {
				yield return null;
			}

			if (!string.IsNullOrEmpty(request.error)) {
				yield break;
			}
			
			var texture = request.texture;
			if (texture == null) {
				yield break;
			}
			
			//Add to texture dictionary
			i_friend.AddTexture(i_size, texture);
		}
		// Reached only after a successful download or when the image was already cached; error
		// paths leave without calling onComplete.
		if (onComplete != null) {
			onComplete();
		}
	}

	//Get FB friends advanced beyond the requested level
	public FacebookFriend[] GetFriendsAtHighLevel(int i_level) {
		if (mFBData == null) {
			// Returns null rather than an empty array when no data is loaded.
			return null;
		}
		return mFBData.GetFriendsWithMaxLevel(i_level);
	}

	//Get Stored texturebytes
	public Texture2D GetProfilePictureBySize(PictureSize i_size) {
		if (mFBData == null) {
			Logger.Log("Facebook Data is null.");
			return null;
		}

		if (!mFBData.AvatarImagesBytes.ContainsKey(i_size.ToString())) {
			Logger.Log("FB data doesnt contain key: " + i_size.ToString());
			return null;
		}
		
		// LoadImage replaces the placeholder size with the stored image's real size. Its result is
		// not checked here.
		var texture = new Texture2D(200, 200); //Size can be anything for LoadImage to work
		texture.LoadImage(mFBData.AvatarImagesBytes[i_size.ToString()]); //Load binary data from FBImageTextures into texture
		return texture;
	}
	
	#endregion
	#region FBAppSendRequest

	//Send FB user requests
	public void InviteFriend()
	{
		// Request to Invite by FB Friend Request Dialogue
		FB.FB.AppRequest ("Play Match-O",
		                  null,
		                  null,
		                  null,
		                  null,
		                  null,
		                  null,
		                  FriendRequestCallback);
	}
	
	#endregion

	#region Utilities	
	
	/// <summary>
	/// True only when the SDK reports a login and NetworkTest's connection check passes.
	/// </summary>
	private bool FBConnectionTests()
	{
		//Early out if we arent logged in or have insufficient connection
		if (!FB.FB.IsLoggedIn || !NetworkTest.ConnectionTest())
		{
			return false;
		}
		return true;
	}
	
	private bool HasPermission(string permission)
	{
		// Linear search of the current token's granted permissions. It needs a logged-in token.
		foreach (string s in FB.AccessToken.CurrentAccessToken.Permissions)
			if (s == permission)
				return true;
		return false;
	}
	
	/// <summary>
	/// The checks run in a fixed order (error text, cancellation, login state), and the first
	/// failing check sets o_details to the label plus its reason.
	/// </summary>
	private bool GraphResultsOK (string i_details, FB.IGraphResult i_result, ref string o_details)
	{
		//Check for network errors and return with details
		if (!string.IsNullOrEmpty(i_result.Error))
		{
			o_details = i_details + " - Null/Empty - " + i_result.Error;
			return false;
		}
		if (i_result.Cancelled)
		{
			o_details = i_details + " - Cancelled - " + i_result.Error;
			return false;
		}
		if (!FB.FB.IsLoggedIn)
		{
			Logger.Log("Error with FB PIC URL - No login");
			o_details = i_details + " - No login - " + i_result.Error;
			return false;
		}
		return true;
	}
	
	//Handle Request Response
	private void FriendRequestCallback(FB.IAppRequestResult result)
	{
		// Only logs the outcome: the raw result on success, otherwise the error.
		if (result.Error == null)
		{
			Logger.Log(result.RawResult);
		}
		else
		{
			Logger.Log(result.Error);
		}
	}
	#endregion
}
