/*
 * Loops a train along a track: for RunTime seconds it slides along the path by the elapsed
 * fraction, taking only the path's x, then waits LoopTime seconds before running again.
 */
using UnityEngine;

public class TrainActor : MonoBehaviour 
{
    public GameObject Train;
	public iTweenPath Track;
	public float RunTime;
	public float LoopTime;

	private bool mRunning;
	private float mRunTimer;
	private float mGapTimer;

	void Start () 
	{
		mRunTimer = 0;
		mRunning = true;
	}
	
	void Update () 
	{
		if (mRunning)
		{
			mRunTimer += Time.deltaTime;

			UpdateTrain();

			if(mRunTimer >= RunTime)
			{
				mRunning = false;
				mRunTimer = 0;
			}
		} 
		else 
		{
			mGapTimer += Time.deltaTime;
		}

		if(mGapTimer >= LoopTime)
		{
			mRunning = true;
			mGapTimer = 0;
		}
	}

	private void UpdateTrain()
	{
		// For example, 1.5 s into a 3 s run places the train halfway along the path.
		float percent = mRunTimer / RunTime;
		Vector3 pointOnPath = iTween.PointOnPath(Track.GetPath (), percent);

		Vector3 position = new Vector3 (pointOnPath.x, Train.transform.position.y, Train.transform.position.z);
		Train.transform.position = position;
	}
}
