/*
 * Runs a list of ActionSets one after another. Each set's actions run together, and when a set
 * reports back through ActionSetEnded the group advances mCurrentSet and plays the next set, or
 * ends itself once the list is used up. Play registers the group with its ActionManager and End
 * removes it, while StartAction and EndAction pass each action on to the manager's running list.
 * If the manager is paused when a set finishes, the next set is held in mSetOnDeck until
 * ResumePlay. A set with a positive Delay waits that long before it plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActionGroup
{
    public string name;

    /// <summary>
    /// Index of the set now playing. Play starts from it, and only Reset sets it back to 0, so a
    /// replayed group needs Reset first.
    /// </summary>
    private int mCurrentSet;

    private Action EndCallback;

    private bool Active;

    private List<ActionSet> mActionSets = new List<ActionSet>();

    private ActionManager mManager = null;

    /// <summary>
    /// True when the next set is due but was held because the manager was not Running when the
    /// previous set ended.
    /// </summary>
    public bool mSetOnDeck = false;

    public ActionGroup(string n , ActionManager man)
    {
        this.Active = false;
        this.name = n;
        this.mManager = man;
    }

    /// <summary>
    /// Sets added here play in reverse order of adding: adding A then B gives [B, A], so B plays
    /// first. Once the group is Active this returns null instead of a set.
    /// </summary>
    public ActionSet AddActionSet()
    {
        if (Active)
        {
            Logger.Log("Cannot add an action set To front once the action group has started.", Logger.Level.WARNING);
            return null;
        }

        ActionSet set = new ActionSet(this);
        // New Sets always start at the front of the list.
        // This will always give the last added set the highest priority in playback.
        if (mActionSets.Count == 0)
        {
            mActionSets.Add(set);
        }
        else
        {
            mActionSets.Insert(0,set);
        }

        return set;
    }

    /// <summary>
    /// Appends, so sets added here play in the order they were added; this path has no Active
    /// check.
    /// </summary>
    public ActionSet AddActionSetToBack()
    {
        ActionSet set = new ActionSet(this);
        mActionSets.Add(set);
        
        return set;
    }

    public void AddCallback(Action end)
    {
        if (Active)
        {
            Logger.Log("Cannot add a callback once the action group has started.");
            return;
        }
        this.EndCallback = end;
    }

    /// <summary>
    /// With no set at mCurrentSet, for example an empty group, End runs in this same call, so the
    /// group is added and removed again at once and the end callback fires.
    /// </summary>
    public void Play()
    {
        mManager.AddGroup(this);
        this.Active = true;
        if (mActionSets.Count > mCurrentSet)
        {
            PlayActionSet(mActionSets[mCurrentSet]);
        }
        else
        {
            this.End();
        }
    }

    public void Reset()
    {
        mCurrentSet = 0;
        for (int i = 0; i < mActionSets.Count; ++i)
        {
            mActionSets[i].Reset();
        }
    }

    public void Interrupt()
    {
        for (int i = 0; i < mActionSets.Count; ++i)
        {
            mActionSets[i].Interrupt();
        }
    }

    public void StartAction(BaseAction action)
    {
        this.mManager.StartAction(action);
    }

    public void EndAction(BaseAction action)
    {
        this.mManager.EndAction(action);
    }

    /// <summary>
    /// The callback runs before Active is cleared, so AddCallback calls made from inside the
    /// callback are still refused.
    /// </summary>
    public void End()
    {
        this.mManager.RemoveGroup(this);
        if (null != EndCallback)
        {
            EndCallback();
        }
        this.Active = false;
    }

    /// <summary>
    /// Only the current and later sets are killed, since earlier sets have already finished.
    /// </summary>
    public void EndActionsInGroup()
    {
        if(mActionSets.Count <= mCurrentSet)
        {
            return;
        }

        for (int set = mCurrentSet; set < mActionSets.Count; set++)
        {
            mActionSets[set].Kill();
        }
    }

    public void RemoveActionSet(ActionSet set)
    {
        mActionSets.Remove(set);
    }

    /// <summary>
    /// Example with 3 sets: the end of set 0 moves to index 1 and plays it, and the end of set 2
    /// moves to index 3, which is past the list, so the group ends.
    /// </summary>
    public void ActionSetEnded(ActionSet set)
    {
        ++mCurrentSet;
        if (mActionSets.Count > mCurrentSet)
        {
            // If we are paused...pause before starting the next set.
            if(mManager.Running)
            {
                PlayActionSet(mActionSets[mCurrentSet]);
            }
            else
            {
                this.mSetOnDeck = true;
            }
        }
        else
        {
            this.End();
        }
    }

    public void ResumePlay()
    {
        if(this.mSetOnDeck)
        {
            this.mSetOnDeck = false;
            PlayActionSet(mActionSets[mCurrentSet]);
        }
    }

    private void PlayActionSet(ActionSet set)
    {
        // Delays of 0.001 or less count as none, and the set plays within this call.
        if(set.Delay > 0.001f)
        {
            Wait.For(set.Delay, set.Play);
        }
        else
        {
            set.Play();
        }
    }

    /// <summary>
    /// Both queries need mCurrentSet to index a real set, so they are only valid while a set is
    /// still playing.
    /// </summary>
    public string FirstUnfinishedActionInSet()
    {
        return mActionSets[mCurrentSet].GetFirstUnfinishedActionName();
    }

    public int UnfinishedActionCountInSet()
    {
        return mActionSets[mCurrentSet].GetNumberOfUnfinishedActions();
    }
}
