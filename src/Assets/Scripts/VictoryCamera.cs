/*
 * Moves Cam along an iTween path over TravelTime with an ease-out curve, offsetting each path
 * point by this object's position.
 */
using UnityEngine;

public class VictoryCamera : MonoBehaviour
{
	public GameObject Cam;
	public iTweenPath Path;
	public float TravelTime;

	// Use this for initialization
	void Start () 
	{
		// Tweens a value from 0 to 1 and calls UpdateCamera with each step.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", TravelTime, "easetype", iTween.EaseType.easeOutQuint, "onupdate", "UpdateCamera"));
	}
	
	// Update is called once per frame
	void Update () 
	{	
	}

	public void UpdateCamera (float f)
	{	
		Vector3 pos = iTween.PointOnPath(Path.GetPath(), f);
		pos += gameObject.transform.position;


		Cam.transform.position = pos;

	}

}
