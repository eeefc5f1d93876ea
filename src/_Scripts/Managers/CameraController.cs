using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A camera of the game under the "Cameras" object, known to the CameraManager by its name.  It says whether it renders
/// the UI or the alert canvas, and keeps the behaviours attached to it.
/// </summary>
public class CameraController : MonoBehaviour
{
	public string Name;					// The name the CameraManager knows the camera by.
	public bool UICamera;				// Whether this camera renders the UI canvas.
	public bool AlertCamera;			// Whether this camera renders the alert canvas.

	private Dictionary<CBType, CameraBehavior> mBehaviors = new Dictionary<CBType, CameraBehavior>();	// The attached behaviours.

	/// <summary>
	/// The camera.
	/// </summary>
	public Camera Cam
	{
		get { return GetComponent<Camera>(); }
	}

	/// <summary>
	/// The camera's object.
	/// </summary>
	public GameObject Obj
	{
		get { return gameObject; }
	}

	/// <summary>
	/// Whether a behaviour of a kind is attached.
	/// </summary>
	public bool ContainsBehavior(CBType type)
	{
		return mBehaviors.ContainsKey(type);
	}

	/// <summary>
	/// Attaches a behaviour of a kind.
	/// </summary>
	/// <param name="type">The kind of behaviour.</param>
	/// <param name="priority">Its priority among the camera's behaviours.</param>
	public CameraBehavior AddBehavior(CBType type, int priority)
	{
		CameraBehavior behavior = new CameraBehavior(type, priority);
		mBehaviors.Add(type, behavior);
		return behavior;
	}

	/// <summary>
	/// Removes the behaviour of a kind.
	/// </summary>
	public void RemoveBehavior(CBType type)
	{
		mBehaviors.Remove(type);
	}
}
