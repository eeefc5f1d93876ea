/*
 * Runs the scrollable level map. It places one marker per progress point of the current area along
 * LevelsPath, then moves a camera along the parallel Rail path as drag, touch, click and release
 * signals arrive. The camera's place is CamPercent, a fraction along both paths. ScrollView moves
 * it from drag input, DragPast lets it spring past either end, and SnapToMarker or SlideToMarker
 * tween it onto a marker's PathPercent. A string-keyed state machine, together with mHardLock and
 * mModalLock, decides when input is ignored. Initialize must run first, because it wires the
 * signals, the state machine, the markers and the camera in an order where later steps read what
 * earlier ones built.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Stores;

public class MapManager : MonoBehaviour
{
	#region Inspector Variables
	/// <summary>
	/// Height added above the levels path to get the look-at point whenever the camera is placed at
	/// a path fraction (ScrollView, UpdateCameraSnap, SettleOnMarker, AnimateCameraPush).
	/// </summary>
	[Range(0.0f, 5.0f)]
	public float LookAtPointOffset;
	
	/// <summary>
	/// Camera position as a fraction along Rail and LevelsPath, and Initialize resets it to 0. A
	/// value below 0 or above PathRightEdge means the user is dragging past an end: ScrollView
	/// hands that to DragPast, and AdjustTilt applies no tilt.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float CamPercent;
	
	public bool PreviewLevels;
	public bool PreviewCamera;
	
	/// <summary>
	/// Path the camera body rides on, sampled at CamPercent with iTween.PointOnPath.
	/// </summary>
	public iTweenPath Rail;
	public GameObject LookAt;
	/// <summary>
	/// Path the markers are laid on and the look-at target follows. The z of its first point is
	/// also the depth used to turn click positions into world positions.
	/// </summary>
	public iTweenPath LevelsPath;
	public GameObject LevelsContainer;
	
	public GameObject MapCamera;
	
	public Transform PerspectiveCanvas;
	
	/// <summary>
	/// Spacing budget per marker used by CalculateLevelDistribution to decide how much of the
	/// levels path the markers occupy.
	/// </summary>
	public float MaxLevelGap;
	
	public float LevelMarkerScale;
	
	public float TiltSensitivity;
	public float TiltMin;
	public float TiltMax;
	
	public Color TextColor;
	public Color AltTextColor;
	#endregion

	#region Public Member Variables
	public SliceCompleteBackgroundEffect Background {
		set { mBackground = value; }
		get { return mBackground; }
	}

	/// <summary>
	/// True while the map is Locked, revealing a quote or playing an intro. It is also true while
	/// mHardLock is set, which the Animate* calls and SettleOnMarker do, so input stays off even
	/// after the state moves on to Settling or Showcasing.
	/// </summary>
	public bool DisableInput
	{ 
		get { return mState.CurrentState == "Locked" || mState.CurrentState == "QuoteReveal" || mState.CurrentState == "Intro" || mHardLock; }
	}

	#region flags

	public bool ShowingPlayNextButton
	{
		get;
		set;
	}
	#endregion

	public ProgressSequencer ProgressSequence {
		get { return mProgressSequence; }
	}
	public IntroMarker LastCompletedIntroMarker {
		get { return mLastCompletedSliceMarker; }
	}
	public long CurrentLevel {
		get { return mLastCurrent.Id; }
	}

	/// <summary>
	/// Write-only switch. While true, HandleDrag, HandleLateDrag, HandleTouch and HandleClick
	/// return at once.
	/// </summary>
	public bool IsAutomated {
		set {
			mAutomated = value;
		}

	}

	public BaseMapMarker CurrentFocus
	{
		get{return mFocusMarker; }
	}
	#endregion

	#region Private Member Variables
	/// <summary>
	/// Read from Game on every access, so it follows whichever area is current at the time of the
	/// call. These are the progress points the markers are built from, in path order.
	/// </summary>
	private List<ProgressPoint> mAreaMarkers
	{
		get { return Game.Instance.ChapterList[Game.Instance.CurrentArea].Markers; }
	}
	
	//Default Variables
	private float ScrollSpeed = 0.2f;
	/// <summary>
	/// Live marker components. They start in placement order, but CompleteProgressMarker and
	/// CreateNewProgressMarker remove a marker and append its replacement at the end. List order
	/// then no longer matches path order, which affects GetNextLevel and GetNextProgressMarker.
	/// </summary>
	private List<BaseMapMarker> mLevels = new List<BaseMapMarker>();
	/// <summary>
	/// Largest overshoot DragPast allows past either end, as a fraction of the x span between the
	/// path start and the last marker.
	/// </summary>
	private float PathPercentOverageAllowance = 0.04f;
	
	//Marker Placement
	private BaseMapMarker mFocusMarker;
	
	//State Management
	private StateMachine mState;
	/// <summary>
	/// First child of MapCamera. The parent moves along the rail, while tilt shifts this child's
	/// local position and this child is the one turned to face LookAt.
	/// </summary>
	private GameObject MapCameraChild;
	
	private TypeSetter mLastQuote;
	private TypeSetter mLastAuthor;
	private TypeSetter mAuthorQuote;
	private int mArea;
	
	private MapHudController mUI;
	
	/// <summary>
	/// Last scroll step as a fraction of screen width. Its sign is reversed so that dragging right
	/// lowers CamPercent, and GetTargetMarker extrapolates from it on release.
	/// </summary>
	private float LastDrag;
	//Tracking Variables
	
	private float TouchPos;
	/// <summary>
	/// CurrentPos adds up raw finger x from drag deltas, and TrackerPos trails behind it. The gap
	/// between them is what actually scrolls the camera, which smooths motion (see ScrollView).
	/// </summary>
	private float CurrentPos;
	private float TrackerPos;
	private float mTrackerModifier;
	
	/// <summary>
	/// Path fraction of the last area marker, set by PlaceLevelMarkers. It is the right-hand scroll
	/// limit, and 0 is the left.
	/// </summary>
	private float PathRightEdge;

	private SliceCompleteBackgroundEffect mBackground;
	
	private TweenComp mQuoteRevealComp;
	
	//Map Marker Snap Animation
	private TweenSequence SnapSequence;

	//Drag Analytics
	private Vector2 mCurrentDragSpeed;
	private Vector3 mThisDrag;
	
	/// <summary>
	/// Accelerometer reading taken in InitializeCamera and used as neutral, so later tilt is
	/// measured relative to how the device was held at load.
	/// </summary>
	public Vector3 mTiltOffset;
	/// <summary>
	/// Starting camera, look-at and fraction captured just before a snap tween, so that
	/// UpdateCameraSnap can interpolate from them on each tween update.
	/// </summary>
	private Vector3 CameraSnapFrom;
	private Vector3 LookAtSnapFrom;
	private float CamPercentSnapFrom;
	
	/// <summary>
	/// Set by the Animate* calls and SettleOnMarker, and cleared by Showcase, Rest and EndSnap.
	/// HandleTouch checks it directly, and DisableInput includes it.
	/// </summary>
	private bool mHardLock;
	private bool mAnimateToIntro;
	private bool mAutomated;
	
	//Quote Control
	private MapQuoteController QuoteControl;
	
	/// <summary>
	/// The single player marker. ShowPlayer destroys the previous one before creating another.
	/// </summary>
	private PlayerMarker mPlayer;
	
	private BaseMapMarker mLastCurrent;
	
	/// <summary>
	/// Created by PlaceProgressMarker for a goal progress point. A later goal marker replaces it,
	/// so only the last goal placed keeps a sequencer.
	/// </summary>
	private ProgressSequencer mProgressSequence;
	private IntroMarker mLastCompletedSliceMarker;

	/// <summary>
	/// While true, every state setter other than ModalLock and ModalUnlock returns without effect,
	/// holding the map in Locked under a modal dialog.
	/// </summary>
	private bool mModalLock;
	#endregion
	
	#region Initialization
	/// <summary>
	/// Initializes the map manager.
	/// </summary>
	public void Initialize()
	{
		// Published on Game first; OnDestroy sets it back to null.
		Game.Instance.CurrentMapManager = this;
		
		PreviewCamera = false;
		PreviewLevels = false;
		
		ShowingPlayNextButton = false;
		
		// The camera starts at the path start, and the markers and tilt below are laid out before
		// anything moves it.
		CamPercent = 0.0f;

		// The HUD dialog may not be open, so its colors are refreshed only when it is found.
		MapHudController MapUI = (MapHudController)DialogManager.Instance.GetDialog("MapHUD");

		if(MapUI != null) {
			MapUI.RefreshColors();
		}

		// All input arrives as signals. Each handler filters itself by state, lock flags and
		// mAutomated rather than being unregistered.
		Signal.AddListener<Vector2, Vector2>(SigType.HoldingDown, HandleDrag, true);
		Signal.AddListener<Vector2>(SigType.Release, HandleRelease, true);
		Signal.AddListener<Vector2>(SigType.TouchDown, HandleTouch, true);
		Signal.AddListener(SigType.RefreshMapScene, HandleMapRefresh, true); 
		Signal.AddListener<Vector2>(SigType.Click, HandleClick, true);
		// Each drag closes one fifth of the gap between the finger and the tracker; see
		// ScrollView.
		mTrackerModifier = 0.2f;
		Signal.AddListener(SigType.BackButton, HandleBackButtonPress, true);
		Signal.AddListener(SigType.FiveFingerTouch, HandleFiveFingerTouch, true);
		
		// Replaces the 0.2 default with 0.4. Together with the tracker factor, this sets how far
		// one swipe scrolls.
		ScrollSpeed = 0.4f;
		
		//Initialize State Machine
		MapCameraChild = MapCamera.transform.GetChild(0).gameObject;
		// The state machine must exist before InitializeCamera calls Rest, and MapCameraChild just
		// above must be set before InitializeCamera aims it.
		StartStateMachine();

		//Initialize Markers
		PlaceLevelMarkers();

		//Initialize Tilt
		InitializeCamera();

		// PlaceLevelMarkers creates the progress sequencer when it finds a goal progress point, so
		// the sequence can only be started after markers are placed.
		if(ProgressSequence != null) {
			ProgressSequence.StartSequence();
		}

		// QuoteControl is used later by ShowQuote, HideQuote and the quote hit test in
		// HandleClick.
		QuoteControl = (MapQuoteController)DialogManager.Instance.Show("MapQuoteDialog");

		Signal.Send<int>(SigType.MapLoaded, mArea);
		Game.Instance.SetState(GameState.Map);
		// Map music starts 2 seconds after load.
		float delay = 2.0f;
		MusicManager.Instance.StartMapMusic(delay);
	}

	/// <summary>
	/// Starts the state machine.
	/// </summary>
	private void StartStateMachine()
	{
		// States are plain strings. DisableInput and the handlers compare CurrentState against the
		// same literals, so renaming one here needs matching edits there. The machine begins in
		// Rest.
		mState = new StateMachine("Map");
		
		mState.CreateState("Rest");
		mState.CreateState("Scrolling");
		mState.CreateState("Settling");
		mState.CreateState("Showcasing");
		mState.CreateState("Locked");
		mState.CreateState("QuoteReveal");
		mState.CreateState("Intro");
		
		mState.Begin("Rest");
	}

	/// <summary>
	/// Places the level markers.
	/// </summary>
	private void PlaceLevelMarkers()
	{
		Logger.Log("Placing Level Markers", 1, LogTag.Map);

		// In the editor outside play mode, no markers are spawned.
		if(!Application.isPlaying) {
			return;
		}

		// With no chapters, mAreaMarkers would index an empty list, so placement stops here and
		// PathRightEdge keeps its previous value.
		if (Game.Instance.ChapterList.Count == 0)
		{
			return;
		}
		
		//determine how many levels to display
		float percentInterval = CalculateLevelDistribution();
		// Only Level markers advance this counter, which starts at 1. Progress and portal markers
		// take the number of the next level without increasing it, and intro and gift markers do
		// not use it.
		int order = 1;
		Logger.Log("Marker Count = "+mAreaMarkers.Count.ToString(), 1, LogTag.Map);

		for (int i = 0; i < mAreaMarkers.Count; i++)
		{
			// Markers sit at evenly spaced fractions starting at 0. With an interval of 0.05,
			// marker 3 is at fraction 0.15, and its world position is sampled from LevelsPath
			// there.
			float percent = percentInterval * i;
			Vector3 position = iTween.PointOnPath(LevelsPath.GetPath(), percent);
			if(mAreaMarkers[i].Type == MapMarkerType.Level) {
				PlaceLevelMarker(order, mAreaMarkers[i], position, percent);
				order++;
			} else if(mAreaMarkers[i].Type == MapMarkerType.Progress) {
				// A progress point whose slice already has a theme is shown as an intro marker
				// instead of a progress marker.
				if(Game.Instance.Progress.SliceHasTheme(mAreaMarkers[i].Pie, mAreaMarkers[i].Slice)) {
					PlaceIntroMarker(mAreaMarkers[i], position, percent);
				} else {
					PlaceProgressMarker(order, mAreaMarkers[i], position, percent);
				}
				
			} else if(mAreaMarkers[i].Type == MapMarkerType.Portal) {
				PlacePortalMarker(order, mAreaMarkers[i], position, percent);
			} else if(mAreaMarkers[i].Type == MapMarkerType.Intro) {
				PlaceIntroMarker(mAreaMarkers[i], position, percent);
			} else if(mAreaMarkers[i].Type == MapMarkerType.Gift) {
                PlaceGiftMarker(mAreaMarkers[i], position, percent);
			}

			// The last point's fraction becomes the scroll limit. With ten markers at interval
			// 0.05, PathRightEdge is 0.45.
			if(i == mAreaMarkers.Count-1) {
				PathRightEdge = percent;
			}
		}
	}

	/// <summary>
	/// Places the portal marker.
	/// </summary>
	/// <returns>The portal marker.</returns>
	/// <param name="order">Order.</param>
	/// <param name="data">Data.</param>
	/// <param name="position">Position.</param>
	/// <param name="percent">Percent.</param>
	private PortalMarker PlacePortalMarker(int order, ProgressPoint data, Vector3 position, float percent)
	{
		GameObject markerObject = ResourceManager.Create("PortalMarker");
		
		markerObject.transform.SetParent(this.gameObject.transform, false);
		// Parented without keeping the world position, then placed in world space, so the map's
		// own transform does not offset it.
		markerObject.transform.position = position;
		markerObject.transform.localScale = Vector3.one * LevelMarkerScale;
		
		PortalMarker marker = markerObject.GetComponent<PortalMarker>();
		marker.Initialize(data, order, percent);
		// Draw order comes from depth as 500 + (35 - z) * 4, rounded. z = 35 gives 500, z = 30
		// gives 520 and z = 40 gives 480, so a smaller z gets a larger order. The same formula is
		// used for every marker type.
		marker.DrawOrder = Mathf.RoundToInt(500.0f + (35.0f - position.z) * 4);
		
		mLevels.Add(marker);
		
		return marker;
	}

	/// <summary>
	/// Places the progress marker.
	/// </summary>
	/// <returns>The progress marker.</returns>
	/// <param name="order">Order.</param>
	/// <param name="data">Data.</param>
	/// <param name="position">Position.</param>
	/// <param name="percent">Percent.</param>
	private ProgressMarker PlaceProgressMarker(int order, ProgressPoint data, Vector3 position, float percent)
	{
		GameObject markerObject = ResourceManager.Create("ProgressMarker");
		
		markerObject.transform.SetParent(this.gameObject.transform, false);
		markerObject.transform.position = position;
		markerObject.transform.localScale = Vector3.one * LevelMarkerScale;
		
		ProgressMarker marker = markerObject.GetComponent<ProgressMarker>();
		marker.Initialize(data, order, percent);
		marker.DrawOrder = Mathf.RoundToInt(500.0f + (35.0f - position.z) * 4);
		
		mLevels.Add(marker);
		
		// Only a goal point builds a sequencer, and building one replaces any earlier sequencer.
		if(data.Goal) {
			// When the goal already has a theme, it is replaced by the theme of the slice that
			// GetLastPieSlice reports for this pie and slice. The new theme is written into the
			// shared progress point itself.
			if(data.Theme != default(LifeFocusType)) {
				int pie = data.Pie;
				int slice = data.Slice;
				
				Game.Instance.Progress.GetLastPieSlice(data.Pie, data.Slice, out pie, out slice);
				LifeFocusType theme = Game.Instance.Progress.GetSliceTheme(pie, slice);
				data.Theme = theme;
			}

			// The marker's lock state is captured once, when the sequencer is created.
			mProgressSequence = new ProgressSequencer(data, position, percent, marker.Locked);
		}
		
		return marker;
	}

	/// <summary>
	/// Places the level marker.
	/// </summary>
	/// <returns>The level marker.</returns>
	/// <param name="order">Order.</param>
	/// <param name="data">Data.</param>
	/// <param name="position">Position.</param>
	/// <param name="percent">Percent.</param>
	private LevelMarker PlaceLevelMarker(int order, ProgressPoint data, Vector3 position, float percent)
	{
		GameObject markerObject = ResourceManager.Create("LevelMarkerNew");
		
		markerObject.transform.SetParent(this.gameObject.transform, false);
		markerObject.transform.position = position;
		markerObject.transform.localScale = Vector3.one * LevelMarkerScale;
		
		LevelMarker marker = markerObject.GetComponent<LevelMarker>();

		// Without a LevelMarker component the method returns null and nothing is added to mLevels,
		// so that level takes no part in snapping, clicks or showcasing.
		if(marker == null) {
			Logger.Log("Error Loading Level Marker.", 4);
			return null;
		}

		marker.Initialize(data, order, percent);
		marker.SetTheme(Game.Instance.Progress.GetSliceTheme(data.Pie, data.Slice));
		marker.DrawOrder = Mathf.RoundToInt(500.0f + (35.0f - position.z) * 4);
		
		// A friend at a higher level is picked at random. If that friend has a large profile
		// image, its bytes are decoded into a texture; LoadImage resizes the texture to the image,
		// so 200x200 is only the starting size.
		int ultimateLevelOrder = Game.Instance.GetUltimateLevelOrder(data.Id);
		FacebookManager.FacebookFriend[] friendsAbove = FacebookManager.Instance.GetFriendsAtHighLevel(ultimateLevelOrder);
		if(friendsAbove != null && friendsAbove.Length > 0 && order > 0) {
			int index = UnityEngine.Random.Range(0, friendsAbove.Length);
			if(friendsAbove[index].ProfileImagesBytes.ContainsKey(FacebookManager.PictureSize.large.ToString())) {
				Texture2D profile = new Texture2D(200, 200);
				profile.LoadImage(friendsAbove[index].ProfileImagesBytes[FacebookManager.PictureSize.large.ToString()]);
				if(profile != null) {
					marker.SetFriendArea(profile);
				}
			}
		}
		mLevels.Add(marker);
		
		return marker;
	}

	/// <summary>
	/// Places the intro marker.
	/// </summary>
	/// <returns>The intro marker.</returns>
	/// <param name="data">Data.</param>
	/// <param name="position">Position.</param>
	/// <param name="percent">Percent.</param>
	private IntroMarker PlaceIntroMarker(ProgressPoint data, Vector3 position, float percent)
	{
		// Intro markers keep their prefab scale rather than LevelMarkerScale, and they always get
		// order 0.
		GameObject markerObject = ResourceManager.Create("IntroMarker");
		
		markerObject.transform.SetParent(this.gameObject.transform, false);
		markerObject.transform.position = position;
		
		IntroMarker marker = markerObject.GetComponent<IntroMarker>();

		if(marker == null) {
			Logger.Log("Error Loading Intro Marker.", 3);
			return null;
		}

		marker.Initialize(data, 0, percent);
		marker.DrawOrder = Mathf.RoundToInt(500.0f + (35.0f - position.z) * 4);
		mLevels.Add(marker);

		return marker;
	}

    /// <summary>
    /// Places the gift marker.
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="position">Position.</param>
    /// <param name="percent">Percent.</param>
    public void PlaceGiftMarker(ProgressPoint data, Vector3 position, float percent)
	{
		
	}
	#endregion

	#region Update
	/// <summary>
	/// Plays the progress sequence.
	/// </summary>
	/// <param name="marker">Marker.</param>
	public void PlayProgressSequence(ProgressMarker marker)
	{
		// Without a sequencer the call only logs the marker's data.
		if(mProgressSequence == null) {
			Logger.Log("Progress Sequence is Null", 3, LogTag.Map);
			Logger.Log("Marker Theme: "+marker.Data.Theme+" - Pie: "+marker.Data.Pie+" - Slice: "+marker.Data.Slice+" - Goal: "+marker.Data.Goal, 2, LogTag.Map);
			return;
		}
		
		Logger.Log("Playing Progress Sequence for: Pie-"+mProgressSequence.MarkerData.Pie+"Slice-"+mProgressSequence.MarkerData.Pie, 1, LogTag.Map);
		// The map is locked before the sequence plays and stays Locked until another call such as
		// Resume or Rest changes the state.
		Lock();
		mProgressSequence.PlaySequence();
	}

	/// <summary>
	/// Records the neutral tilt, fixes the tilt sensitivity at 0.5, aims the camera child and
	/// enters Rest. Rest also clears mHardLock.
	/// </summary>
	private void InitializeCamera()
	{
		Logger.Log("Initializing Map Camera", 1, LogTag.Map);
		mTiltOffset = InputManager.Instance.LastTilt;
		TiltSensitivity = 0.5f;
		
		MapCameraChild.transform.LookAt(LookAt.transform);
		
		Rest();
	}

	/// <summary>
	/// Calculates the level distribution.
	/// </summary>
	/// <returns>The level distribution.</returns>
	private float CalculateLevelDistribution()
	{
		Logger.Log("Calculating Level Distribution", 1, LogTag.Map);
		
		// Example: a path 100 units long, MaxLevelGap 5 and 10 markers give a placementLength of
		// 50. That is under 100, so the multiplier is 0.5 and the interval is 0.05, and markers
		// land at fractions 0 to 0.45. With 30 markers, placementLength is 150, the multiplier is
		// 1 and the interval is 1/30. With no markers the result is not a number, but the placing
		// loop then runs zero times.
		float totalPathLength = iTween.PathLength(LevelsPath.GetPath());

		float placementLength = MaxLevelGap * mAreaMarkers.Count;
		
		float multiplier = totalPathLength < placementLength ? 1.0f : placementLength / totalPathLength;

		return multiplier / mAreaMarkers.Count;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		
		// The sequencer is ticked before tilt on every frame.
		if (mProgressSequence != null) {
			mProgressSequence.Update();
		}

		AdjustTilt();
	}
	
	/// <summary>
	/// Lates the update.
	/// </summary>
	private void LateUpdate()
	{
	}
	#endregion

	#region Release 
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		Signal.RemoveListener<Vector2, Vector2>(SigType.HoldingDown, HandleDrag);
		Signal.RemoveListener<Vector2>(SigType.Release, HandleRelease);
		Signal.RemoveListener<Vector2>(SigType.TouchDown, HandleTouch);
		Signal.RemoveListener(SigType.RefreshMapScene, HandleMapRefresh); 
		Signal.RemoveListener<Vector2>(SigType.Click, HandleClick);
		Signal.RemoveListener(SigType.BackButton, HandleBackButtonPress);

		// Objects created by the sequencer are destroyed together with the map.
		if(ProgressSequence != null) {
			ProgressSequence.DestroyObjects();
		}

		if(mAuthorQuote != null) {
			mAuthorQuote.Terminate();
		}

		Game.Instance.CurrentMapManager = null;
	}

	
	#endregion

	#region Showcasing
	/// <summary>
	/// Shows the level markers.
	/// </summary>
	/// <param name="time">Time.</param>
	/// <param name="delay">Delay.</param>
	/// <param name="playerAtCurrent">If set to <c>true</c> player at current.</param>
	/// <param name="focus">Focus.</param>
	private void ShowLevelMarkers(float time, float delay, bool playerAtCurrent, BaseMapMarker focus)
	{
		// If focus is not in mLevels, index 0 is treated as the focus. focus itself must not be
		// null.
		int focusId = 0;
		for (int i = 0; i < mLevels.Count; i++) {
			if(mLevels[i].Id == focus.Id) {
				focusId = i;
				break;
			}
		}

		BaseMapMarker playerMarkerTarget = GetMarkerForPlayer(playerAtCurrent);
		
		for (int i = 0; i < mLevels.Count; i++) {
			// Markers reveal outward from the focus. Each step of list distance adds 0.07 s, so
			// with delay 0.75 a marker three places away starts at 0.96 s.
			int dist = Mathf.Abs(focusId-i);
			// The marker the player stands on calls ShowPlayer from its show callback, so the
			// player appears only after that marker has appeared.
			if(playerMarkerTarget != null && playerMarkerTarget.Id == mLevels[i].Id) {
				mLevels[i].Show(time, delay + (dist * 0.07f), () => {
					ShowPlayer(playerAtCurrent);
				});
			} else {
				mLevels[i].Show(time, delay + (dist * 0.07f));
			}

		}
	}
	
	/// <summary>
	/// Shows the player.
	/// </summary>
	/// <param name="playerAtCurrent">If set to <c>true</c> player at current.</param>
	private void ShowPlayer(bool playerAtCurrent)
	{
		// When no marker can be found for the player, no player marker is created.
		BaseMapMarker marker = GetMarkerForPlayer(playerAtCurrent);
		if(marker == null) {
			return;
		}

		if(mPlayer != null) {
			Destroy(mPlayer.gameObject);
		}
		
		GameObject playerObject = ResourceManager.Create("PlayerMarker");
		// SetParent here keeps the world position; PlaceAboveMarker then positions it.
		playerObject.transform.SetParent(LevelsContainer.transform);

		mPlayer = playerObject.GetComponent<PlayerMarker>();
		mPlayer.Initialize();
		// When not placing at the current marker, the player is placed above the last marker and
		// is also given the current marker.
		if(playerAtCurrent) {
			mPlayer.PlaceAboveMarker(marker);
		} else {
			BaseMapMarker currentMarker = GetMarkerForPlayer(true);
			mPlayer.PlaceAboveMarker(marker, currentMarker);
		}
	}
	#endregion
	
	#region Tracking
	/// <summary>
	/// Adjusts the tilt.
	/// </summary>
	private void AdjustTilt()
	{
		// While the camera is past either end, tilt is not applied, so DragPast's positioning is
		// left as is.
		if(CamPercent < 0 || CamPercent > PathRightEdge) {
			return;
		}
		if(Application.isPlaying) {
			Vector3 accelerometerTilt = InputManager.Instance.LastTilt - mTiltOffset;
			// Vertical tilt counts at half strength. A tilt change of (0.4, 0.4) with sensitivity
			// 0.5 gives (0.2, 0.1), and the child is moved the opposite way to (-0.2, -0.1) and
			// then re-aimed at LookAt.
			Vector3 finalTilt = new Vector3(accelerometerTilt.x * TiltSensitivity, accelerometerTilt.y * TiltSensitivity * 0.5f, 0);
			MapCameraChild.transform.localPosition = new Vector3(-finalTilt.x, -finalTilt.y, 0);
			MapCameraChild.transform.LookAt(LookAt.transform);
		}
	}
	#endregion
	
	#region State Management
	/// <summary>
	/// Modals the lock.
	/// </summary>
	public void ModalLock()
	{
		// ModalLock and ModalUnlock set the state without checking the flag, so they are the only
		// way in and out of the modal hold.
		mModalLock = true;
		mState.ForceSetState("Locked");
	}
	
	/// <summary>
	/// Modals the unlock.
	/// </summary>
	public void ModalUnlock()
	{
		mModalLock = false;
		mState.ForceSetState("Rest");
	}
	
	/// <summary>
	/// Locks this instance.
	/// </summary>
	public void Lock()
	{
		if(mModalLock) {
			return;
		}
		mState.ForceSetState("Locked");
	}
	
	/// <summary>
	/// Resume map.
	/// </summary>
	public void Resume()
	{
		if(mModalLock) {
			return;
		}
		mState.SetState("Rest");
	}
	
	/// <summary>
	/// Showcase focused marker.
	/// </summary>
	public void Showcase()
	{
		if(mModalLock || mAnimateToIntro) {
			return;
		}
		// Reaching Showcasing ends any hard lock, which re-enables input once a settle completes.
		mHardLock = false;
		mState.ForceSetState("Showcasing");
	}
	
	/// <summary>
	/// Settle.
	/// </summary>
	public void Settle()
	{
		if(mModalLock) {
			return;
		}
		mState.ForceSetState("Settling");
	}
	
	/// <summary>
	/// Rest.
	/// </summary>
	public void Rest()
	{
		if(mModalLock) {
			return;
		}
		mHardLock = false;
		mState.ForceSetState("Rest");
	}
	
	/// <summary>
	/// Perform progress animation.
	/// </summary>
	public void Intro()
	{
		if(mModalLock) {
			return;
		}
		mState.ForceSetState("Intro");
	}
	
	/// <summary>
	/// Quotes the reveal.
	/// </summary>
	public void QuoteReveal()
	{
		if(mModalLock) {
			return;
		}
		mState.ForceSetState("QuoteReveal");
	}
	
	/// <summary>
	/// Scrolling.
	/// </summary>
	public void Scrolling()
	{
		if(mModalLock) {
			return;
		}
		mState.ForceSetState("Scrolling");
	}

	/// <summary>
	/// Turns the progress marker for a pie and slice into an intro marker at the same spot, and
	/// focuses it.
	/// </summary>
	public void CompleteProgressMarker(int pie, int slice, LifeFocusType theme) {
		int index = -1;
		for (int i = 0; i < mLevels.Count; i++) {
			if(mLevels[i].Data.Pie == pie && mLevels[i].Data.Slice == slice && mLevels[i].MarkerType == MapMarkerType.Progress) {
				index = i;
				break;
			}
		}

		// With no matching progress marker, the camera slides to the player's current marker
		// instead.
		if(index == -1 || mLevels[index].MarkerType != MapMarkerType.Progress) {
			GoToPlayerMarker();
			return;
		}

		// The same progress point object is marked complete and given the theme, then reused for
		// the new intro marker at the old position and path fraction.
		ProgressPoint data = mLevels[index].Data;
		data.Complete = true;
		data.Theme = theme;

		Vector3 position = mLevels[index].gameObject.transform.position;
		float percent = mLevels[index].PathPercent;
		
		mLevels[index].Terminate();
		Destroy(mLevels[index].gameObject);

		// The replacement is appended at the end of mLevels, so the index handed to the sequencer
		// below is the old marker's list position.
		mLevels.RemoveAt(index);
		IntroMarker marker = PlaceIntroMarker(data, position, percent);
		// The player is rebuilt over the current marker once the intro marker has shown.
		marker.Show(0.5f, 0.0f, () => { ShowPlayer(true); });

		mLastCompletedSliceMarker = marker;

		mFocusMarker = marker;
		marker.SetFocusSelected();

		if(ProgressSequence != null) {
			ProgressSequence.NewCompletedMarker = index;
		}
	}

	/// <summary>
	/// Upgrades the first progress marker at or after indexOfLastCompleted in mLevels into a goal
	/// with the given theme.
	/// </summary>
	public void CreateNewProgressMarker(int pie, int slice, LifeFocusType theme, int indexOfLastCompleted) {
		int index = GetNextProgressMarker(indexOfLastCompleted);

		if(index == -1) {
			return;
		}

		BaseMapMarker marker = mLevels[index];
		marker.Data.Goal = true;
		marker.Data.Theme = theme;
		ProgressPoint data = marker.Data;
		
		float percent = mLevels[index].PathPercent;
		// The position is recomputed from the path fraction rather than read from the old marker's
		// transform.
		Vector3 position = iTween.PointOnPath(LevelsPath.GetPath(), percent);
		
		mLevels[index].Terminate();
		Destroy(mLevels[index].gameObject);
		
		mLevels.RemoveAt(index);
		
		// The list index is passed as the display order. Because Goal is now true,
		// PlaceProgressMarker replaces mProgressSequence with one built for this marker.
		PlaceProgressMarker(index, data, position, percent);
	}

	/// <summary>
	/// Scans mLevels in list order from startIndex and returns -1 when no progress marker follows.
	/// </summary>
	public int GetNextProgressMarker(int startIndex) {
		for (int i = startIndex; i < mLevels.Count; i++) {
			if(mLevels[i].MarkerType == MapMarkerType.Progress) {
				return i;
			}
		}

		return -1;
	}

	#endregion
	
	#region Interactions
	/// <summary>
	/// Handles the drag.
	/// </summary>
	/// <param name="thisDrag">This drag.</param>
	/// <param name="totalDrag">Total drag.</param>
	public void HandleDrag(Vector2 thisDrag, Vector2 totalDrag)
	{		
		if(DisableInput || mAutomated) {
			return;
		}

		// Any drag moves the map into Scrolling and drops the current showcase, even when the
		// delta is too small to scroll.
		if(!mState.Is("Scrolling")) {
			Scrolling();
		}
		
		if(mFocusMarker != null) {
			HideShowcaseLevel();
		}
		
		// Deltas with a magnitude under 1 switch state but do not move the camera.
		if(thisDrag.magnitude < 1.0f) {
			return;
		}
		
		// Stored so that HandleLateDrag can replay the last delta.
		mThisDrag = thisDrag;
		ScrollView(mThisDrag);
	}

	/// <summary>
	/// Handles the late drag.
	/// </summary>
	private void HandleLateDrag()
	{		
		if(DisableInput || mAutomated) {
			return;
		}
		
		if(mState.Is("Scrolling")) {
			ScrollView(mThisDrag);
		}
	}

	/// <summary>
	/// Handles the touch.
	/// </summary>
	/// <param name="pos">Position.</param>
	public void HandleTouch(Vector2 pos)
	{
		if(mHardLock || mAutomated) {
			return;
		}
		// Touches are ignored during a quote reveal.
		if(mState.CurrentState == "QuoteReveal") {
			return;
		}

		// All three trackers are reset to the finger's x, so the first drag of a gesture starts
		// from a zero gap.
		TouchPos = pos.x;
		CurrentPos = TouchPos;
		TrackerPos = TouchPos;
		
		if(!DisableInput) {
			// Touching stops any running snap tween where it is and returns to Rest.
			EndSnap();
		}
	}

	/// <summary>
	/// Handles the click.
	/// </summary>
	/// <param name="pos">Position.</param>
	public void HandleClick(Vector2 pos)
	{
		if(mAutomated) {
			return;
		}

		// During an intro, a click still selects a focused intro marker, even though DisableInput
		// blocks everything below.
		if(mState.CurrentState == "Intro" && mFocusMarker != null && mFocusMarker.MarkerType == MapMarkerType.Intro) {
			mFocusMarker.FocusSelect();
		}

		if(DisableInput) {
			return;
		}

		if(Game.Instance.Tutorials.GameLocked) {
			return;
		}

		// The click is projected into the world at the depth of the levels path's first point, and
		// markers are then hit-tested on x and y only.
		Vector3 pointOnScreen = MapCamera.GetComponentInChildren<Camera>().ScreenToWorldPoint(new Vector3(pos.x, pos.y, LevelsPath.GetPath()[0].z));	
		Vector3 uiPoint = CameraManager.Instance.GetCamera("UI").ScreenToWorldPoint(new Vector3(pos.x, pos.y));
		BoxCollider2D quoteBounds = QuoteControl.GetQuoteBoundingBox();
		// The quote box lives in UI space, so it is tested with the UI camera's projection.
		if(quoteBounds != null &&  quoteBounds.OverlapPoint(new Vector2(uiPoint.x, uiPoint.y))) {
			QuoteControl.LaunchQuoteJournal();
		}
		
		
		// Every marker under the click is handled. A click on the focused marker selects it. A
		// click on another marker snaps to it without the showcase trigger and selects it when the
		// tween completes.
		for (int i = 0; i < mLevels.Count; i++) {
			CircleCollider2D collider = mLevels[i].Collider.GetComponent<CircleCollider2D>();
			if(collider.OverlapPoint(new Vector2(pointOnScreen.x, pointOnScreen.y))) {
				Logger.Log("MARKER HIT!!!", 1, LogTag.Interactions);
				if(mFocusMarker == mLevels[i]) {
					mFocusMarker.FocusSelect();
				} else {
					Settle();
					HideShowcaseLevel();
					SnapToMarker(mLevels[i], 1.0f, false, true);
				}
			}
		}
	}

	/// <summary>
	/// Handles the release.
	/// </summary>
	/// <param name="pos">Position.</param>
	public void HandleRelease(Vector2 pos)
	{
		if(DisableInput) {
			return;
		}

		if(!mState.Is("Scrolling")) {
			return;
		}
		
		// Picks the marker nearest to where the drag was heading; see GetTargetMarker.
		BaseMapMarker targetMarker = GetTargetMarker();

		if(targetMarker == null) {
			return;
		}
		// When the camera has been dragged past an end, the edge snap is used, which eases only
		// the camera's x back.
		if(CamPercent > PathRightEdge || CamPercent < 0) {
			SnapToMarkerFromEdge(targetMarker);
		} else {
			SnapToMarker(targetMarker, 1.0f, true, false);
		}
	}

	/// <summary>
	/// Hides the showcase, waits 1 s, then destroys and rebuilds every marker from the current
	/// area's data. After that it snaps to the first level at twice the normal time and reveals the
	/// markers outward from it.
	/// </summary>
	public void HandleMapRefresh() {
		HideShowcaseLevel();
		Wait.For(1.0f, () => {
			for (int i = 0; i < mLevels.Count; i++) {
				Destroy(mLevels[i].gameObject);
				if(mProgressSequence != null) {
					mProgressSequence.DestroyObjects();
					mProgressSequence = null;
				}
			}
			mLevels.Clear();
			PlaceLevelMarkers();
			BaseMapMarker target = GetFirstLevel();
			SnapToMarker(target, 2.0f, true);
			ShowLevelMarkers(1.0f, 0.75f, false, target);
		});
	}


	public void HandleFiveFingerTouch() {
		DialogManager.Instance.Show("DebugMainMenu");
	}

	/// <summary>
	/// Ignored while the map is Locked or while one of the listed dialogs is active. Otherwise the
	/// map is locked under a quit prompt.
	/// </summary>
	private void HandleBackButtonPress() {
		if (mState.CurrentState == "Locked" ||
			DialogManager.Instance.IsActiveUI("GenericChoiceDialog") ||
		    DialogManager.Instance.IsActiveUI("PreGameDialog") ||
		    DialogManager.Instance.IsActiveUI("PowerUpStoreDialog") ||
		    DialogManager.Instance.IsActiveUI("PurchaseReviewDialog") ||
		    DialogManager.Instance.IsActiveUI("MoveLivesDialog") ||
            DialogManager.Instance.IsActiveUI("RateAppDialog")) {
			return;
		}
				
		Lock();
		
		GenericChoiceDialog dialog = DialogManager.Instance.Show<GenericChoiceDialog>("GenericChoiceDialog");
		dialog.SetData("Exit Bold Moves?", "Are you sure you want to quit?", QuitApp, CancelQuitApp);
	}

	private void QuitApp() {
		Debug.Log("User quit the application");
		Application.Quit();
	}

	/// <summary>
	/// Declining the quit closes the prompt and returns the map to Rest.
	/// </summary>
	private void CancelQuitApp() {
		DialogManager.Instance.Remove("GenericChoiceDialog");
		Resume();
	}

	
	#region Quote Related
	/// <summary>
	/// Relies on mLastCompletedSliceMarker having been set by CompleteProgressMarker.
	/// </summary>
	public void FinishRevealIntroCard(int pie, LifeFocusType theme) {
		mLastCompletedSliceMarker.FinishThemeSelectReveal();
	}

	#endregion

	/// <summary>
	/// Re-themes every marker whose id is in levels. A marker that is current but locked is
	/// activated first.
	/// </summary>
	public void SetThemeOnLevels(List<long> levels, LifeFocusType theme) {
		for (int i = 0; i < mLevels.Count; i++) {
			if(levels.Contains(mLevels[i].Id)) {
				if(mLevels[i].IsCurrent && mLevels[i].Locked) {
					mLevels[i].SetActive();
				}
				mLevels[i].SetTheme(theme);
			}
		}
	}

	/// <summary>
	/// Activates only the first marker whose id matches.
	/// </summary>
	public void ActivateLevel(long id) {
		for (int i = 0; i < mLevels.Count; i++) {
			if(id == mLevels[i].Id) {
				mLevels[i].SetActive();
				return;
			}
		}
	}

	#endregion
	
	#region Map Movement
	/// <summary>
	/// Scrolls the view.
	/// </summary>
	/// <param name="drag">Drag.</param>
	private void ScrollView(Vector2 drag)
	{
		// Worked example with a screen 1000 wide, tracker factor 0.2 and ScrollSpeed 0.4. After a
		// touch at x 500, a drag of +50 makes CurrentPos 550, a change of 50 and a modifier of 10.
		// TrackerPos becomes 510, LastDrag becomes -0.01, and CamPercent drops by 0.004.
		CurrentPos += drag.x;
		
		//change in position
		float change = CurrentPos - TrackerPos;
		
		//calculate drag slowdowns
		float modifier = change * mTrackerModifier;
		
		//update the tracking position
		TrackerPos += modifier;
		
		// The sign is reversed so that dragging right moves the camera toward the path start.
		LastDrag = -modifier / Screen.width;

		//compare drag and set camera
		CamPercent += LastDrag * ScrollSpeed;
		
		// Past either end, the camera is pushed sideways by DragPast instead of following the
		// rail, and the look-at point is left in place.
		if(CamPercent < 0) {
			DragPast(false, LastDrag * ScrollSpeed);
		} else if(CamPercent > PathRightEdge) {
			DragPast(true, LastDrag * ScrollSpeed);
		} else {
			// Camera and look-at point sample their two paths at the same fraction, so the camera
			// stays level with the marker it passes.
			Vector3 position = iTween.PointOnPath(Rail.GetPath(), CamPercent);
			MapCamera.transform.position = position;
			
			Vector3 lookAtPosition = iTween.PointOnPath(LevelsPath.GetPath(), CamPercent) + new Vector3(0, LookAtPointOffset, 0);
			LookAt.transform.position = lookAtPosition;
			
			MapCameraChild.transform.LookAt(LookAt.transform);
		}
	}

	/// <summary>
	/// Drags the past.
	/// </summary>
	/// <param name="right">If set to <c>true</c> right.</param>
	/// <param name="lastChange">Last change.</param>
	private void DragPast(bool right, float lastChange)
	{
		// The x span from the path start to the last marker sets how far an overshoot may push.
		float leftOfPath = LevelsPath.GetPath()[0].x;
		float rightOfPath = iTween.PointOnPath(LevelsPath.GetPath(), PathRightEdge).x;
		
		float diff = rightOfPath - leftOfPath;

		if(right) {			
			// The overshoot is capped at 0.1 and scaled to 0..1, then eased from 0 toward diff *
			// 0.04. With an overshoot of 0.05 and a span of 50, the ease is halfway through its
			// input on a push that tops out at 2 units.
			float percent = Mathf.Min(CamPercent - PathRightEdge, 0.1f) * 10;
			float push = Easing.EaseFunction(EaseType.EaseOutQuint)(0, diff * PathPercentOverageAllowance, percent);
			
			Vector3 position = iTween.PointOnPath(Rail.GetPath(), PathRightEdge);
			MapCamera.transform.position = position + new Vector3(push, 0, 0);
		} else {
			float percent = Mathf.Min(-(CamPercent), 0.1f) * 10;
			float push = Easing.EaseFunction(EaseType.EaseOutQuint)(0, diff * PathPercentOverageAllowance, percent);
			
			// Past the start, the camera is pinned at the rail's first point and pushed left by
			// the eased amount.
			Vector3 position = iTween.PointOnPath(Rail.GetPath(), 0);
			MapCamera.transform.position = position + new Vector3(-push, 0, 0);
		}
	}
	#endregion

	#region Marker Placement
	/// <summary>
	/// Gets the target marker.
	/// </summary>
	/// <returns>The target marker.</returns>
	private BaseMapMarker GetTargetMarker()
	{
		if (mLevels.Count == 0)
		{
			return null;
		}
		
		// Projects 1.5 times the last drag step ahead, clamped to 0..1. With CamPercent 0.3 and
		// LastDrag 0.02, the target fraction is 0.33.
		float nextCamPercent = CamPercent + (LastDrag * 1.5f);
		
		if(nextCamPercent < 0.0f) {
			nextCamPercent = 0.0f;
		}
		
		if(nextCamPercent > 1.0f) {
			nextCamPercent = 1.0f;
		}
		
		Vector3 snapTargetPosition = iTween.PointOnPath(LevelsPath.GetPath(), nextCamPercent);
		
		// Markers are compared by x distance only, starting from 100. If none lies within 100
		// units, the first marker in the list is returned.
		float closestMarkerDistance = 100.0f;
		int closestMarkerIndex = 0;
		
		for (int i = 0; i < mLevels.Count; i++)
		{
			float mapMarkerX = mLevels[i].gameObject.transform.position.x;
			
			float xDiff = Mathf.Abs(snapTargetPosition.x - mapMarkerX);
			if(xDiff < closestMarkerDistance)
			{
				closestMarkerDistance = xDiff;
				closestMarkerIndex = i;
			}
		}
		
		return mLevels[closestMarkerIndex];
	}

	/// <summary>
	/// Gets the target marker.
	/// </summary>
	/// <returns>The target marker.</returns>
	/// <param name="camPercent">Cam percent.</param>
	private BaseMapMarker GetTargetMarker(float camPercent)
	{
		// Same x-nearest search without extrapolation. AnimateToPercent and SlideToPercent pass it
		// an already scaled fraction.
		Vector3 markerTargetPosition = iTween.PointOnPath(LevelsPath.GetPath(), camPercent);
		
		float closestMarkerDistance = 100.0f;
		int closestMarkerIndex = 0;
		
		for (int i = 0; i < mLevels.Count; i++)
		{
			float mapMarkerX = mLevels[i].gameObject.transform.position.x;
			
			float xDiff = Mathf.Abs(markerTargetPosition.x - mapMarkerX);
			if(xDiff < closestMarkerDistance)
			{
				closestMarkerDistance = xDiff;
				closestMarkerIndex = i;
			}
		}
		
		return mLevels[closestMarkerIndex];
	}

	/// <summary>
	/// Gets the marker from data.
	/// </summary>
	/// <returns>The marker from data.</returns>
	/// <param name="data">Data.</param>
	private BaseMapMarker GetMarkerFromData(ProgressPoint data) {
		// Matches both id and marker type, since different marker kinds may share an id.
		for (int i = 0; i < mLevels.Count; i++) {
			if(mLevels[i].Id == data.Id && mLevels[i].MarkerType == data.Type) {
				return mLevels[i];
			}
		}

		return null;
	}
	#endregion

	#region Marker Snapping
	/// <summary>
	/// Snaps from the screen edge.
	/// </summary>
	/// <param name="level">Level.</param>
	private void SnapToMarkerFromEdge(BaseMapMarker level)
	{
		Settle();
		
		// Only x is eased from the start position. y and z come straight from the rail at the
		// marker, and the look-at point follows the camera's x.
		CameraSnapFrom = MapCamera.transform.position;
		mFocusMarker = level;
		
		float time = 0.35f;
		
		// CamPercent is set to the marker's fraction only when the tween completes, so during the
		// tween it still reads as past the edge.
		SnapSequence = Tween.CreateSequence("SnapMapCamToLevel", MapCamera, () => {
			CamPercent = level.PathPercent;
			EndSnap();
		}, 0.0f);
		SnapSequence.AddClip(Tween.OnUpdate(UpdateCameraSnapFromEdge, time, EaseType.EaseOutQuint, 0));
		
		SnapSequence.Play();
	}
	
	/// <summary>
	/// Updates the camera snap from edge.
	/// </summary>
	/// <param name="val">Value.</param>
	private void UpdateCameraSnapFromEdge(float val)
	{
		Vector3 newPosition = iTween.PointOnPath(Rail.GetPath(), mFocusMarker.PathPercent);
		
		//adjust to camera sit properly
		float x = newPosition.x - CameraSnapFrom.x;
		float finalX = CameraSnapFrom.x + (x * val);
		
		MapCamera.transform.position = new Vector3(finalX, newPosition.y, newPosition.z);
		Vector3 lookAtPosition = LookAt.transform.position;
		Vector3 newLookAt = new Vector3(finalX, lookAtPosition.y, lookAtPosition.z);			
		LookAt.transform.position = newLookAt;
		
		MapCameraChild.transform.LookAt(LookAt.transform);
		
		// Once the tween passes 75% while Settling, the showcase starts early. Showcase moves the
		// state on, so this normally fires once.
		if(val > 0.75f && mState.Is("Settling")) {
			Showcase();
			ShowcaseFocusMarker();
		}
	}
	
	/// <summary>
	/// Snaps to marker.
	/// </summary>
	/// <param name="marker">Marker.</param>
	/// <param name="timeMultiplier">Time multiplier.</param>
	/// <param name="showcase">If set to <c>true</c> showcase.</param>
	private void SnapToMarker(BaseMapMarker marker, float timeMultiplier = 1.0f, bool showcase = true, bool select = false)
	{
		// Without showcase the state is not set to Settling, so the 75% showcase trigger in
		// UpdateCameraSnap does not fire.
		if(showcase) {
			Settle();
		}
		
		CameraSnapFrom = MapCamera.transform.position;
		LookAtSnapFrom = LookAt.transform.position;
		CamPercentSnapFrom = CamPercent;
		mFocusMarker = marker;

		// Duration grows with path distance. Going from 0.2 to 0.5 takes 0.35 + 0.3 * 8 = 2.75 s
		// at multiplier 1 and 5.15 s at multiplier 2.
		float distance = Mathf.Abs(marker.PathPercent - CamPercent);

		float time = 0.35f;
		
		time = time + distance * 8 * timeMultiplier;
		
		// On completion the map returns to Rest, and with select the marker is selected on
		// arrival.
		SnapSequence = Tween.CreateSequence("SnapMapCamToLevel", MapCamera, () => {
			EndSnap();
			if(select && marker != null) {
				marker.FocusSelect();
			}
		}, 0.0f);
		SnapSequence.AddClip(Tween.OnUpdate(UpdateCameraSnap, time, EaseType.EaseOutQuint, 0));
		
		SnapSequence.Play();
	}
	
	/// <summary>
	/// Updates the camera snap.
	/// </summary>
	/// <param name="val">Value.</param>
	private void UpdateCameraSnap(float val)
	{
		if(mFocusMarker == null) {
			return;
		}

		// CamPercent is interpolated along with the camera so that edge checks and later scrolls
		// continue from the right place.
		CamPercent = Mathf.Lerp(CamPercentSnapFrom, mFocusMarker.PathPercent, val);
		
		Vector3 newPosition = iTween.PointOnPath(Rail.GetPath(), mFocusMarker.PathPercent);
		Vector3 newCameraPosition = Vector3.Lerp(CameraSnapFrom, newPosition, val);
		
		MapCamera.transform.position = newCameraPosition;
		
		// Inside the scroll range the look-at point is interpolated to its place above the marker.
		// Outside it, only the look-at x follows the camera, as in the edge snap.
		if(CamPercent <= PathRightEdge && CamPercent >= 0) {
			Vector3 newLookAt = iTween.PointOnPath(LevelsPath.GetPath(), mFocusMarker.PathPercent) + new Vector3(0, LookAtPointOffset, 0);			
			Vector3 lerpedLookAt = Vector3.Lerp(LookAtSnapFrom, newLookAt, val);			
			LookAt.transform.position = lerpedLookAt;
		} else {
			Vector3 lookAtPosition = LookAt.transform.position;
			Vector3 newLookAt = new Vector3(newCameraPosition.x, lookAtPosition.y, lookAtPosition.z);			
			LookAt.transform.position = newLookAt;
		}

		MapCameraChild.transform.LookAt(LookAt.transform);
		
		if(val > 0.75f && mState.Is("Settling")) {
			Showcase();
			ShowcaseFocusMarker();
		}
	}
		
	/// <summary>
	/// Shows the pre game diag.
	/// </summary>
	/// <param name="marker">Marker.</param>
	private void ShowPreGameDialog(BaseMapMarker marker) {
		// Level markers open the pre-game dialog, after the rate prompt when one is due. Every
		// other marker type shows the map HUD.
		if(marker.MarkerType == MapMarkerType.Level) {
			if(Game.Instance.RateApp.CheckShowRatePrompt()) {
				Game.Instance.RateApp.ShowRateAppPrompt(() => {
					PreGameController controller = (PreGameController)DialogManager.Instance.Show("PreGameDialog");
					controller.SetData(marker.Id);
				});
			} else {
				PreGameController controller = (PreGameController)DialogManager.Instance.Show("PreGameDialog");
				controller.SetData(marker.Id);
			}
		} else if(marker.MarkerType == MapMarkerType.Progress) {
			DialogManager.Instance.Show("MapHUD");
		} else if(marker.MarkerType == MapMarkerType.Portal) {
			DialogManager.Instance.Show("MapHUD");
		} else {
			DialogManager.Instance.Show("MapHUD");
		}
	}

	/// <summary>
	/// Ends the snap.
	/// </summary>
	private void EndSnap()
	{
		mHardLock = false;
		if(mState.CurrentState != "Intro") {
			Rest();
		}
		
		// Killing an unfinished snap tween lets a touch mid-snap stop the camera where it is.
		if(SnapSequence != null && !SnapSequence.IsComplete) {
			SnapSequence.ForceKill();
		}
		
		SnapSequence = null;
		Rest();
	}

	/// <summary>
	/// Slides to level.
	/// </summary>
	/// <param name="marker">Marker.</param>
	/// <param name="timeMultiplier">Time multiplier.</param>
	/// <param name="endAction">End action.</param>
	private void SlideToMarker(BaseMapMarker marker, float timeMultiplier, System.Action endAction)
	{
		// Records the camera and look-at start points for UpdateCameraSnap; the duration is fixed
		// at 1.25 s with an in-out ease.
		Lock();

		if(MapCamera != null) {
			CameraSnapFrom = MapCamera.transform.position;
		}

		if(LookAt != null) {
			LookAtSnapFrom = LookAt.transform.position;
		}
		mFocusMarker = marker;
		float time = 1.25f;
		
		// Settling replaces Locked here, so the 75% showcase trigger in UpdateCameraSnap runs
		// during the slide.
		Settle();
		
		SnapSequence = Tween.CreateSequence("SnapMapCamToLevel", MapCamera, () => {
			EndSlide(endAction);
		}, 0.0f);
		SnapSequence.AddClip(Tween.OnUpdate(UpdateCameraSnap, time, EaseType.EaseInOutQuint, 0));
		
		SnapSequence.Play();
	}
	
	/// <summary>
	/// Ends the slide.
	/// </summary>
	/// <param name="endAction">End action.</param>
	private void EndSlide(System.Action endAction)
	{
		// The map is not returned to Rest here; the state stays whatever the showcase trigger set.
		SnapSequence = null;
		if(endAction != null) {
			endAction();
		}
	}
	#endregion

	#region Showcase
	/// <summary>
	/// Showcases the marker.
	/// </summary>
	/// <param name="marker">Marker.</param>
	public void ShowcaseMarker(BaseMapMarker marker)
	{
		mFocusMarker = marker;

		// With no marker given, the marker nearest to the projected camera position is showcased.
		// The map then resumes Rest.
		if(mFocusMarker == null) {
			mFocusMarker = GetTargetMarker();
		}
		
		if(mFocusMarker != null) {
			ShowcaseFocusMarker();
		}
		Resume();
	}

	/// <summary>
	/// Showcases the focused marker.
	/// </summary>
	private void ShowcaseFocusMarker()
	{		
		// A locked level marker is not showcased, and no quote is shown for it.
		if(mFocusMarker.MarkerType == MapMarkerType.Level && mFocusMarker.Locked) {
			return;
		}

		// Level markers send a signal for hard or speed modes and show their quote. Other markers
		// hide any quote and show only their own showcase.
		if(mFocusMarker.MarkerType == MapMarkerType.Level) {
			if((mFocusMarker as LevelMarker).Mode == LevelModeType.Difficult) {
				Signal.Send(SigType.MapShowcaseHardLevel);
			} else if((mFocusMarker as LevelMarker).Mode == LevelModeType.Speed) {
				Signal.Send(SigType.MapShowcaseSpeedLevel);
			}
			ShowQuote(0.0f, 0.75f);
			mFocusMarker.ShowShowcase(0.0f);
		} else {
			HideQuote();
			mFocusMarker.ShowShowcase(0.0f);
		}
	}

	/// <summary>
	/// Hides the showcase level.
	/// </summary>
	public void HideShowcaseLevel()
	{
		if(mFocusMarker == null) {
			return;
		}

		HideQuote();
		
		mFocusMarker.HideShowcase(0.0f);
		// Clearing the focus marks that nothing is showcased; HandleDrag relies on this before it
		// hides.
		mFocusMarker = null;
	}
	#endregion
	
	#region Map Marker Finding
	/// <summary>
	/// Gets the map marker.
	/// </summary>
	/// <returns>The map marker.</returns>
	/// <param name="id">Identifier.</param>
	private BaseMapMarker GetMapMarkerById(long id) {
		for (int i = 0; i < mLevels.Count; i++) {
			if(mLevels[i].Id == id) {
				return mLevels[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Gets the progress marker.
	/// </summary>
	/// <returns>The progress marker.</returns>
	private BaseMapMarker GetProgressMarker(int pie, int slice) {
		// Returns the first intro or progress marker for the pie and slice, so a slice is found
		// both before and after it is completed.
		for (int i = 0; i < mLevels.Count; i++) {
			if(mLevels[i].Data.Pie == pie && mLevels[i].Data.Slice == slice) {
				if(mLevels[i].MarkerType == MapMarkerType.Intro || mLevels[i].MarkerType == MapMarkerType.Progress) {
					return mLevels[i];
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Places the player marker.
	/// </summary>
	/// <param name="delay">Delay.</param>
	/// <param name="current">If set to <c>true</c> current.</param>
	public void PlacePlayerMarker(float delay, bool current)
	{

	}

	/// <summary>
	/// Gets the marker for player.
	/// </summary>
	/// <returns>The marker for player.</returns>
	/// <param name="current">If set to <c>true</c> current.</param>
	public BaseMapMarker GetMarkerForPlayer(bool current)
	{
		//current level
		ProgressPoint marker = null;
		
		// Chooses between the player's current and last progress points.
		if(current) {
			marker = Game.Instance.Progress.CurrentPlayerMarker;
		} else {
			marker = Game.Instance.Progress.LastPlayerMarker;
		}
		
		// -1 stands for no marker, which the area comparison below treats as an earlier area.
		int markerArea = marker != null ? Game.Instance.Progress.GetAreaOfMarkerId(marker.Id) : -1;
		
		if(marker == null || markerArea != Game.Instance.CurrentArea)
		{
			Logger.Log("There is no player marker on this map", 1, LogTag.Map);
			//determine if player is below or above this area
			if(markerArea > Game.Instance.CurrentArea) {
				marker = Game.Instance.Progress.GetEndPortalMarker(Game.Instance.CurrentArea);
			} else {
				marker = Game.Instance.Progress.GetStartPortalMarker(Game.Instance.CurrentArea);
			}
		}
		
		if(marker == null) {
			Logger.Log("The player marker location cannot be found", 2, LogTag.Map);
			return null;
		}

		// The progress point must also exist as a placed marker, or null is returned.
		BaseMapMarker mapMarker = GetMapMarkerById(marker.Id);
		if(mapMarker == null) {
			Logger.Log("The marker for the player cannot be found", 2, LogTag.Map);
			return null;
		}

		return mapMarker;
	}
	#endregion

	#region Profile Picture
	/// <summary>
	/// Updates the player marker picture.
	/// </summary>
	public void UpdatePlayerMarkerPicture()
	{
		if(mPlayer != null) {
			mPlayer.SetPicture();
		}
	}
	#endregion

	#region Quotes

	/// <summary>
	/// Shows the quote for the focused marker's data immediately; the delay and time arguments are
	/// not used.
	/// </summary>
	public void ShowQuote(float delay, float time) {
		QuoteControl.ShowQuote(mFocusMarker.Data);
	}

	public void HideQuote() {
		if(QuoteControl.ShowingQuote) {
			QuoteControl.HideCurrent();
		}
	}

	public void AnimateQuoteReveal(float delay, float textReveal, float cameraSettle, bool playNext) {
		long levelId = Game.Instance.LastLevel;
		
		BaseMapMarker focus = null;
		// Focuses the marker of the last level played. That marker must be on this map, because
		// its path fraction is read below.
		for (int i = 0; i < mLevels.Count; i++) {
			if(mLevels[i].Id == levelId) {
				focus = mLevels[i];
				break;
			}
		}
		
		mFocusMarker = focus;
		
		QuoteReveal();

		CamPercent = focus.PathPercent;

		// With playNext, the push finishes into FinishQuoteReveal and the next level; otherwise it
		// ends with a normal snap and showcase on the same marker.
		if(playNext) {
			AnimateCameraPush(CamPercent, FinishQuoteReveal);
		} else {
			AnimateCameraPush(CamPercent, () => { SnapToMarker(focus, 1.0f, true); });
		}
		ShowLevelMarkers(1.0f, 1.0f, false, focus);
	}
	
	/// <summary>
	/// Animates the camera push.
	/// </summary>
	/// <param name="pathPercent">Path percent.</param>
	/// <param name="end">End action.</param>
	public void AnimateCameraPush(float pathPercent, System.Action end = null)
	{
		Vector3 backwardsPosition = iTween.PointOnPath(Rail.GetPath(), CamPercent);
		// The camera starts 2.5 units back in z from its rail point; the MoveTo of (0, 0, 2.5)
		// over 2.5 s below pairs with this offset.
		Vector3 pushPosition = new Vector3(backwardsPosition.x, backwardsPosition.y, backwardsPosition.z - 2.5f);
		MapCamera.transform.position = pushPosition;
		
		Vector3 lookAtPosition = iTween.PointOnPath(LevelsPath.GetPath(), CamPercent) + new Vector3(0, LookAtPointOffset, 0);
		LookAt.transform.position = lookAtPosition;
		
		MapCameraChild.transform.LookAt(LookAt.transform);
		
		mQuoteRevealComp = Tween.CreateComp("cameraLand");

		TweenSequence texts = mQuoteRevealComp.AddSequence(MapCamera, null, 0.0f);
		texts.AddClip(Tween.MoveTo(new Vector3(0.0f, 0.0f, 2.5f), 2.5f, EaseType.EaseInOutQuad, 0.0f, true));
		
		TweenSequence moveSequence = mQuoteRevealComp.AddSequence(MapCamera, null, 0.0f);
		// Runs alongside the move to re-aim the camera child at LookAt on every tween update.
		moveSequence.AddClip(Tween.OnUpdate(UpdateAnimateQuoteReveal, 2.5f, EaseType.EaseInOutCubic, 0.0f));
		if(end != null) {
			mQuoteRevealComp.OnComplete = end;
		}

		mQuoteRevealComp.Play();
	}

	/// <summary>
	/// Updates the animate quote reveal.
	/// </summary>
	/// <param name="val">Value.</param>
	public void UpdateAnimateQuoteReveal(float val)
	{
		MapCameraChild.transform.LookAt(LookAt.transform);
	}

	/// <summary>
	/// Finishes the quote reveal.
	/// </summary>
	public void FinishQuoteReveal()
	{
		// Plays the next level only after the level-complete dialog has been removed.
		DialogManager.Instance.Remove("LevelCompleteDialog", () => { PlayNextLevel(); });		
	}
	
	/// <summary>
	/// Plays the next level.
	/// </summary>
	public void PlayNextLevel()
	{
		HideQuote();

		// The next level is taken from mFocusMarker's position in mLevels, and its pre-game dialog
		// opens once the slide ends.
		BaseMapMarker targetMarker = GetNextLevel();
		SlideToMarker(targetMarker, 1.0f, () => {
			ShowPreGameDialog(targetMarker);	
		});
	}

	/// <summary>
	/// Slides to the player marker.
	/// </summary>
	public void GoToPlayerMarker() {
		// Slides to the player's current marker with no end action.
		BaseMapMarker targetMarker = GetMarkerForPlayer(true);
		SlideToMarker(targetMarker, 1.0f, null);
	}

	public void GoToNextMarker(BaseMapMarker thisMarker) {
		BaseMapMarker nextMarker = thisMarker;
		float currentPercent = thisMarker.PathPercent;
		// 2.0 exceeds any path fraction, so the first candidate always wins. The result is the
		// marker with the smallest fraction above this one, or this marker itself when none lies
		// further on.
		float closestDistance = 2.0f;
		for (int i = 0; i < mLevels.Count; i++) {
			if(mLevels[i].PathPercent > currentPercent && mLevels[i].PathPercent < closestDistance) {
				closestDistance = mLevels[i].PathPercent;
				nextMarker = mLevels[i];
			}
		}

		SlideToMarker(nextMarker, 1.0f, null);
	}

	
	/// <summary>
	/// Plays the first level.
	/// </summary>
	public void PlayFirstLevel()
	{
		HideQuote();
		BaseMapMarker targetMarker = GetFirstLevel();
		// Once the slide ends, the game moves straight into the first level without a pre-game
		// dialog.
		SlideToMarker(targetMarker, 1.0f, () => {
			int levelIndex = Game.Instance.GetLevelIndexFromUnorderedList(targetMarker.Id);
			Game.Instance.TransitionToLevel(levelIndex);
		});
	}
	
	/// <summary>
	/// Gets the first level.
	/// </summary>
	/// <returns>The first level.</returns>
	public BaseMapMarker GetFirstLevel() {
		// Uses the first Level point of the current area's data. With none, id 0 is looked up, and
		// null is returned unless a marker has that id.
		long id = 0;
		for (int i = 0; i < Game.Instance.ChapterList[Game.Instance.CurrentArea].Markers.Count; i++) {
			if(Game.Instance.ChapterList[Game.Instance.CurrentArea].Markers[i].Type == MapMarkerType.Level) {
				id = Game.Instance.ChapterList[Game.Instance.CurrentArea].Markers[i].Id;
				break;
			}
		}
		
		return GetMapMarkerById(id);
	}
	
	/// <summary>
	/// Gets the next level.
	/// </summary>
	/// <returns>The next level.</returns>
	public BaseMapMarker GetNextLevel() {
		// Returns the list entry after the focus. If the focus is last, the focus itself is
		// returned, and if it is not found, the first entry is.
		int next = 0;
		
		for (int i = 0; i < mLevels.Count; i++) {
			if(mFocusMarker.Id == mLevels[i].Id) {
				next = i + 1;
				break;
			}
		}
		
		if(mLevels.Count <= next) {
			Logger.Log("Problem WChapter Levels.", 3);
			return mLevels[next-1];
		}
		
		return mLevels[next];
	}
	
	#endregion

	#region Settling Functions
	/// <summary>
	/// Gets the marker in WChapter.
	/// </summary>
	/// <returns>The marker in WChapter.</returns>
	/// <param name="marker">Marker.</param>
	public BaseMapMarker GetMarkerInChapter(ProgressPoint marker) {
		// Matches on type and id, like GetMarkerFromData, but reads the type from the marker's
		// data.
		for (int i = 0; i < mLevels.Count; i++) {
			if(marker.Type == mLevels[i].Data.Type && marker.Id == mLevels[i].Id) {
				return mLevels[i];
			}
		}

		return null;
	}


	/// <summary>
	/// Animates to current marker.
	/// </summary>
	public void AnimateToCurrentMarker() {
		Lock();
		mHardLock = true;

		BaseMapMarker currentMarker = GetMarkerInChapter(Game.Instance.Progress.CurrentPlayerMarker);
		if(currentMarker !=  null) {
			int order = Game.Instance.Progress.GetLevelOrder(currentMarker.Id);
			// For the first level (order 1 or below), the map settles on the first entry in
			// mLevels instead of on the level itself.
			if(currentMarker.MarkerType == MapMarkerType.Level && order <= 1) {
				SettleOnMarker(mLevels[0]);
			} else {
				SettleOnMarker(currentMarker);
			}
		} else {
			// When the player's marker is not on this map, the map settles on the last entry for a
			// later area and on the first entry otherwise.
			int area = Game.Instance.Progress.GetAreaOfMarkerId(Game.Instance.Progress.CurrentPlayerMarker.Id);
			if(area > Game.Instance.CurrentArea)
			{
				SettleOnMarker(mLevels[mLevels.Count-1]);
			} else {
				SettleOnMarker(mLevels[0]);
			}
		}
	}

	/// <summary>
	/// Animates to level.
	/// </summary>
	/// <param name="levelId">Level identifier.</param>
	public void AnimateToLevel(long levelId) {
		Lock();
		mHardLock = true;
		BaseMapMarker target = GetMapMarkerById(levelId);
		
		if(target != null) {
			SettleOnMarker(target);
		} else {
			SettleOnMarker(mLevels[mLevels.Count - 1]);
		}
	}


	/// <summary>
	/// Animates to slice.
	/// </summary>
	/// <param name="pie">Pie.</param>
	/// <param name="slice">Slice.</param>
	public void AnimateToSlice(int pie, int slice) {
		Lock();
		mHardLock = true;
		BaseMapMarker firstInPie = GetProgressMarker(pie, slice);

		if(firstInPie != null) {
			SettleOnMarker(firstInPie);
		} else {
			SettleOnMarker(mLevels[mLevels.Count - 1]);
		}
	}
	
	/// <summary>
	/// Animates to percent.
	/// </summary>
	/// <param name="camPercent">Cam percent.</param>
	public void AnimateToPercent(float camPercent) {
		float maxPercent = 0.0f;
		for (int i = 0; i < mLevels.Count; i++) {
			if(mLevels[i].PathPercent > maxPercent) {
				maxPercent = mLevels[i].PathPercent;
			}
		}
		
		// Scales a 0..1 input onto the occupied part of the path. With the furthest marker at 0.9,
		// an input of 0.5 targets fraction 0.45.
		float interpolation = Mathf.Lerp(0.0f, maxPercent, camPercent);
		BaseMapMarker targetMarker = GetTargetMarker(interpolation);
		
		Lock();
		mHardLock = true;
		SettleOnMarker(targetMarker);
	}

	/// <summary>
	/// Slides to slice.
	/// </summary>
	/// <param name="pie">Pie.</param>
	/// <param name="slice">Slice.</param>
	public void SlideToSlice(int pie, int slice) {
		
		BaseMapMarker marker = GetProgressMarker(pie, slice);
		
		if(marker == null) {
			return;
		}
		
		SnapToMarker(marker, 1.0f, true, false);
	}

	/// <summary>
	/// Slides to percent.
	/// </summary>
	/// <param name="percent">Percent.</param>
	public void SlideToPercent(float percent) {
		// Same scaling as AnimateToPercent, but it tweens from the current camera position instead
		// of jumping.
		float maxPercent = 0.0f;
		for (int i = 0; i < mLevels.Count; i++) {
			if(mLevels[i].PathPercent > maxPercent) {
				maxPercent = mLevels[i].PathPercent;
			}
		}
		
		float interpolation = Mathf.Lerp(0.0f, maxPercent, percent);
		BaseMapMarker targetMarker = GetTargetMarker(interpolation);
		
		if(targetMarker == null) {
			return;
		}
		
		SnapToMarker(targetMarker, 1.0f, true, false);
	}

	/// <summary>
	/// Slides to marker identifier.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void SlideToMarkerId(long id) {
		BaseMapMarker marker = GetMapMarkerById(id);
		
		if(marker == null) {
			return;
		}
		
		SnapToMarker(marker, 1.0f, true, false);
	}
	
	/// <summary>
	/// Sets up settle.
	/// </summary>
	/// <param name="marker">Marker.</param>
	private void SettleOnMarker(BaseMapMarker marker)
	{
		Lock();
		mHardLock = true;
		BaseMapMarker target = marker;

		// Fractions above 1 are clamped before the camera jumps straight to the marker.
		CamPercent = target.PathPercent;

		if(CamPercent > 1.0f) {
			CamPercent = 1.0f;
		}

		MapCamera.transform.position = iTween.PointOnPath(Rail.GetPath(), CamPercent);
		
		Vector3 lookAtPosition = iTween.PointOnPath(LevelsPath.GetPath(), CamPercent) + new Vector3(0, LookAtPointOffset, 0);
		LookAt.transform.position = lookAtPosition;
		
		MapCameraChild.transform.LookAt(LookAt.transform);
		
		// The camera already sits on the target, so the snap takes only its 0.35 s base time. Its
		// purpose is to pass through Settling so the showcase trigger fires.
		SnapToMarker(target, 2.0f, true);
		// Reveals markers outward from the target and places the player at the current marker.
		ShowLevelMarkers(1.0f, 0.75f, true, target);
	}
	#endregion
}
