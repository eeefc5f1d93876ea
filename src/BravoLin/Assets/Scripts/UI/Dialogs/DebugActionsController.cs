/*
 * A debug panel that rewrites one text line per active tile action group every
 * SecondsBetweenUpdates seconds. Rows past the group count are cleared, and groups past the row
 * count are not shown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DebugActionsController : DialogController 
{
	float mNextUpdate = 0.0f;
	public float SecondsBetweenUpdates = 1.0f;
	public List<Text> ActiveActions = new List<Text>();

	public override void Enter()
	{
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

	void Update()
	{
		// Since mNextUpdate starts at 0, the first frame refreshes. With 1 s between updates, a
		// refresh at 3.2 s schedules the next one at 4.2 s.
		if (Time.time >= mNextUpdate)
		{
			mNextUpdate = Time.time + SecondsBetweenUpdates;

			for (int i = 0; i < ActiveActions.Count; i++)
			{
				if (i < Game.Instance.TileActions.ActiveGroups.Count)
				{
					ActionGroup grp = Game.Instance.TileActions.ActiveGroups[i];
					ActiveActions[i].text = "Group: " + grp.name+ "\t\tUnfinshed Count: " + grp.UnfinishedActionCountInSet() + "\n\t\tActionName: " + grp.FirstUnfinishedActionInSet();
				}
				else
				{
					ActiveActions[i].text = string.Empty;
				}
			}
		}
	}
}
