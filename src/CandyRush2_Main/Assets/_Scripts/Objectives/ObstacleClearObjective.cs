/*
 * Keeps a separate count of obstacles of the kind in mObjectiveTarget. Start subscribes to the
 * AddObstacle and ClearObstacle signals, and each matching add or clear changes mRemaining by one.
 * The base Objective's progress is never touched.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObstacleClearObjective : Objective
{
	public enum ObstacleType
	{
		Frozen,
		Block,
		Dirty
	}

	public ObstacleType mObjectiveTarget;
	public Text mDisplay;

	private int mRemaining;
	
	void Start()
	{
		Signal.AddListener<ObstacleType>(SigType.ClearObstacle, this.ClearObstacle, true);
		Signal.AddListener<ObstacleType>(SigType.AddObstacle, this.AddObstacle, true);
	}

	void Update()
	{

	}

	void AddObstacle(ObstacleType type)
	{
		if(mObjectiveTarget == type)
		{
			mRemaining++;
		}
	}

	void ClearObstacle(ObstacleType type)
	{
		if(mObjectiveTarget == type)
		{
			mRemaining--;
		}
	}
}
