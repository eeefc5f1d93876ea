/*
 * A map marker at a progress point, shown either as a themed goal with a glow or as a spinning
 * white slice. Initialize chooses the visuals from the theme and goal flag, applies the theme,
 * copies the locked flag and hides the marker. ShowShowcase and HideShowcase scale Marker to 1.2
 * and back to 1 through one tracked sequence; the end callbacks clear it, and KillExistingShowcase
 * can cancel it. FocusSelect refuses while the marker is locked; otherwise it sends a signal and
 * asks the map manager to play the progress sequence.
 */
using UnityEngine;

public class ProgressMarker : BaseMapMarker
{
	public GameObject Marker;
	public GameObject Glow;
	public GameObject WhiteSlice;
    public bool Spin;

    /// <summary>
    /// Holds the running showcase tween, or null once it ends or is killed.
    /// </summary>
    private TweenSequence mShowcaseSequence;

	void Start ()
	{
		
	}

	void Update ()
	{
		if (Spin) {
			// Turns at 90 degrees per second about y; a 0.02 s frame rotates 1.8 degrees.
			float spinSpeed = Time.deltaTime * 90;
			WhiteSlice.transform.Rotate (new Vector3(0, spinSpeed));
		}
	}

	public override void Initialize (ProgressPoint data, int areaOrder, float percent)
	{
		base.Initialize (data, areaOrder, percent);
		MarkerType = MapMarkerType.Progress;

		mVisible = true;
        // Themed goal points show only the glow: the white slice and Marker are turned off, and
        // the collider is moved under Container first so it keeps its own parent.
        if (mData.Theme != SliceTheme.Default && mData.Goal) {
            WhiteSlice.SetActive(false);
            Collider.transform.SetParent(Container.transform);
            Marker.SetActive(false);
        } else {
            // Default-theme or non-goal points spin the white slice and hide the glow.
            Spin = true;
            Glow.SetActive(false);            
        }        
        
        SetInitialized();
        
        SetTheme(data.Theme);
        // mLocked is taken from the data after SetInitialized and SetTheme run, and the marker
        // then starts hidden.
        mLocked = data.Locked;
        Hide();
	}

    /************ State Machine *************/

    public override void EnterLocked ()
    {
            
    }

    public override void EnterLockedThemed ()
    {
            
    }

    public override void EnterActive ()
    {
            
    }

    public override void EnterCompleted ()
    {
            
    }

    public override void EnterInitialized ()
    {
            
    }

    public override void LeaveLocked ()
    {
            
    }

    public override void LeaveLockedThemed ()
    {
            
    }
    
    public override void LeaveActive ()
    {
            
    }

    public override void LeaveCompleted ()
    {
            
    }

    public override void LeaveInitialized ()
    {
            
    }

	public override void HideShowcase (float delay)
	{
        // Assigning a new sequence replaces the reference without stopping a running one;
        // KillExistingShowcase is the way to cancel it.
        mShowcaseSequence = Tween.CreateSequence ("showcase", Marker, EndHideShowcase);
		var scale = new Vector3 (1f, 1f, 1f);
		// Returns the scale to 1 over 0.35 s, including on goal markers, which ShowShowcase never
		// enlarges.
		mShowcaseSequence.AddClip (Tween.ScaleTo (scale, 0.35f, EaseType.EaseInBack));
        mShowcaseSequence.Play ();
	}
	
	public override void ShowShowcase (float delay)
	{
        // Goal markers do not grow.
        if (mData.Goal) {
            return;
        }

        mShowcaseSequence = Tween.CreateSequence ("showcase", Marker, EndShowShowcase);
		var scale = new Vector3 (1.2f, 1.2f, 1.2f);
		mShowcaseSequence.AddClip (Tween.ScaleTo (scale, 0.35f, EaseType.EaseInBack));
        mShowcaseSequence.Play ();
	}

    private void EndHideShowcase ()
    {
        // Clearing the reference lets KillExistingShowcase skip sequences that have already
        // finished.
        mShowcaseSequence = null;
    }

    private void EndShowShowcase ()
    {
        mShowcaseSequence = null;
    }

    public void KillExistingShowcase ()
    {
        if (mShowcaseSequence != null) {
            mShowcaseSequence.ForceKill ();
            mShowcaseSequence = null;
        }
    }


    public override void FocusSelect ()
    {
        if (mLocked) {
            // Logged at level 2 with the pie and slice so the blocked marker can be identified.
            Logger.Log ("Cannot select Level Progress Marker: " + mData.Pie + " , " + mData.Slice + " - Complete all levels first", 2, LogTag.Default);
            return;
        }

        Signal.Send(SigType.GoalMarkerSelected);
        Game.Instance.CurrentMapManager.PlayProgressSequence(this);
    }

    private void CalculateLockedState ()
    {
        
    }
}
