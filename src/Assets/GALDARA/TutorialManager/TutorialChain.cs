using System.Collections.Generic;

/// <summary>
/// A tutorial: a chain of TutorialLinks played one after another. The first link waits for its start cue once the
/// chain is activated; each link that ends arms the next one's start cue. The chain runs up to its maximum number of
/// times; the TutorialManager saves the run count by GUID.
/// </summary>
public class TutorialChain
{
    public int GUID;
    public string Name;
    public int MaxRuns;
    public int RunCount;

    public bool IsJustInTime;
    public JustInTime JustInTimeType;

    private List<TutorialLink> mLinks = new List<TutorialLink>();

    //Index of the link that is waiting for its start cue or running; -1 when the chain is not armed.
    private int mCurrentLink = -1;

    //A link of this chain has started and the chain has not finished yet.
    private bool mInProgress = false;

    //The chain was made the TutorialManager's active tutorial (only inside a level).
    private bool mIsActiveTutorial = false;

    private bool mCancelled = false;

    public TutorialChain()
    {
        GUID = -1;
        Name = string.Empty;
        MaxRuns = 1;
    }

    public TutorialChain(int id, string name, int max)
    {
        GUID = id;
        Name = name;
        MaxRuns = max;
    }

    public void AddLink(TutorialLink link)
    {
        mLinks.Add(link);
    }

    /// <summary>
    /// Arms the first link's start cue, unless the chain is already armed or has run its maximum number of times.
    /// </summary>
    public void Activate()
    {
        if(mCurrentLink >= 0 || mLinks.Count == 0 || RunCount >= MaxRuns)
        {
            return;
        }

        mCancelled = false;
        mCurrentLink = 0;
        mLinks[mCurrentLink].StartCue.Initialize();
    }

    /// <summary>
    /// Called by a link when its start cue fired and its actions begin.
    /// </summary>
    public void LinkStarted()
    {
        if(!mInProgress)
        {
            mInProgress = true;
            Logger.Log("Tutorial " + Name + " (" + GUID + ") started.", 1, LogTag.Tutorials);

            if(Globals.Level != null)
            {
                Game.Instance.Tutorials.SetActiveTutorial(this);
                mIsActiveTutorial = true;
            }
        }

        Game.Instance.Tutorials.IsActive = true;
    }

    /// <summary>
    /// Called by a link when its end cue fired; arms the next link, or finishes the chain after the last one.
    /// </summary>
    public void LinkComplete()
    {
        if(mCancelled)
        {
            return;
        }

        Game.Instance.Tutorials.IsActive = false;

        ++mCurrentLink;
        if(mCurrentLink < mLinks.Count)
        {
            mLinks[mCurrentLink].StartCue.Initialize();
            return;
        }

        Finish();
    }

    /// <summary>
    /// Skips the rest of the chain (the player pressed skip): the running link is stopped and the chain counts as run.
    /// </summary>
    public void SkipToEnd()
    {
        if(mCurrentLink >= 0 && mCurrentLink < mLinks.Count)
        {
            mLinks[mCurrentLink].ForceEnd();
        }

        Game.Instance.Tutorials.IsActive = false;
        Finish();
    }

    /// <summary>
    /// Stops the chain for good without counting a run (the tutorials are being reloaded).
    /// </summary>
    public void Cancel()
    {
        mCancelled = true;

        for(int i = 0; i < mLinks.Count; ++i)
        {
            mLinks[i].Cancel();
        }

        if(mInProgress)
        {
            Game.Instance.Tutorials.IsActive = false;
            EndActiveTutorial();
        }

        mInProgress = false;
        mCurrentLink = -1;
    }

    private void Finish()
    {
        Logger.Log("Tutorial " + Name + " (" + GUID + ") finished.", 1, LogTag.Tutorials);

        mCurrentLink = -1;
        mInProgress = false;
        ++RunCount;
        Game.Instance.Tutorials.SaveUsedTutorials();

        EndActiveTutorial();

        // Arm it again if it may run more than once.
        Activate();
    }

    private void EndActiveTutorial()
    {
        if(!mIsActiveTutorial)
        {
            return;
        }

        mIsActiveTutorial = false;
        if(Globals.Level != null)
        {
            Game.Instance.Tutorials.FinishActiveTutorial();
        }
    }
}
