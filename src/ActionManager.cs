/*
 * A Unity component that tracks the groups now playing and the single actions now running, and
 * ticks each running action once per frame in Update. Groups join through AddGroup when played and
 * leave through RemoveGroup when ended, and the ActionsClear signal goes out whenever the group
 * list becomes empty. Actions join through StartAction and leave through EndAction or
 * RemoveAction, which their sets and groups call. Running works as a pause flag that groups read
 * between sets, and ResumeSequencer starts any sets held while it was false.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionManager : MonoBehaviour
{
    /// <summary>
    /// Last id handed out. After Initialize the first AssignNextID call returns 1.
    /// </summary>
    private int mActionsCount;

    private List<ActionGroup> mActiveGroups = new List<ActionGroup>();

    private List<BaseAction> mBaseActions = new List<BaseAction>();

    public bool Running = true;

    /// <summary>
    /// Counts only groups, whereas HasPendingActions and IsClear also count loose actions: one
    /// running action with no group gives ActionsClear true but IsClear false.
    /// </summary>
    public bool ActionsClear
    {
        get
        {
            return 0 == mActiveGroups.Count;
        }
    }

    public List<ActionGroup> ActiveGroups
    {
        get
        {
            return mActiveGroups;
        }
    }

    public bool Initialize()
    {
        mActionsCount = 0;

        return true;
    }

    public bool HasPendingActions()
    {
        return (0 != mBaseActions.Count || 0 != mActiveGroups.Count);
    }

    void Start()
    {
    }

    /// <summary>
    /// Only actions that have started and not completed are ticked; added but finished or unstarted
    /// ones are skipped.
    /// </summary>
    void Update()
    {
        for (int index = 0; index < mBaseActions.Count; ++index)
        {
            if (mBaseActions[index].Active == true)
            {
                mBaseActions[index].ActiveUpdate();
            }
        }
    }

    public int AssignNextID()
    {
        mActionsCount++;
        return mActionsCount;
    }

    public void EndTween(int tweenId)
    {
        // Leaves both lists untouched and only broadcasts the id to EndAction listeners.
        Signal.Send<int>(SigType.EndAction, tweenId);
    }

    public void Clear()
    {
        // Iterates over a copy, because each End calls RemoveGroup, which removes from
        // mActiveGroups during the loop. RemoveGroup can already send ActionsClear, so listeners
        // may receive it twice.
        List<ActionGroup> groups = new List<ActionGroup>(mActiveGroups);
        for (int group = 0; group < groups.Count; group++)
        {
            groups[group].End();
        }
        mActiveGroups.Clear();
        Signal.Send(SigType.ActionsClear);
    }

    public void RemoveGroup(ActionGroup g)
    {
        // A group that was never added, for example one ended without Play, is logged as an error,
        // yet the signal below still goes out if the list is empty.
        if (false == mActiveGroups.Remove(g))
        {
            Logger.Log("Failed to Remove Group: " + g.name, Logger.Level.ERROR);
        }

        if (0 == mActiveGroups.Count)
        {
            Signal.Send(SigType.ActionsClear);
        }
    }

    public bool ContainsGroup(ActionGroup group)
    {
        return mActiveGroups.Contains(group);
    }

    /// <summary>
    /// The new group is not tracked until its Play calls AddGroup.
    /// </summary>
    public ActionGroup CreateGroup(string n)
    {
        ActionGroup group = new ActionGroup(n, this);

        return group;
    }

    public void AddGroup(ActionGroup g)
    {
        mActiveGroups.Add(g);
    }

    /// <summary>
    /// Searches active groups only; with duplicate names the earliest added group wins, and null
    /// means none is playing.
    /// </summary>
    public ActionGroup GetGroup(string name)
    {
        for (int group = 0; group < mActiveGroups.Count; group++)
        {
            if (mActiveGroups[group].name == name)
            {
                return mActiveGroups[group];
            }
        }

        return null;
    }

    public void StartAction(BaseAction ta)
    {
        mBaseActions.Add(ta);
    }

    /// <summary>
    /// Running actions keep updating; only the move from one set to the next is held.
    /// </summary>
    public void PauseSequencer()
    {
        Running = false;
    }

    public void ResumeSequencer()
    {
        Running = true;
        for (int group = 0; group < mActiveGroups.Count; ++group)
        {
            mActiveGroups[group].ResumePlay();
        }
    }

    public void RemoveAction(BaseAction action)
    {
        mBaseActions.Remove(action);
    }

    /// <summary>
    /// The Contains check ignores completion callbacks for actions already removed or cleared.
    /// </summary>
    public void ActionOnComplete(BaseAction action)
    {
        if (mBaseActions.Contains(action))
        {
            action.End();
        }
    }

    public void ActionOnCompleteAndRemoveAttractor(BaseAction action)
    {
        if (mBaseActions.Contains(action))
        {
            ((TileAction)action).RemoveAttractor();
            action.End();
        }
    }

    public void ActionUpdateAttractor(object tileAction)
    {
        TileAction action = (TileAction)tileAction;
        VFXEffectManager.Instance.ActivateAttractor(action.GetAttractorId(), action.Tile.gameObject.transform.position, 25, 2);
    }

    /// <summary>
    /// Removes from the running list only; ending the action and counting it in its set happen in
    /// the caller.
    /// </summary>
    public void EndAction(BaseAction ta)
    {
        if (mBaseActions.Contains(ta))
        {
            bool result = mBaseActions.Remove(ta);
            if (!result)
            {
                Logger.Log("Action Removal of Action: " + ta.Tag + " Failed.", Logger.Level.ERROR);
            }
        }
    }

    public void EndAction(object obj)
    {
        this.mBaseActions.Remove((BaseAction)obj);
    }

    public void ForceEndAllActions()
    {
        // Killing each unfinished action runs its End, which can end sets and groups in turn. Both
        // lists are then emptied whatever that left behind.
        List<ActionGroup> groups = new List<ActionGroup>(mActiveGroups);
        for (int actionGroup = 0; actionGroup < groups.Count; ++actionGroup)
        {
             groups[actionGroup].EndActionsInGroup();
        }
        mActiveGroups.Clear();
        mBaseActions.Clear();
        Signal.Send(SigType.ActionsClear);
    }

    public bool IsClear()
    {
        if (0 == mActiveGroups.Count && 0 == mBaseActions.Count)
        {
            return true;
        }
        return false;
    }

    public void PrintActions()
    {
        string s = "Current Action Groups: \n";
        for (int i = 0; i < mActiveGroups.Count; ++i)
        {
            s += "   - " + mActiveGroups[i].name + "\n";
        }

        s += "\n Running Tile Actions \n";
        for (int i = 0; i < mBaseActions.Count; ++i)
        {
            s += "   - Action: " + mBaseActions[i].Tag + "\n";
        }

        Logger.Log(s, Logger.Level.INFO);
    }
}
