using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class SceneManager : MonoBehaviour
{
	/*
	 *  This class handles loading and unloading scenes
	 *		
	 *		UnloadAllScenes
	 *		LoadDefaultEnvironment
	 *		TransitionToScene
	 * 		UnloadScene
	 */

	[HideInInspector]
	public GameObject UIParent;
	[HideInInspector]
	public GameObject GameParent;
	[HideInInspector]
	public GameObject AlertParent;

	//this struct and queue hold scenes while we are loading another scene
	//it will wait till its done to load these scenes in order
	#region ScenesToLoad
	public struct SceneToLoad
	{
		public SceneToLoad(string n, bool centerCam, System.Action end)
		{
			name = n;
			onComplete = end;
			centerCamera = centerCam;
		}
		public string name;
		public System.Action onComplete;
		public bool centerCamera;
	}
	#endregion

	private bool mLoading;
	private bool mDownloading;
	private bool mShowingLoadScreen;
	private AsyncOperation mAsync;
	private Dictionary<string, SceneController> mScenes = new Dictionary<string, SceneController>(); 
	//queue for scenes that need to be loaded after the current one is finished
	//these sceness are loaded through the LoadScene method
	private Queue<SceneToLoad> mLoadQueue = new Queue<SceneToLoad>();

	private int mCount;
	
	private WWW www;
	private AssetBundleRequest mBundleRequest;

	private LoadScreenController mLoadScreen;

	private static SceneManager _instance;
	public static SceneManager Instance
	{
		get
		{
			if(_instance == null)
			{
				// Needs a GameObject named "Main" carrying this component; the found component is
				// cached in _instance after that.
				_instance = GameObject.Find ("Main").GetComponent<SceneManager>();
			}
			return _instance;
		}
	}

	public bool Loading
	{
		set{ mLoading = value; }
		get{ return mLoading; }
	}

	//called at the start of the game
	public bool Initialize()
	{
		mLoading = false;

			//create UI
		UIParent = GameObject.Find("UI");
		if(UIParent == null)
		{
			Logger.Log ("Could not find UI root - fixing", 1, LogTag.Default);
			UIParent = new GameObject("UI");
			Canvas canvas = UIParent.AddComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.overridePixelPerfect = true;
			canvas.planeDistance = 10;
			UnityEngine.UI.CanvasScaler scaler = UIParent.AddComponent<UnityEngine.UI.CanvasScaler>();
			scaler.uiScaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize;
			scaler.referenceResolution = new Vector2(1024,768);
			scaler.matchWidthOrHeight = 1;
			scaler.referencePixelsPerUnit = 64;
			UIParent.AddComponent<UnityEngine.UI.GraphicRaycaster>();
		}

		//create GAME
		GameParent = GameObject.Find("Game");
		if(GameParent == null)
		{
			Logger.Log ("Could not find GAME root - fixing", 1, LogTag.Default);
			GameParent = new GameObject("Game");
		}

		//create ALERTS
		AlertParent = GameObject.Find("Alert");
		if(AlertParent == null)
		{
			Logger.Log ("Could not find ALERTS root", 1, LogTag.Default);
			// Returns before ClearParentScenes, which walks all three roots and would fail without
			// AlertParent.
			return false;
		}

		// Runs only after all three roots exist, because it enumerates each root's children.
		ClearParentScenes();

		//dialogs need to know where their UI is in the heirarchy
		DialogManager.Instance.SetGetUIScaleDelegate(() => {
			// The scale is read each time the delegate runs, so later canvas scaling is picked up.
			return UIParent.GetComponent<RectTransform>().localScale.x;
		});
		DialogManager.Instance.SetDialogParents(UIParent.transform, AlertParent.transform, UIParent.transform);


		return true;
	}
	
	void Update()
	{
		//if not loading a scene and there are scenes queued up to be loaded then lets load one
		if(!mLoading && mLoadQueue.Count > 0)
		{
			// At most one queued scene starts per frame, and only while no load is in flight;
			// LoadScene sets mLoading again, so the rest wait.
			SceneToLoad scene = mLoadQueue.Dequeue();
			LoadScene(scene.name, scene.centerCamera, scene.onComplete);
		}

		if(mLoadScreen != null)
		{
			UpdateProgressBar();
		}
	}

	void UpdateProgressBar()
	{
		// Only the first active stage is shown, in the order bundle request, download, scene load.
		if(mBundleRequest != null)
		{
			mLoadScreen.SetText("UNPACKING");
			mLoadScreen.Progress(mBundleRequest.progress);
		}
		else if(www != null)
		{
			mLoadScreen.SetText("DOWNLOADING");
			mLoadScreen.Progress(www.progress);
		}
		else if(mAsync != null)
		{
			mLoadScreen.SetText("INITIALIZING");
			mLoadScreen.Progress(mAsync.progress);
		}
	}

	public void Reset()
	{
		mLoadQueue.Clear();
		mLoading = false;
	}

	public void ClearParentScenes()
	{
		// Children are gathered into a list first, so Destroy is never called from inside the
		// transform enumeration.
		List<GameObject> temp = new List<GameObject>();
		foreach(Transform t in GameParent.transform)
		{
			temp.Add(t.gameObject);
		}
		foreach(Transform t in UIParent.transform)
		{
			temp.Add(t.gameObject);
		}
		foreach(Transform t in AlertParent.transform)
		{
			temp.Add(t.gameObject);
		}
		int count = temp.Count;
		for(int i = 0; i < count; i++)
		{
			Destroy(temp[i]);
		}
	}

	public void TransitionToScenePrefab(string name, System.Action onComplete)
	{
		UnloadAllScenes ();
		LoadScenePrefab (name, onComplete);
	}
	
	public void LoadScenePrefab(string name, System.Action onComplete = null)
	{
		// Prefab loads always center the camera and neither check nor set mLoading, so they are
		// never queued.
		StartCoroutine(LoadScenePrefabAsync(name,true, onComplete));
	}
	
	private IEnumerator LoadScenePrefabAsync(string name, bool centerCam, System.Action onComplete)
	{
		string path = "Levels/" + name;
		ResourceRequest request = Resources.LoadAsync(path);
		yield return request;
		GameObject prefab = request.asset as GameObject;
		if(prefab == null)
		{
			Logger.Log ("Level Prefab " + name + " is Null.", 2, LogTag.Default);
			yield break;
		}
		GameObject scene = Instantiate(prefab, Vector3.zero,Quaternion.identity) as GameObject;
		Logger.Log ("Loaded New Prefab", 2, LogTag.Default);
		InitializeNewScene(scene,name,centerCam);

		//one load has finished and we want to run something before the scene inits
		if(onComplete != null)
		{
			// Runs after InitializeNewScene has already called the controller's Initialize.
			onComplete();
		}
	}

	//transitions from one scene to another by closing and unloading all scenes and loading a new one
	public void TransitionToScene(string name, System.Action onComplete = null)
	{
		UnloadAllScenes();
		LoadScene (name, true, onComplete);
	}
	
	//unloads all scenes we currently have loaded
	public void UnloadAllScenes()
	{
		// Names are copied first because UnloadScene removes entries from mScenes, which would
		// break enumeration of Values.
		List<string> temp = new List<string>();
		foreach(SceneController scene in mScenes.Values)
		{
			temp.Add(scene.Name);
		}
		
		int count = temp.Count;
		for(int i = 0; i < count; i++)
		{
			UnloadScene(temp[i]);
		}
	}
	
	//unloads a scene with the matching name
	public void UnloadScene(string name, System.Action onComplete = null)
	{
		if(!mScenes.ContainsKey(name))
			return;
		
		// The object must be fetched before Remove, since mScenes is the only lookup for it.
		GameObject obj = mScenes[name].GetObject();
		mScenes.Remove(name);
		Destroy(obj);
		UnityEngine.SceneManagement.SceneManager.UnloadScene(name);
	}
	
	//loads a scene from the build or from asset bundles
	public void LoadScene(string name, bool centerCamera, System.Action onComplete = null, System.Action onFail = null)
	{
		// An empty name or "-1" is refused, and onFail is called synchronously.
		if(name == string.Empty || name == "-1")
		{
			Logger.Log ("Tried to Load Empty Scene.", 2, LogTag.FileLoading);
			if(onFail != null)
			{
				onFail();
			}
			return;
		}
		
		//if loading a scene now lets queue this up for later
		if(mLoading)
		{
			// The queue entry holds only name, centerCamera and onComplete; onFail is not stored.
			mLoadQueue.Enqueue( new SceneToLoad(name,centerCamera, onComplete));
			Logger.Log ("Queue Scene " + name + " to load", 1, LogTag.FileLoading);
			return;
		}
		
		//if the scene is already loaded lets call the oncomplete method
		if(mScenes.ContainsKey(name))
		{
			Logger.Log ("The Scene " + name + " is already Loaded", 2, LogTag.FileLoading);
			
			// onComplete is called synchronously here, before LoadScene returns.
			mLoading = false;
			if(onComplete != null)
			{
				onComplete();
			}
			return;
		}
		
		// Set before the bundle checks; every failure path below resets it, or Update would never
		// dequeue another scene.
		mLoading = true;
		if(!Application.CanStreamedLevelBeLoaded(name))
		{
			string assetname = name + ".unity";
			// Bundle tables are keyed by the lower-cased file name, e.g. "Forest" is looked up as
			// "forest.unity".
			if(AssetBundleManager.Instance.Assets.AssetToPack.ContainsKey(assetname.ToLower()))
			{
				string pack = AssetBundleManager.Instance.Assets.AssetToPack[assetname.ToLower()];
				if(!AssetBundleManager.Instance.Assets.PackToPath.ContainsKey(pack))
				{
					Logger.Log ("The Scene " + name + " isnt in PackToPath", 2, LogTag.FileLoading);
					mLoading = false;
					if(onFail != null)
					{
						onFail();
					}
					return;
				}
			}
			else
			{
				Logger.Log ("The Scene " + name + " isnt in AssetToPack", 2, LogTag.FileLoading);
				mLoading = false;
				if(onFail != null)
				{
					onFail();
				}
				return;
			}
			
			// The checks above ensure both dictionary lookups inside LoadSceneFromAssetBundle find
			// their keys.
			LoadSceneFromAssetBundle(name,centerCamera, onComplete, onFail);
		}
		else
		{
			StartCoroutine(LoadSceneAsync(name,centerCamera, onComplete));
		}
	}
	
	public void LoadSceneFromAssetBundle(string name, bool centerCamera, System.Action onComplete = null, System.Action onFail = null)
	{
		mLoadError = false;
		
		string assetname = name + ".unity";
		System.Action onError = () => {
			LoadError();
			if(onFail != null)
			{
				onFail();
			}
			return;
			};


		string pack = AssetBundleManager.Instance.Assets.AssetToPack[assetname.ToLower ()];
		string path = AssetBundleManager.Instance.Assets.PackToPath[pack];
		string url = Globals.URL + path;
		
		Logger.Log ("Checking if need to download scene", 1, LogTag.Default);
		
		AssetBundleManager.Instance.DownloadAndLoadSceneAsset (assetname, () => {  
			Logger.Log ("Load scene async -- remove old if one", 1, LogTag.Default);
			Game.Instance.ManageWorldMap(false, -1);
			// The scene load starts only from the download callback; ManageWorldMap(false, -1)
			// runs first.
			StartCoroutine(LoadSceneAsync(name,centerCamera, onComplete));},
			onFail);
	}
	
	
	int mImageLoadCount = 0;
	
	bool mLoadError = false;
	void LoadError()
	{
		mLoadError = true;
	}
	
	//loads the default environment - used for any non loading scenario
	public void LoadDefaultEnvironment(bool centerCamera, System.Action onComplete)
	{
		if(!Application.CanStreamedLevelBeLoaded(Globals.DefaultEnvironment))
		{
			Logger.Log ("Critical Error! Cannot find the default scene " + Globals.DefaultEnvironment + "!!", 3, LogTag.FileLoading);
			return;
		}
		
		// Starts directly without checking mLoading, so it never waits behind the queue;
		// LoadSceneAsync still clears mLoading on completion.
		StartCoroutine(LoadSceneAsync(Globals.DefaultEnvironment,centerCamera, onComplete));
	}
	
	public void LoadDefaultMap(bool centerCamera, System.Action onComplete)
	{
		//set current area as 0 for default map
		Logger.Log ("loading the Default map", 1, LogTag.FileLoading);
		// CurrentArea is set to 0 even when the map turns out to be missing.
		Game.Instance.CurrentArea = 0;
		if(!Application.CanStreamedLevelBeLoaded(Globals.DefaultMap))
		{
			Logger.Log ("Critical Error! Cannot find the default map " + Globals.DefaultMap + "!!", 3, LogTag.FileLoading);
			return;
		}
		
		StartCoroutine(LoadSceneAsync(Globals.DefaultMap,centerCamera, onComplete));
	}
	
	//loads a scene asyc
	public IEnumerator LoadSceneAsync(string name, bool centerCamera, System.Action onComplete)
	{
		// Additive mode keeps scenes already loaded; each is removed separately through
		// UnloadScene.
		mAsync = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name,LoadSceneMode.Additive);
		
		yield return mAsync;

		Logger.Log ("Finished loading " + name + " scene. Moving on to initialization.", 1, LogTag.Default);

		// Cleared before initialization and onComplete, so a LoadScene call made from onComplete
		// starts at once instead of queuing.
		mLoading = false;
		// The loaded scene must have a root object named exactly like the scene.
		GameObject scene = GameObject.Find("/" + name);

		InitializeNewScene(scene,name,centerCamera);

		//one load has finished and we want to run something before the scene inits
		if(onComplete != null)
		{
			onComplete();
		}
	}

	void InitializeNewScene(GameObject scene,string sceneName, bool centerCamera)
	{
		// Renaming removes the "(Clone)" suffix Instantiate adds, so the object name matches the
		// mScenes key.
		scene.name = sceneName;
		
		//call controller
		SceneController sc = scene.GetComponent<SceneController>();
		// Scenes without a SceneController are neither parented nor registered, so UnloadScene
		// cannot reach them.
		if(sc == null)
		{
			Logger.Log ("The Scene " + sceneName + " does not have a Scene Controller Component.", 2, LogTag.Default);
			return;
		}
		//put it in its place
		scene.transform.position = Vector3.zero;
		
		//parent it under the "Game" object
		MoveToParent(scene);
		
		
		// If the name is already registered, the first controller stays in mScenes, but this one
		// is still initialized.
		if(!mScenes.ContainsKey(sceneName))
		{
			mScenes.Add(sceneName, sc);
		}
		sc.Initialize(scene, centerCamera);
		
	}
	
	void MoveToParent(GameObject scene)
	{
		Logger.Log ("Moving scene " + scene.name + " to parent: Game", 0, LogTag.Default);
		// worldPositionStays is false, so the zeroed position is kept as the local position under
		// Game.
		scene.transform.SetParent(GetParentObject().transform, false);
	}


	//for the alert/canvas system to that it can display widgets within the 3d scene
	public void MoveToScene(GameObject go, string scene)
	{	
		go.transform.SetParent(GameParent.transform, false);
	}

	public void MoveToSceneName(GameObject go, string scene)
	{
		if(!mScenes.ContainsKey(scene))
		{
			return;
		}

		GameObject obj = mScenes[scene].gameObject;
		// Uses the default SetParent, which keeps world position, unlike MoveToScene.
		go.transform.SetParent(obj.transform);
	}

	//returns the parent object for all active scenes
	public GameObject GetParentObject()
	{
		return GameParent;
	}

	//gets a list of all the currentGameScenes
	public List<SceneController> GetCurrentGameScenes()
	{
		List<SceneController> scenes = new List<SceneController>();
		foreach(SceneController sc in mScenes.Values)
		{
			scenes.Add (sc);
		}
		return scenes;
	}
	
	//gets a scene gameobject from its name
	public GameObject GetSceneObject(string name)
	{
		if(mScenes.ContainsKey(name) && mScenes[name] != null)
		{
			return mScenes[name].gameObject;
		}
		
		Logger.Log ("The Requested Scene " + name + " is not Active.", 2, LogTag.Default);
		return null;
	}
	//gets a scene controller from its name
	public SceneController GetSceneController(string name)
	{
		if(mScenes.ContainsKey(name) && mScenes[name] != null)
		{
			return mScenes[name];
		}
		
		Logger.Log ("The Requested Scene " + name + " is not Active.", 2, LogTag.Default);
		return null;
	}
}
