/*
 * Registers the CameraController children of its GameObject by name and provides lookups,
 * positioning and conversions between screen, viewport, world, canvas and camera-local space.
 * Initialize must run first: it fills the name table, assigns the flagged cameras to the UI and
 * alert canvases, sets orthographic sizes and places the "Game" and "Alert" cameras, which must
 * both exist. Most name-based calls return null or Vector3.zero for an unknown name, but
 * MoveCameraTo, ResetCamera and GetCameraTransform index directly and throw.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour 
{
	private static CameraManager _instance;
	private Dictionary<string, CameraController> mCameras = new Dictionary<string, CameraController>();
	private Dictionary<CBType, CameraBehavior> mBehaviors = new Dictionary<CBType, CameraBehavior>();

    public float DesiredWorldWidth = 12f;   //By default we want the horizontal axis of the mapped area to be the x range of [-6, 6]
    /// <summary>
    /// Half-height of the view from the desired width: if Utils.ScreenRatio() returns 1.5, the size
    /// is 12 * 0.5 / 1.5 = 4.
    /// </summary>
    public float OrthographicViewSize { get { return DesiredWorldWidth * 0.5f / Utils.ScreenRatio(); } }
    /// <summary>
    /// Depth used when the Vector2 overload of MoveCameraTo is given only x and y.
    /// </summary>
    public static float CameraZ = -3;

    public bool IsOrthographic = true;

	/// <summary>
	/// Uses the component on "Cameras", or creates that object with a new component; a newly
	/// created one has no child cameras to register.
	/// </summary>
	public static CameraManager Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject cams = GameObject.Find("Cameras");
				if(cams)
				{
					_instance = cams.GetComponent<CameraManager>();
				}
				else
				{
					cams = new GameObject("Cameras");
					_instance = cams.AddComponent<CameraManager>();
				}
			}
			return _instance;
		}
	}
	
	public void Initialize()
	{	
		CameraController[] controllers = gameObject.GetComponentsInChildren<CameraController>();
		for(int i = 0; i < controllers.Length; ++i)
		{
			// A duplicate name stops Initialize entirely, so orthographic setup, the refresh and
			// default positions are skipped as well.
			if(mCameras.ContainsKey(controllers[i].Name))
			{
				Logger.Log("Error - You cannot have two cameras with the same name: " + controllers[i].Name, LogType.Error);
				return;
			}
			mCameras.Add(controllers[i].Name, controllers[i]);
            if (controllers[i].UICamera)
            {
                SceneManager.Instance.UIParent.GetComponent<Canvas>().worldCamera = controllers[i].Cam;
            }
            if (controllers[i].AlertCamera)
            {
                SceneManager.Instance.AlertParent.GetComponent<Canvas>().worldCamera = controllers[i].Cam;
            }
		}

        foreach (CameraController cc in mCameras.Values)
        {
            // Every registered camera gets the same size; with IsOrthographic false, the cameras
            // keep their own settings.
            if (IsOrthographic)
            {
                cc.Cam.orthographic = true;

                cc.Cam.orthographicSize = OrthographicViewSize;
                Logger.Log("Setting Orthographic View size of camera " + cc.Name + " to " + OrthographicViewSize);
            }
        }

        ForceRefresh();
		AttachDefaultBehaviors();
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void Reset()
	{
	}

	private void AttachDefaultBehaviors()
	{
        // Requires cameras named "Game" and "Alert"; GetCameraObject returns null for a missing
        // one.
        GetCameraObject("Game").transform.position = new Vector3(0.0f, 0.0f, -3f);
        GetCameraObject("Alert").transform.position = new Vector3(0.0f, 0.0f, -3f);
	}

	/// <summary>
	/// Returns null when the camera or behaviour type is unknown or the camera already has that
	/// behaviour; otherwise the controller adds it with the given priority.
	/// </summary>
	public CameraBehavior AttachBehavior(CBType behavior, string camera, int priority)
	{
		if(!mCameras.ContainsKey(camera) || !mBehaviors.ContainsKey(behavior))
		{
			return null;
		}
		if(mCameras[camera].ContainsBehavior(behavior))
		{
			return null;
		}
		return mCameras[camera].AddBehavior(behavior,priority);
	}

	public void RemoveBehavior(CBType behavior, string camera)
	{
		if(!mCameras.ContainsKey(camera) || !mBehaviors.ContainsKey(behavior))
		{
			return;
		}
		if(!mCameras[camera].ContainsBehavior(behavior))
		{
			return;
		}
		mCameras[camera].RemoveBehavior(behavior);
	}

	public Camera GetCamera(string s)
	{
		if(mCameras.ContainsKey(s))
		{
			return mCameras[s].Cam;
		}
		return null;
	}

	public CameraController GetCameraController(string s)
	{
		if(mCameras.ContainsKey(s))
		{
			return mCameras[s];
		}
		return null;		
	}

	public GameObject GetCameraObject(string s)
	{
		if(mCameras.ContainsKey(s))
		{
			return mCameras[s].Obj;
		}
		return null;	
	}
	
	private void ForceRefresh()
	{ //this fixes a rendering bug(?) where the UI would not be showing immediately upon startup
		mCameras["Game"].Cam.enabled=false;
		mCameras["Game"].Cam.enabled=true;
	}

	public void MoveCameraTo(string cam, Vector2 pos)
	{
		MoveCameraTo(cam,new Vector3(pos.x,pos.y,CameraZ));
	}

	public void MoveCameraTo(string cam, Vector3 pos)
	{
		Logger.Log("Manually Moving Camera: " + cam + " to " + pos);
		mCameras[cam].Cam.transform.position = pos;
	}
	
	/// <summary>
	/// Uses the same position as the defaults set in Initialize.
	/// </summary>
	public void ResetCamera(string cam)
	{
		mCameras[cam].Cam.transform.position = new Vector3(0.0f, 0.0f, -3f);
	}

	public Vector3 ScreenToWorldPos(Vector2 pos, string cam = "Game")
	{
		if(!mCameras.ContainsKey(cam))
		{
            Logger.Log("Screen to World Pos Error - Camera Does Not Exist!", LogType.Error);
			return Vector3.zero;
		}
		return mCameras[cam].Cam.ScreenToWorldPoint(pos);
	}
    //Gross duplicated function, but looks like there isn't another way to do it
    public Vector3 ScreenToWorldDir(Vector2 dir, string cam)
    {
        if (!mCameras.ContainsKey(cam))
        {
            Logger.Log("Screen to World Pos Error - Camera Does Not Exist!", LogType.Error);
            return Vector3.zero;
        }
        
        // Converts both the screen origin and the offset point and subtracts them, so the camera's
        // position cancels out and only the scaled direction is left.
        Vector3 origin = mCameras[cam].Cam.ScreenToWorldPoint(Vector2.zero);
        Vector3 test = mCameras[cam].Cam.ScreenToWorldPoint(dir);
        Vector3 difference = test - origin;
        return difference;
    }

	public Vector3 ViewToWorldPos(Vector2 pos, string cam)
	{
		if(!mCameras.ContainsKey(cam))
		{
            Logger.Log("View to World Pos Error - Camera Does Not Exist!", LogType.Error);
			return Vector3.zero;
		}
		return mCameras[cam].Cam.ViewportToWorldPoint(pos);
	}

    /// <summary>
    /// Pixel position to canvas coordinates centred on the middle: with a screen 1920 wide and a
    /// canvas 1080 wide, x = 1440 gives (0.75 - 0.5) * 1080 = 270.
    /// </summary>
    public Vector2 ConvertPositionFromTouchSpaceToCanvasSpace(Vector2 pos)
    {
        RectTransform rect = SceneManager.Instance.UIParent.GetComponent<RectTransform>();
        return new Vector2((pos.x / Screen.width - 0.5f) * rect.rect.width, (pos.y / Screen.height - 0.5f) * rect.rect.height);
    }

    /// <summary>
    /// An offset does not depend on the origin, so the -0.5 centring is left out: x = 192 on 1920
    /// pixels with a 1080-wide canvas gives 108.
    /// </summary>
    public Vector2 ConvertVectorFromTouchSpaceToCanvasSpace(Vector2 vec)
    {
        RectTransform rect = SceneManager.Instance.UIParent.GetComponent<RectTransform>();
        return new Vector2((vec.x / Screen.width) * rect.rect.width, (vec.y / Screen.height) * rect.rect.height);
    }

	public Vector3 FromWorldToCamera(Vector3 pos,string cam)
	{
		if(!mCameras.ContainsKey(cam))
		{
            Logger.Log("World To Camera Pos Error - Camera Does Not Exist!", LogType.Error);
			return Vector3.zero;
		}
		// Camera-local coordinates from the transform alone; projection and size play no part.
		return mCameras[cam].Cam.transform.InverseTransformPoint(pos);
	}

	public Vector3 FromWorldToView(Vector3 pos,string cam)
	{
		if(!mCameras.ContainsKey(cam))
		{
            Logger.Log("World To Camera View Pos Error - Camera Does Not Exist!", LogType.Error);
			return Vector3.zero;
		}
		return mCameras[cam].Cam.WorldToViewportPoint(pos);
	}
	
	/// <summary>
	/// Keeps the point's offset relative to the source camera's transform and applies it from the
	/// destination camera's transform.
	/// </summary>
	public Vector3 FromCameraToCamera(Vector3 pos, string source, string dest)
	{
		if(!mCameras.ContainsKey(source)||!mCameras.ContainsKey(dest))
		{
            Logger.Log("World To Camera Pos Error - Camera Does Not Exist!", LogType.Error);
			return Vector3.zero;
		}
		return mCameras[dest].Cam.transform.TransformPoint(mCameras[source].Cam.transform.InverseTransformPoint(pos));
	}
	
	public Vector3 FromCameraToCamera(Vector3 pos,Camera source,Camera dest)
	{
		// Projection-based: the point keeps its viewport position, and its depth from the source
		// camera becomes the depth from the destination camera.
		Vector3 view = source.WorldToViewportPoint(pos);
		Vector3 newPos = dest.ViewportToWorldPoint(view);
        return newPos;
	}

	public Transform GetCameraTransform(string cam)
	{
		// No name check, so an unknown camera throws KeyNotFoundException.
		return mCameras[cam].Cam.transform;
	}
}
