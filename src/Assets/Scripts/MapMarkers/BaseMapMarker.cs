/*
 * Ties a map marker to a ProgressPoint and tracks its lock, theme and completion through a named
 * state machine that subclasses react to by overriding empty hooks. Initialize must run first: it
 * copies the point's id and path percent, builds the machine and forces the starting state from
 * the point's flags. Show and Hide slide Container between its rest position and 15 units below,
 * guarded by a shared visibility flag. The remaining virtual methods (draw order, showcase,
 * selection) are empty here and left for subclasses to fill.
 */
using UnityEngine;
using System;

public class BaseMapMarker : MonoBehaviour 
{
    /// <summary>
    /// Show moves Container to local position zero and Hide moves it to (0, -15, 0).
    /// </summary>
    public GameObject Container;
    public GameObject Collider;
    public MapMarkerType MarkerType;

    /// <summary>
    /// Copied from the ProgressPoint in Initialize and exposed read-only through Id.
    /// </summary>
    protected long mId;
    protected int mDrawOrder;
    protected float mPercentOnPath;
    /// <summary>
    /// Defaults to false, so Hide returns at once until Show has run; both methods use it to ignore
    /// repeated calls.
    /// </summary>
    protected bool mVisible;
    protected bool mComplete;
    protected bool mLocked;
    /// <summary>
    /// Null until Initialize runs, so calling any of the Set state methods before that throws a
    /// NullReferenceException.
    /// </summary>
    protected StateMachine mState;
    protected LifeFocusType mTheme;
    protected ProgressPoint mData;

    public bool IsCurrent = false;
	public bool Showcasing { get; set; }

    /// <summary>
    /// Write-only; assigning stores the value and then calls the SetDrawOrders hook so a subclass
    /// can apply it.
    /// </summary>
    public int DrawOrder
    {
        set
        {
            mDrawOrder = value;
            SetDrawOrders();
        }
    }

    public long Id
    {
        get { return mId; }
    }

    public float PathPercent
    {
        get { return mPercentOnPath; }
    }

    /// <summary>
    /// Setting this changes only the flag; the marker's state moves only through the Set state
    /// methods.
    /// </summary>
    public bool Completed
    {
        get { return mComplete; }
        set { mComplete = value; }
    }

    public bool Locked
    {
        get { return mLocked; }
    }

    public LifeFocusType Theme
    {
        get { return mTheme; }
        set { mTheme = value; }
    }

    public ProgressPoint Data
    {
        get { return mData; }
    }

    // Use this for initialization
    void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    /// <summary>
    /// Builds a fresh state machine on every call and wires each state's enter and leave hooks. It
    /// starts in Initialized, then forces a state from data with Locked checked before Complete, so
    /// a point that is both locked and complete ends in Locked. A point with neither flag ends in
    /// Active.
    /// </summary>
    public virtual void Initialize( ProgressPoint data, int areaOrder, float percent )
    {
        mData = data;
        mId = data.Id;
        IsCurrent = false;
		
        mPercentOnPath = percent;

        mState = new StateMachine( "MapMarkerStatemachine" );
        mState.CreateState( "Initialized" );
        mState.CreateState( "Locked" );
        mState.CreateState( "LockedThemed" );
        mState.CreateState( "Active" );
        mState.CreateState( "Completed" );
        mState.GetState( "Initialized" ).OnEnter = new StateFunc( EnterInitialized );
        mState.GetState( "Locked" ).OnEnter = new StateFunc( EnterLocked );
        mState.GetState( "LockedThemed" ).OnEnter = new StateFunc( EnterLockedThemed );
        mState.GetState( "Active" ).OnEnter = new StateFunc( EnterActive );
        mState.GetState( "Completed" ).OnEnter = new StateFunc( EnterCompleted );
        mState.GetState( "Initialized" ).OnExit = new StateFunc( LeaveInitialized );
        mState.GetState( "Locked" ).OnExit = new StateFunc( LeaveLocked );
        mState.GetState( "LockedThemed" ).OnExit = new StateFunc( LeaveLockedThemed );
        mState.GetState( "Active" ).OnExit = new StateFunc( LeaveActive );
        mState.GetState( "Completed" ).OnExit = new StateFunc( LeaveCompleted );
        mState.Begin( "Initialized" );

        if ( data.Locked )
        {
            SetLocked();
        }
        else if ( data.Complete )
        {
            SetCompleted();
        }
        else
        {
            SetActive();
        }
    }

