/*
 * Each frame aims this object at a point derived from the main camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class LensFlareBase_Billboard : MonoBehaviour
{
	public float yOffset = 5.0f;
	public float xScale = 1.0f;
	public List<GameObject> Objs = new List<GameObject>();
	
	void Update ()
	{
		Vector3 v3T = Camera.main.transform.position;
		float distance = v3T.x - transform.position.x;
		// xScale 1 puts the target at the object's own x; 0 keeps the camera's x; yOffset raises
		// it.
		v3T = new Vector3(v3T.x - distance * xScale, v3T.y + yOffset, v3T.z);

		transform.LookAt(v3T, Vector3.up);
	}
}
