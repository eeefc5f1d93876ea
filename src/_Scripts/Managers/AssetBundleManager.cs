/*
 * Downloads asset bundles by URL one at a time, keeps the loaded bundles, and serves assets or
 * loads scene assets from them. Public entry points turn an asset name into a pack path through
 * the AssetsData tables that Parse loads, so Parse must run before any name lookup. They then call
 * BeginOrQueueDownload, which records callbacks per URL and either starts the DownloadAssetBundle
 * coroutine or queues the URL. Update starts the next queued URL whenever nothing is downloading,
 * watches for stalled progress and drives the load screen. A finished download runs the success
 * callbacks stored for its URL; an error or timeout runs the failure callbacks instead, and both
 * clear that URL's entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleManager : MonoBehaviour
{
	private static AssetBundleManager _instance;
	public AssetBundleManager()
	{
		dictAssetBundleRefs = new Dictionary<string, AssetBundle>();
	}

	/// <summary>
	/// Loaded bundles keyed by full URL (Globals.AssetURL plus a PackToPath value); GetAssetBundle
	/// looks them up with the same key form.
	/// </summary>
	private Dictionary<string, AssetBundle> dictAssetBundleRefs;
	/// <summary>
	/// True while a DownloadAssetBundle coroutine is active; it blocks both queue draining in
	/// Update and direct starts in BeginOrQueueDownload.
	/// </summary>
	private bool mDownloading = false;
	private LoadingController mLoadScreen;
	/// <summary>
	/// The request in flight; DownloadAssetBundle compares against it after yielding to tell
	/// whether it was replaced, and UpdateProgressBar reads its progress.
	/// </summary>
	private WWW www;
	private AssetBundleRequest mBundleRequest;
	private AssetsData mAssets;
	/// <summary>
	/// URL being timed; the timeout runs its failure callbacks, and BeginOrQueueDownload will not
	/// queue it again.
	/// </summary>
	private string mCurrentURL;
	private Action mBatchSuccessCallback;
	private BundleStatus mBatchStatus;
	/// <summary>
	/// Bundles of a batch still outstanding; CompletedBundleOfBatch ends the batch when it reaches
	/// zero.
	/// </summary>
	private int mBatchNumber;
	private bool mDownloadingBatch;
	private bool mInitialized;

	private float mTimeout;
	private bool mTimeoutEngaged;
	private float mProgress;
	private Action mFailAction;
	private Queue<string> mLoadQueue = new Queue<string>();
	/// <summary>
	/// Each QueueCallbacks call adds one entry, possibly null, to both dictionaries, so a URL's
	/// success and failure lists grow together.
	/// </summary>
	private Dictionary<string, List<Action>> mFailedCallBacks = new Dictionary<string, List<Action>>();
	private Dictionary<string, List<Action>> mSuccessCallBacks = new Dictionary<string, List<Action>>();
	
	private List<string> mBatchNameList = new List<string>();
	public AssetsData Assets
	{
		get
		{
			return mAssets;
		}
	}
	
	public BundleStatus BatchStatus
	{
		get
		{
			return mBatchStatus;
		}
	}
	
	public bool Initialized
	{
		get
		{
			return mInitialized;
		}
	}

	/// <summary>
	/// Looks up the component on the GameObject named "Main" once and caches it; logs and returns
	/// null when that object is missing.
	/// </summary>
	public static AssetBundleManager Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject main=GameObject.Find("Main");
				if(main==null)
				{
					Logger.Log("ERROR! Could not find the main object while initializing assetbundlemanager!!",LogType.Error);
					return null;
				}
				_instance = GameObject.Find("Main").GetComponent<AssetBundleManager>();
			}
			return _instance;
		}
	}
	
	// Use this for initialization
	public void Parse()
	{
		mAssets = DataManager.Instance.GetData<AssetsData>(DataType.Assets, "x");
		// Logs an error when the source is Resources or the enum's zero value, but the loaded
		// tables are still kept and used.
		if(mAssets.Source == DataSource.Resources || mAssets.Source == 0)
		{
			Logger.Log("Asset Bundle Manager parse Failed!",LogType.Error,LogTag.AssetBundles);
		}
	}
	// Update is called once per frame
	void Update ()
	{
		// A slow download that keeps moving never times out; for example, progress stuck at 0.4
		// from one frame until more than 8 seconds later fires the timeout.
		if(mTimeoutEngaged)
		{
			mTimeout+=Time.deltaTime;
			if(www!=null)
			{
				if(mProgress!= www.progress)
				{
					mProgress = www.progress;
					mTimeout=0;
				}
				if(mTimeout>8f)
				{
					Logger.Log("TIMEOUT TIMEOUT",LogType.Log,LogTag.AssetBundles);
					// Clearing the flags lets the next queued URL start on a later frame, while
					// RunFailures removes this URL's callbacks.
					mTimeoutEngaged=false;
					mDownloading=false;
					RunFailures(mCurrentURL);
					Signal.Send(SigType.AssetBundleTimeout);
				}
			}
		}
		// Starts at most one queued URL per frame, and only while ServerManager reports nothing in
		// progress.
		if(!mDownloading && mLoadQueue.Count>0 && !ServerManager.Instance.InProgress)
		{
			string url = mLoadQueue.Dequeue();
			mDownloading=true;
			StartCoroutine(DownloadAssetBundle(url));
		}
		if(mLoadScreen!=null)
		{
		    UpdateProgressBar();
		}
	}
		
	
	/// <summary>
	/// Shows download progress while a WWW exists, otherwise the progress of an async scene asset
	/// load; with neither, the screen is left as it is.
	/// </summary>
	private void UpdateProgressBar()
	{
		if(www!=null)
		{
			mLoadScreen.SetText("LOADING");
			mLoadScreen.Progress(www.progress);
		}
		else if(mBundleRequest!=null)
		{
			mLoadScreen.SetText("UNPACKING");
			mLoadScreen.Progress(mBundleRequest.progress);
		}
	}
	
	private void BeginOrQueueDownload(string url,Action onComplete=null, Action onFail=null)
	{
		if(url==null)
		{
			Logger.Log("ERROR!! WHOA! DownloadAssetBundle is getting a null string for the URL field!!",LogType.Error,LogTag.AssetBundles);
			return;
		}
		Logger.Log("Downloading Asset Bundle: "+url,LogType.Log,LogTag.AssetBundles);
		// Callbacks are stored before the loaded, queued or started cases split, so a queued URL
		// still has them run when its own download ends.
		QueueCallbacks(url,onComplete,onFail);
		if(dictAssetBundleRefs.ContainsKey(url))
		{
			Logger.Log("Warning! DownloadAssetBundle was called on an AssetBundle that already exists!",LogType.Warning,LogTag.AssetBundles);
			// Runs every callback pending for this URL at once, including those left by earlier
			// callers.
			RunSuccesses(url);//already here, call the callback
			return;
		}
		if(mDownloading || ServerManager.Instance.InProgress)//enqueue request
		{
			Logger.Log("enque request",LogType.Log,LogTag.AssetBundles);
			// A repeat request for a queued or in-flight URL only adds callbacks; the one download
			// serves all of them.
			if(!mLoadQueue.Contains(url) && mCurrentURL!=url)
			{
				mLoadQueue.Enqueue(url);
			}
			return;
		}
		mDownloading=true;
		StartCoroutine(DownloadAssetBundle(url));
	}
	
	private IEnumerator DownloadAssetBundle(string url)
	{//starts download
		// Arms the timer only when it is idle, so mCurrentURL keeps naming the download being
		// timed.
		if(!mTimeoutEngaged)
		{
		    mTimeoutEngaged=true;
		    mTimeout=0;
		    mCurrentURL=url;
		}

		if(mLoadScreen==null)
		{// if a load screen isn't present for a bundle that isn't already cached, players are gonna see a flash
			mLoadScreen = (LoadingController)DialogManager.Instance.GetDialog("LoadScreenDialog");
			if(mLoadScreen==null)
			{
				Logger.Log("Warning! LoadScreen aught to be present for a load!",LogType.Warning,LogTag.AssetBundles);
			}
		}
		// LoadFromCacheOrDownload needs Unity's cache system, so the coroutine waits frames until
		// it reports ready.
		while(!Caching.ready)
				yield return null;
		Logger.Log("waiting on www fetch for: "+url,LogType.Log,LogTag.AssetBundles);
		WWW request = WWW.LoadFromCacheOrDownload(url,0);
		www = request;
		yield return request;
		// Another download replaced www while this one waited, so this stale request is disposed
		// and ends without touching shared state or callbacks.
		if(www!=request)
		{
			request.Dispose();
			yield break;
		}
		Logger.Log("www finished for "+url,LogType.Log,LogTag.AssetBundles);
		mTimeoutEngaged=false;
		if(www==null || !string.IsNullOrEmpty(www.error) )
		{
			Logger.Log ("WWW error during "+url+" download: "+((www==null)?"null":www.error),LogType.Error,LogTag.AssetBundles);
			// Clears the download flags so the queue can continue, then runs this URL's failure
			// callbacks.
			ShutItDown(url);
			yield break;
		}
		dictAssetBundleRefs.Add(url, www.assetBundle);
        // Marks the URL as downloaded; the same call with false is the check that lets PreLoadPack
        // and scene loads skip the network test.
        SaveUtils.DownloadedAssetBundle(url,true);
		www.Dispose();
		www = null;
		mDownloading=false;

		mLoadScreen=null;
		mCurrentURL = string.Empty;
		// Callbacks run last, after all state is reset, so a callback can start another download
		// straight away.
		RunSuccesses(url);
	}
	
	void QueueCallbacks(string url,Action onComplete, Action onFail)
	{
		if(!mSuccessCallBacks.ContainsKey(url))
		{
			mSuccessCallBacks.Add(url,new List<Action>());
		}
		if(!mFailedCallBacks.ContainsKey(url))
		{
			mFailedCallBacks.Add(url,new List<Action>());
		}
		mSuccessCallBacks[url].Add (onComplete);
		mFailedCallBacks[url].Add (onFail);
	}
	
	void RunSuccesses(string url)
	{
		if(!mSuccessCallBacks.ContainsKey(url))
		{
			return;
		}
		// Count is read on each pass, and null entries from callers without a callback are
		// skipped.
		for(int x=0;x<mSuccessCallBacks[url].Count;x++)
		{
			if(mSuccessCallBacks[url][x]!=null)
			{
				mSuccessCallBacks[url][x].Invoke();
			}
		}
		// Dropping both lists means the failure callbacks of the same requests never run.
		mSuccessCallBacks.Remove (url);
		mFailedCallBacks.Remove (url);
	}
	
	void RunFailures(string url)
	{
		if(!mFailedCallBacks.ContainsKey(url))
		{
			return;
		}
		for(int x=0;x<mFailedCallBacks[url].Count;x++)
		{
			if(mFailedCallBacks[url][x]!=null)
			{
				mFailedCallBacks[url][x].Invoke();
			}
		}
		mSuccessCallBacks.Remove (url);
		mFailedCallBacks.Remove (url);
	}
	
	private AssetBundle GetAssetBundle(string url)
	{
		if(dictAssetBundleRefs.ContainsKey(url))
			return dictAssetBundleRefs[url];
		return null;
	}
	
	/// <summary>
	/// Names are matched in lower case, so "Hero" is looked up as "hero"; both the asset-to-pack
	/// and pack-to-path entries must exist.
	/// </summary>
	private bool ValidateAsset(string assetName)
	{
		string lowname = assetName.ToLower();
		if(!(mAssets.AssetToPack.ContainsKey(lowname)))
		{
			Logger.Log("Error! "+assetName+" does not exist in the asset bundles!",LogType.Warning,LogTag.AssetBundles);
			return false;
		}
		return ValidatePack(mAssets.AssetToPack[lowname]);
	}
	
	private bool ValidatePack(string packName)
	{
		if(!mAssets.PackToPath.ContainsKey(packName))
		{
			Logger.Log("Error! "+packName+" pack does not exist!",LogType.Warning,LogTag.AssetBundles);
			return false;
		}
		return true;
	}
	
	public void SetLoadScreen(LoadingController controller)
	{
		mLoadScreen = controller;
	}
			
	public bool AssetExists(string name)
	{
		return ValidateAsset(name);
	}

	/// <summary>
	/// For failures before any download exists: runs only the one given callback.
	/// </summary>
	private void ShutItDown(Action onFail = null)
	{
		mDownloading=false;
		mDownloadingBatch=false;
		if(onFail!=null)
		{
			onFail();
		}
	}

	/// <summary>
	/// For a failed download: runs every failure callback registered for the URL.
	/// </summary>
	private void ShutItDown(string url)
	{
		mDownloading=false;
		mDownloadingBatch=false;
		RunFailures(url);
	}
	
	/// <summary>
	/// Works only once the pack is loaded through PreLoadAsset or PreLoadPack. The bundle key uses
	/// the pack's path, but the asset path inside the bundle uses the pack name: pack "chars" and
	/// name "Hero" give "assets/assetbundles/chars/hero".
	/// </summary>
	public T GetPreloadedAsset<T>(string name)where T : UnityEngine.Object
	{
		if(!ValidateAsset(name))
			return null;//no error check, validateasset does that
		string path = mAssets.PackToPath[mAssets.AssetToPack[name.ToLower()]];
		AssetBundle bundle = GetAssetBundle(Globals.AssetURL+path);
		if(!bundle)
		{
			Logger.Log("Error! "+path+" pack was not loaded!!",LogType.Error,LogTag.AssetBundles);
			return null;
		}
		T asset = bundle.LoadAsset<T>("assets/assetbundles/"+mAssets.AssetToPack[name.ToLower()]+"/"+name.ToLower());
		if(asset==null)
		{
			Logger.Log("Error! Could not load asset "+ name+" properly!!",LogType.Error,LogTag.AssetBundles);
		}
		return asset;
	}
	
	public void PreLoadAsset(string name, Action onComplete = null, Action onFail = null)
	{
		Logger.Log("Preload asset",LogType.Log,LogTag.AssetBundles);

		if(!ValidateAsset(name))
		{
			Logger.Log("The PreLoadAsset "+name+" failed validate name",LogType.Warning,LogTag.AssetBundles);

			if(onFail!=null)
				onFail();
			return;
		}
		string lname = name.ToLower();
		string path = mAssets.PackToPath[mAssets.AssetToPack[lname]];
		PreLoadPack(path,onComplete,onFail);
	}
	
	/// <summary>
	/// Takes a PackToPath value, not a pack name. Downloads only if the bundle was downloaded
	/// before or the connection test passes; otherwise fails at once. If it is already loaded,
	/// onComplete runs synchronously.
	/// </summary>
	public void PreLoadPack(string pack,Action onComplete = null, Action onFail = null)
	{
		AssetBundle bundle = GetAssetBundle(Globals.AssetURL+pack);
		if(!bundle)
		{
			Logger.Log("starting internet test -- "+pack,LogType.Log,LogTag.AssetBundles);
			if(SaveUtils.DownloadedAssetBundle(Globals.AssetURL+pack,false) || NetworkTest.ConnectionTest(null,null))
			{
				BeginOrQueueDownload(Globals.AssetURL+pack,onComplete,onFail);
			}
			else
			{
				if(onFail!=null)
					onFail();
			}
		}
		else
		{
			Logger.Log("The Assetbundle "+pack+" already preloaded",LogType.Log,LogTag.FileLoading);
			if(onComplete!=null)
				onComplete();
		}
	}
	
	/// <summary>
	/// Returns distinct PackToPath values in first-seen order, so two assets in one pack give one
	/// entry; a single invalid name makes the whole result null.
	/// </summary>
	public List<string> PackNamesForAssets(List<string> names)
	{
		List<string> nList = new List<string>();
		for(int x =0;x<names.Count;x++)
		{
			if(!ValidateAsset(names[x]))
			{
				return null;
			}
			string lname = names[x].ToLower();
			string path = mAssets.PackToPath[mAssets.AssetToPack[lname]];
			if(!nList.Contains(path))
			{
				nList.Add(path);
			}
		}
		return nList;
	}
	
	void CompletedBundleOfBatch()
	{
		Logger.Log("Bundle finihsed",LogType.Log,LogTag.AssetBundles);

		mBatchNumber--;
		// Only the step to exactly zero ends the batch, removes the light loading dialog, disarms
		// the timeout and runs the batch callback.
		if(mBatchNumber==0)
		{
			mDownloadingBatch=false;
			Logger.Log("Batch done downloading",LogType.Log,LogTag.AssetBundles);
			DialogManager.Instance.Remove("LoadingLightDialog");
			mTimeoutEngaged=false;

			if(mBatchSuccessCallback!=null)
				mBatchSuccessCallback();
		}
	}
	
	public void DownloadAndLoadSceneAsset(string name,Action onComplete = null,Action onFail = null)
	{
		iTween.Destructor();
		Logger.Log("Load Scene asset -"+name,LogType.Log,LogTag.AssetBundles);
		if(!ValidateAsset(name))
		{
			ShutItDown(onFail);
			return;
		}
		string packpath = mAssets.PackToPath[mAssets.AssetToPack[name.ToLower()]];
		AssetBundle bundle = GetAssetBundle(Globals.AssetURL+packpath);
		if(!bundle)//start download and callbacks for success/failure, check again in async level loader to make sure for some reason it's still not there
		{
			// Goes ahead if the bundle was downloaded before or the connection test passes;
			// otherwise fails without queuing anything.
			if(!SaveUtils.DownloadedAssetBundle(Globals.AssetURL+packpath,false) && !NetworkTest.ConnectionTest(null,null))
			{
				
				Logger.Log("Failed network test",LogType.Log,LogTag.AssetBundles);
				{
					ShutItDown(onFail);
					return;
				}
			}
			Logger.Log("Starting Scene download",LogType.Log,LogTag.AssetBundles);

			// On success the bundle is looked up again and its scene asset is loaded; on failure
			// any stored entry for the URL is removed and onFail runs through ShutItDown.
			BeginOrQueueDownload(Globals.AssetURL+packpath,
								 ()=>
								{FinishedDownloadingScene (Globals.AssetURL+packpath,
									"assets/assetbundles/"+Assets.AssetToPack[name.ToLower()]+"/"
								+name.ToLower(),onComplete,onFail);},
								()=>{Logger.Log("Error! "+packpath+" scene could not be loaded!!",LogType.Error,LogTag.AssetBundles);dictAssetBundleRefs.Remove(Globals.AssetURL+packpath);
								ShutItDown(onFail);});
		}
		else
		{
			FinishedDownloadingScene(Globals.AssetURL+packpath,
			                         "assets/assetbundles/"+Assets.AssetToPack[name.ToLower()]+"/"
							+name.ToLower(),onComplete,onFail);
			
		}
	}
	
	
	
	/// <summary>
	/// Checks again for the bundle because this can run well after the download was requested.
	/// </summary>
	private void FinishedDownloadingScene(string bundlename,string path,Action onComplete, Action onFail)
	{//start async to display loader and background load
		AssetBundle bundle = GetAssetBundle(bundlename);
		if(!bundle)
		{
			if(onFail!=null)
				onFail();
			return;
		}
		
		StartCoroutine(BeginAsyncSceneLoad(bundle,path,onComplete));
	}
	
	private IEnumerator BeginAsyncSceneLoad(AssetBundle bundle,string path, Action onComplete)
	{
		// mBundleRequest is set only during the load so the progress bar can show unpacking, and
		// it is cleared before onComplete runs.
		mBundleRequest = bundle.LoadAssetAsync(path);
		yield return mBundleRequest;
		mBundleRequest=null;
		if(onComplete!=null)
			onComplete();
	}
}

[System.Serializable]
public class AssetsData : DataFile
{
	/// <summary>
	/// Lookups always use lower-cased asset names, so keys must be stored in lower case to be
	/// found; values are pack names, used as keys into PackToPath.
	/// </summary>
	public Dictionary<string, string> AssetToPack = new Dictionary<string, string>();
	public Dictionary<string, string> PackToPath = new Dictionary<string, string>();
	public Dictionary<string, string> StoreSlots = new Dictionary<string, string>();
}
