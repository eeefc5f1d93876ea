/*
 * Base for one step in an action set: it tracks started and complete flags, runs optional start
 * and end callbacks, and reports its end to its owning set. Active is true only between a
 * successful Start and the following End. Start needs an owning set, no earlier unfinished start
 * and a true CanStart.
 */
using System;

public abstract class BaseAction
{
    public Action StartCallback;

    public Action EndCallback;

    private bool mStarted;

    private bool mComplete;

    public ActionSet MySet = null;

    public string Tag;

    public bool Complete
    {
        get
        {
            return this.mComplete;
        }
        set
        {
            this.mComplete = value;
        }
    }

    public bool Active
    {
        get
        {
            return (this.mStarted && false == this.mComplete);
        }
    }

    public virtual void Initialize()
    {
        this.mComplete = false;
        this.mStarted = false;
    }

    public virtual void ActiveUpdate()
    {

    }

    public virtual bool Start()
    {
        if (null == MySet)
        {
            Logger.Log("Cannot Start an Action that does not belong to an Action Set.", Logger.Level.ERROR);
            return false;
        }

        if (this.mStarted)
        {
            Logger.Log("This Action has already started", Logger.Level.WARNING);
            return false;
        }

        if (false == this.CanStart())
        {
            return false;
        }

        this.mComplete = false;
        this.mStarted = true;
        if (null != StartCallback)
        {
            this.StartCallback();
        }

        return true;
    }

    public virtual void End()
    {
        if (true == this.mComplete)
        {
            return;
        }
       
        this.mComplete = true;
        if (null != EndCallback)
        {
            EndCallback();
        }
        // The set is told after the end callback, so the callback runs before the set can end and
        // the next set can start.
        this.MySet.EndAction(this);

        // Clearing mStarted lets Start run again later without Initialize.
        this.mStarted = false;
    }

    public virtual void Interrupt()
    {
        End();
    }

    public virtual void InstantStart()
    {
        Start();
    }

    public abstract bool CanStart();
}
