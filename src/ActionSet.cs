/*
 * Holds actions that start together and counts how many have finished. When the count reaches the
 * number of actions, the set ends, runs its callback and tells its group, which moves on to the
 * next set. AddAction ties each action to the set through MySet, and every completion comes back
 * through EndAction, which also has the group drop the action from the manager's running list.
 * Reset clears the count and reinitializes each action so the set can play again.
 */
using System;
using System.Collections.Generic;

public class ActionSet
{
    public List<BaseAction>  Actions = new List<BaseAction>();

    /// <summary>
    /// Number of EndAction calls since construction or Reset, compared against Actions.Count.
    /// </summary>
    private int CompleteCount;

    private Action EndCallback;

    private ActionGroup mActionGroup;

    private bool Active;

    /// <summary>
    /// Seconds the group waits before calling Play; 0.001 or less means no wait.
    /// </summary>
    public float Delay;

    public ActionSet(ActionGroup group)
    {
        this.Active = false;
        this.CompleteCount = 0;
        this.mActionGroup = group;
    }

    public int ActionCount
    {
        get
        {
            return Actions.Count;
        }
    }

    public void AddAction(BaseAction action)
    {
        if (Active)
        {
            Logger.Log("Cannot add an action once the action set has started.", Logger.Level.WARNING);
            return;
        }
        if (null == action)
        {
            Logger.Log("The Action you attempted to Add is Null", Logger.Level.WARNING);
            return;
        }

        action.MySet = this;
        Actions.Add(action);
        // Clearing Complete lets Kill and Interrupt reach an action that had finished in an
        // earlier run.
        action.Complete = false;
    }

    public void AddCallback(Action end)
    {
        if (Active)
        {
            Logger.Log("Cannot add a callback once the action set has started.");
            return;
        }
        this.EndCallback = end;
    }

    public void Play()
    {
        this.Active = true;
        if (Actions.Count > 0)
        {
            for (int ta = 0; ta < Actions.Count; ++ta)
            {
                // The action is registered before Start so that an action ending inside Start is
                // removed again through EndAction. An action whose Start fails is counted as done:
                // with 2 actions where the first fails, the count is 1, and the second ending
                // brings it to 2 and ends the set.
                this.mActionGroup.StartAction(Actions[ta]);
                if (false == Actions[ta].Start())
                {
                    this.EndAction(Actions[ta]);
                }
            }
        }
        else
        {
            // An empty set ends at once, so its group advances in the same call.
            End();
        }
    }

    public void End()
    {
        Logger.Log("Action Set Finished !!!");
        if (null != EndCallback)
        {
            // The callback runs before the group is told, so it finishes before the next set can
            // start.
            EndCallback();
        }
        this.mActionGroup.ActionSetEnded(this);
        this.Active = false;
    }

    /// <summary>
    /// Each End reports back through EndAction, so killing the last unfinished action also ends the
    /// set.
    /// </summary>
    public void Kill()
    {
        for (int action = 0; action < Actions.Count; ++action)
        {
            if (false == Actions[action].Complete)
            {
                Actions[action].End();
            }
        }
    }

    public void Interrupt()
    {
        for (int action = 0; action < Actions.Count; ++action)
        {
            if (false == Actions[action].Complete)
            {
                Actions[action].Interrupt();
            }
        }
    }

    /// <summary>
    /// Removes the first match only and leaves CompleteCount unchanged.
    /// </summary>
    public void RemoveAction(BaseAction action)
    {
        for (int index = 0; index < Actions.Count; ++index)
        {
            if (Actions[index] == action)
            {
                Actions.RemoveAt(index);
                return;
            }
        }
    }

    public List<BaseAction> GetActions()
    {
        // Returns the live list, so callers' changes affect this set.
        return Actions;
    }

    public void EndAction(BaseAction action)
    {
        CompleteCount++;

        this.mActionGroup.EndAction(action);

        // Uses >= rather than ==, so calls made after the count has reached the total also end the
        // set again.
        if (CompleteCount >= Actions.Count)
        {
            End();
        }
    }

    public void Reset()
    {
        CompleteCount = 0;
        for (int i = 0; i < Actions.Count; ++i)
        {
            Actions[i].Initialize();
            Actions[i].Complete = false;
        }
    }

    public void PrintActions()
    {
        string s = "Actions in Set\n";
        for (int i = 0; i < Actions.Count; ++i)
        {
            s += Actions[i].Tag;
            s += "\n";
        }
        Logger.Log(s, Logger.Level.WARNING);
    }

    /// <summary>
    /// Unfinished means started and not complete, so actions never started are not counted; returns
    /// an empty string when none qualify.
    /// </summary>
    public string GetFirstUnfinishedActionName()
    {
        for(int action = 0; action < Actions.Count; ++action)
        {
            if(Actions[action].Active)
            {
                return Actions[action].Tag;
            }
        }
        return string.Empty;
    }

    public int GetNumberOfUnfinishedActions()
    {
        int count = 0;
        for (int action = 0; action < Actions.Count; ++action)
        {
            if (Actions[action].Active)
            {
                ++count;
            }
        }
        return count;
    }
}
