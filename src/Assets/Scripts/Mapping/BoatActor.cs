/*
 * Rocks and bobs a boat and its mirrored reflection every frame: the tilt swings between -8 and -2
 * degrees and the bob spans 0.04 units, with time advancing at a randomly jittered rate.
 */
using UnityEngine;

public class BoatActor : MonoBehaviour 
{
	public GameObject Boat;
	public GameObject Reflection;
	private float mTime;
	private float mTilt;
	private float mBob;

	void Start () 
	{
		mTime = 0;
	}
	
	void Update () 
	{
		mTime += Time.deltaTime * Random.Range(0, 2.0f);
		mTilt = Mathf.Sin(mTime * 2) * 3 - 5;
		Boat.transform.localEulerAngles = new Vector3(0, 0, mTilt);
		Reflection.transform.localEulerAngles = new Vector3(0,0, -mTilt);
		mBob = Mathf.Sin(mTime*1.5f)*.04f;
		Boat.transform.localPosition = new Vector3(0, -mBob, 0);
		Reflection.transform.localPosition = new Vector3(0, mBob, 0);
	}
}