    /// <summary>
    /// Empty hook; the DrawOrder setter calls it after storing mDrawOrder.
    /// </summary>
    public virtual void SetDrawOrders()
    {
    }

    public virtual void HideShowcase( float delay )
    {
    }

    public virtual void ShowShowcase( float delay )
    {
    }

    public virtual void FocusSelect()
    {
    }

    public virtual void Select()
    {
    }

    /// <summary>
    /// Each Set method forces a state by name, and the name must match one created in Initialize.
    /// </summary>
    public void SetLocked()
    {
        mState.ForceSetState( "Locked" );
    }

    public void SetLockedThemed()
    {
        mState.ForceSetState( "LockedThemed" );
    }

    public void SetActive()
    {
        mState.ForceSetState( "Active" );
    }

    public void SetCompleted()
    {
        mState.ForceSetState( "Completed" );
    }

    public void SetInitialized()
    {
        mState.ForceSetState( "Initialized" );
    }

    /// <summary>
    /// The Enter and Leave methods are empty here; Initialize assigns them as the states' OnEnter
    /// and OnExit callbacks, so subclass overrides are what give each state its behaviour.
    /// </summary>
    public virtual void EnterLocked()
    {

    }

    public virtual void EnterLockedThemed()
    {

    }

    public virtual void EnterActive()
    {

    }

    public virtual void EnterCompleted()
    {

    }

    public virtual void EnterInitialized()
    {

    }

    public virtual void LeaveLocked()
    {

    }

    public virtual void LeaveLockedThemed()
    {

    }

    public virtual void LeaveActive()
    {

    }

    public virtual void LeaveCompleted()
    {

    }

    public virtual void LeaveInitialized()
    {

    }

    /// <summary>
    /// Stores the theme. A locked marker then goes to LockedThemed, and any other marker is forced
    /// to Active whatever its Completed flag.
    /// </summary>
    public void SetTheme( LifeFocusType theme )
    {
        mTheme = theme;

        if ( Locked )
        {
            SetLockedThemed();
        }
        else
        {
            SetActive();
        }
    }

    public virtual void Hide( float time = 0.0f, float delay = 0.0f )
    {
        if ( !mVisible )
        {
            return;
        }
        mVisible = false;

        // Times of 0.01 or less snap Container into place at once, but the tween is still created
        // and played.
        if ( time <= 0.01f)
        {
            Container.transform.localPosition = new Vector3( 0.0f, -15.0f, 0.0f );
        }
        TweenSequence sequence = Tween.CreateSequence( "HideLevelMarkers", Container, null, 0.0f );
        sequence.AddClip( Tween.LocalMoveTo( new Vector3( 0.0f, -15.0f, 0.0f ), time, EaseType.EaseOutBack, delay ) );
        sequence.Play();
    }

    public virtual void Show( float time, float delay, Action endAction = null )
    {
        // When the marker is already visible, endAction is still called right away, so callers
        // waiting on it are not left hanging, and no tween starts.
        if ( mVisible )
        {
            if ( endAction != null )
            {
                endAction();
            }
            return;
        }
        mVisible = true;

        if ( time <= 0.01f )
        {
            Container.transform.localPosition = Vector3.zero;
        }
        // endAction is handed to the sequence here, while Hide passes null.
        TweenSequence sequence = Tween.CreateSequence( "RevealLevelMarkers", Container, endAction, 0.0f );
        sequence.AddClip( Tween.LocalMoveTo( Vector3.zero, time, EaseType.EaseOutBack, delay ) );
        sequence.Play();
    }

    public void Terminate()
    {
    }
}
