// Stand-in for iTweenPath (the path component of iTween's visual path editor): a named list of nodes. Each enabled
// path registers under its name (any case), so that the static GetPath(name) finds the live paths; GetPath() gives a
// path's own nodes.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	/// <summary>The enabled paths, by lower-case name.</summary>
	private static readonly Dictionary<string, iTweenPath> sPaths = new Dictionary<string, iTweenPath>();

	public string pathName = "";

	public List<Vector3> nodes = new List<Vector3>() { Vector3.zero, Vector3.zero };

	private void OnEnable()
	{
		string key = pathName.ToLower();
		if (!sPaths.ContainsKey(key))
		{
			sPaths.Add(key, this);
		}
	}

	private void OnDisable()
	{
		string key = pathName.ToLower();
		iTweenPath path;
		if (sPaths.TryGetValue(key, out path) && ReferenceEquals(path, this))
		{
			sPaths.Remove(key);
		}
	}

	/// <summary>The nodes of this path.</summary>
	public Vector3[] GetPath()
	{
		return nodes.ToArray();
	}

	/// <summary>The nodes of the enabled path of that name (any case), or null if there is none.</summary>
	public static Vector3[] GetPath(string requestedName)
	{
		requestedName = requestedName.ToLower();
		iTweenPath path;
		if (sPaths.TryGetValue(requestedName, out path))
		{
			return path.nodes.ToArray();
		}
		Debug.Log("No path with that name (" + requestedName + ") exists! Are you sure you wrote it correctly?");
		return null;
	}
}
