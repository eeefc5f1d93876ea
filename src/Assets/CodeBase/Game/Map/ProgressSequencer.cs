/*
 * Drives the slice-complete presentation on the map. ProgressSequencer builds the scene objects
 * for a finished slice: lights, the floating slice piece, the wheel, the present, the dialog and
 * the background. It queues twelve actions in one group that plays when PlaySequence is called.
 * The actions share state through Game.Instance.CurrentMapManager, reading its ProgressSequence
 * for the present and dialog and its Background for the backdrop. Each action signals that it is
 * finished by calling End, mostly from a tween or timer callback. Creation order matters, because
 * the background and sequence need the slice piece, and the sequence lives on an ActionManager
 * that the wheel setup creates.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ProgressSequencer
{
    
    /// <summary>
    /// Created in CreateProgressPie on a child object of the wheel, so it exists only for unlocked
    /// sequencers and goes away with the wheel.
    /// </summary>
    private ActionManager mSequencer;
    /// <summary>
    /// Built by SetUpSequences, and left null when the sequencer is constructed locked.
    /// </summary>
    private ActionGroup SliceCompleteSequence;

    public ProgressPoint MarkerData;
    public float mRotationMultiplier = 1f;

    private Vector3 mPos;

    private SliceControl mSlice;
    private ProgressWheelControl mWheel;
    private WheelLights mLights;
    private bool mIdleProgressPiece;
    public bool mShowcaseRotation;
    private bool mLocked;

    public RewardData Reward;
    public SpineAnim Present;

    public LifeFocusType NewSelectedTheme;
    public int NewCompletedMarker;
    public SliceCompleteController SliceCompleteDialog;

    /// <summary>
    /// Idle hover: the pivot drops from BaseHoverHeight by up to HoverDist as the eased value
    /// rises, and RotateTime accumulates the seconds spent idling.
    /// </summary>
    private float HoverDist = 0.4f;
    private float BaseHoverHeight = 0.15f;
    private float RotateTime;

    /// <summary>
    /// The reward for the marker's pie and slice is fetched before Initialize because
    /// SetUpSequences passes this Reward into the prize actions when it builds them.
    /// </summary>
    public ProgressSequencer(ProgressPoint data, Vector3 pos, float percent, bool locked)
    {
        mLocked = locked;
        MarkerData = data;
        mPos = pos;
        Reward = Game.Instance.GetRewardForSlice(data.Pie, data.Slice);

        Initialize();
    }
    
    public ProgressWheelControl Wheel 
    { 
        get { return mWheel; }
    }

    public SliceControl Slice
    { 
        get { return mSlice; }
    }

    public WheelLights Lights
    {
        get { return mLights; }
    }
    
    /// <summary>
    /// The lights and the floating slice are always created; the wheel, present and action group
    /// are created only when unlocked. The order matters: CreateProgressPresent reads mSlice's
    /// position, and SetUpSequences needs both mSlice and the mSequencer that CreateProgressPie
    /// makes.
    /// </summary>
    public void Initialize()
    {
        
        CreateLights();
        CreateProgressPiece();

        if (!mLocked)
        {
            CreateProgressPie();
            CreateProgressPresent();
            SetUpSequences();
        }
        


    }
    public void Update()
    {
        
        // Runs only while the piece is idling; CreateProgressPiece starts the idle state and
        // PlaySequence stops it.
        if (mIdleProgressPiece && mSlice != null)
        {
            // Spins the piece 60 degrees per second about its local X axis, scaled by frame time.
            mSlice.RotationControl.transform.Rotate(new Vector3(60.0f * Time.deltaTime, 0f, 0f));
            
            RotateTime += Time.deltaTime;
            var ease = Easing.EaseFunction(EaseType.EaseInOutSine);
            // The eased value moves the pivot to y = 0.15 - f * 0.4, so f = 0 gives 0.15 and f = 1
            // gives -0.25.
            float f = ease(0f, 1f, RotateTime * 0.65f);
            mSlice.Pivot.localPosition = new Vector3(0f, BaseHoverHeight - (f * HoverDist), 0f);
            
        }
    }

    /// <summary>
    /// Stops the idle spin and hover so the reveal actions can position the slice themselves, then
    /// starts the queued group. This needs an unlocked sequencer, since the group exists only in
    /// that case.
    /// </summary>
    public void PlaySequence()
    {
        
        mIdleProgressPiece = false;
            
        SliceCompleteSequence.Play();
        
    }

    /// <summary>
    /// Destroys only the wheel and the slice, and nulls both fields so that a repeat call or a
    /// later DestroyObjects skips them. Destroying the wheel also removes its child action manager.
    /// </summary>
    public void DestoryWheel() 
    { 
        if (Wheel != null) 
        { 
            GameObject.Destroy(Wheel.gameObject); 
            mWheel = null; 
        }
        if (Slice != null) 
        { 
            GameObject.Destroy(Slice.gameObject); 
            mSlice = null; 
        } 
    }

    /// <summary>
    /// Full teardown: slice, lights and wheel, the present through its RewardControl, the shared
    /// background on the map manager, and the slice-complete dialog.
    /// </summary>
    public void DestroyObjects()
    {
        if (mSlice != null)    { GameObject.Destroy(mSlice.gameObject); mSlice = null; }
        if (mLights != null)   { GameObject.Destroy(mLights.gameObject); mLights = null; }
        if (mWheel != null)    { GameObject.Destroy(mWheel.gameObject); mWheel = null; }
        if (Present != null)
        {
            RewardControl ctrl = Present.GameObj.GetComponent<RewardControl>();
            ctrl.Remove();
        }
        if (Game.Instance.CurrentMapManager.Background != null)
        {
            GameObject.Destroy(Game.Instance.CurrentMapManager.Background.gameObject);
        }
        DialogManager.Instance.Remove("SliceCompleteDialog", null);

    }

    /// <summary>
    /// Each action gets its own set appended to the back of the group, so the sets queue in call
    /// order: background, present reveal, open, collect, slice reveal, wheel reveal, placement,
    /// shrink, envelopes, selection, hide and save. Every action captures mSlice, mWheel,
    /// MarkerData and Reward as they are at this point.
    /// </summary>
    private void SetUpSequences()
    {
        SliceCompleteSequence = mSequencer.CreateGroup("SliceCompleteSequence");

        var set1 = SliceCompleteSequence.AddActionSetToBack();
        set1.AddAction(new ShowBackgroundAction(mSlice.transform.position, MarkerData.Theme));

        var set2 = SliceCompleteSequence.AddActionSetToBack();
        set2.AddAction(new RevealPrizeAction(MarkerData));

        var set3 = SliceCompleteSequence.AddActionSetToBack();
        set3.AddAction(new OpenPrizeAction(MarkerData, Reward));

        var set4 = SliceCompleteSequence.AddActionSetToBack();
        set4.AddAction(new CollectRewardAction(MarkerData, Reward));


        var set5 = SliceCompleteSequence.AddActionSetToBack();
        set5.AddAction(new RevealSliceAction(mSlice, MarkerData.Theme));

        
        var set6 = SliceCompleteSequence.AddActionSetToBack();
        set6.AddAction(new RevealPieAction(mWheel));

        var set7 = SliceCompleteSequence.AddActionSetToBack();
        set7.AddAction(new PlaceSliceInPieAction(mSlice, MarkerData.Theme,mWheel));

        var set8 = SliceCompleteSequence.AddActionSetToBack();
        set8.AddAction(new ShrinkSliceWheelAction(mWheel));

        var set9 = SliceCompleteSequence.AddActionSetToBack();
        set9.AddAction(new RevealEnvelopesAction(MarkerData));

        var set10 = SliceCompleteSequence.AddActionSetToBack();
        set10.AddAction(new SelectEnvelopeAction(MarkerData,mWheel));

        var set11 = SliceCompleteSequence.AddActionSetToBack();
        set11.AddAction(new HideWheelAndBackgroundAction(mWheel, MarkerData));

        var set12 = SliceCompleteSequence.AddActionSetToBack();
        set12.AddAction(new SaveAndTerminateAction(mWheel, MarkerData));

        // Runs after the whole group finishes and only logs.
        SliceCompleteSequence.AddCallback(() => 
        { 
            Logger.Log("Slice Sequence Complete", 2, LogTag.Default);
        });
    }

    public void CreateLights()
    {
        // The lights are parented under the map's levels container, like the piece and the wheel.
        GameObject go = ResourceManager.Create("WheelLights");
        go.transform.SetParent(Game.Instance.CurrentMapManager.LevelsContainer.transform);

        mLights = go.GetComponent<WheelLights>();

    }

    public void CreateProgressPiece()
    {
        // The prefab name depends on the theme's slice color, so each theme loads its own piece.
        string name = "Slice_" + GameUtils.GetSliceColorName(MarkerData.Theme);
        GameObject go = ResourceManager.Create(name);

        // If loading fails, mSlice stays null and idling never starts; Update's null check covers
        // that case.
        if (go == null) 
        { 
            Logger.Log("ERROR: Progresspiece could not be created", 3, LogTag.Default); 
            return;            
        }
        go.transform.SetParent(Game.Instance.CurrentMapManager.LevelsContainer.transform, false);
        
        // Floats the piece 0.6 units above the marker position.
        go.transform.position = mPos + new Vector3(0,0.6f,0);
        mSlice = go.GetComponent<SliceControl>();
        // The piece starts turned 270 degrees about Z at one tenth scale; RevealSliceAction later
        // sets its own angles and a 0.3 scale.
        mSlice.Pivot.localEulerAngles = new Vector3(0f, 0f, 270f);
        mSlice.RotationControl.localScale = Vector3.one * 0.1f;
        mIdleProgressPiece = true;
        

    }

    public void CreateProgressPie()
    {
        GameObject go = ResourceManager.Create("ProgressWheel2");
        
        if (go == null) 
        { 
            Logger.Log("ERROR: Progresspiece could not be created", 3, LogTag.Default); 
            return;            
        }
        go.transform.SetParent(Game.Instance.CurrentMapManager.LevelsContainer.transform, false);
        
        go.transform.position = mPos + new Vector3(0,0f,0);
        mWheel = go.GetComponent<ProgressWheelControl>();

        Vector3 camPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        // The wheel waits hidden at the Game camera's x and y with z set to 15, at zero scale and
        // with the main wheel inactive, until RevealPieAction activates and grows it.
        mWheel.transform.position = new Vector3(camPos.x, camPos.y, 15f);
        mWheel.transform.localScale = Vector3.zero;
        mWheel.MainWheel.SetActive(false);
        mWheel.Initialize(MarkerData);

        // The action manager sits on a child of the wheel, so destroying the wheel also destroys
        // it and the group it runs.
        GameObject actionsObj = new GameObject("WheelSequencerActions");
        actionsObj.transform.position = Vector3.zero;
        actionsObj.transform.SetParent(mWheel.transform, false);

        mSequencer = actionsObj.AddComponent<ActionManager>();
        mSequencer.Initialize();

        
        

    }

    

    public void CreateProgressPresent()
    {
        Present = SpineAnimManager.Instance.GetSpineAnim("PresentPrefab");
        Vector3 cameraPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        // The present starts at y = cameraY - 3.5 - (viewSize + 3). With a view size of 5, that is
        // 8 units below the spot RevealPrizeAction later moves it to.
        Vector3 centerBottomOfScreen = new Vector3(cameraPos.x, cameraPos.y-3.5f, 10f);
        float camSize = CameraManager.Instance.OrthographicViewSize + 3f;
        Present.GameObj.transform.position = centerBottomOfScreen + new Vector3(0,-camSize, 0);


        // The dialog is shown with the theme now, and RevealPrizeAction calls Show on it again
        // when the present appears.
        SliceCompleteDialog = (SliceCompleteController)DialogManager.Instance.Show("SliceCompleteDialog", null);
        SliceCompleteDialog.SetData(MarkerData.Theme);

        GameObject background = ResourceManager.Create("SliceCompleteBackground", new Vector3(cameraPos.x, cameraPos.y, 0f));
        background.transform.SetParent(Game.Instance.CurrentMapManager.gameObject.transform, false);

        // Stored on the map manager so ShowBackgroundAction and DestroyObjects can reach it. It is
        // initialized with the piece's position, which is why the piece has to exist first.
        Game.Instance.CurrentMapManager.Background = background.GetComponent<SliceCompleteBackgroundEffect>();
        Game.Instance.CurrentMapManager.Background.Initialize(MarkerData.Theme, mSlice.transform.position);
        
    }
    public void StartSequence()
    {
    }
    public void SelectGoalMarker()
    {
    }
}




/// <summary>
/// First step of the group: opens the background effect from the slice's on-screen spot and clears
/// the map UI.
/// </summary>
public class ShowBackgroundAction : BaseAction
{
    private Vector3 Pos;
    private LifeFocusType mTheme;

    public ShowBackgroundAction(Vector3 startPos, LifeFocusType theme)
    {
        Pos = startPos;
        mTheme = theme;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        AudioManager.Instance.PlayCue("Audio/Cues/PieCollectIntro");
        // Maps Pos through the map camera's viewport into the Game camera's world space, so the
        // effect starts where the slice appears on screen; z is then forced to 20.
        Vector3 viewSpacePos = Game.Instance.CurrentMapManager.MapCamera.GetComponentInChildren<Camera>().WorldToViewportPoint(Pos);
        Vector3 localPos = CameraManager.Instance.GetCamera("Game").ViewportToWorldPoint(viewSpacePos);
        Vector3 adjustedPos = new Vector3(localPos.x, localPos.y, 20f);
        // The action ends only when the background effect calls back.
        Game.Instance.CurrentMapManager.Background.Play(adjustedPos, End);

        DialogManager.Instance.Remove("MapHUD", null);
        DialogManager.Instance.Hide("MenuPanelDialog", null);

        return true;
    }
}

public class RevealSliceAction : BaseAction
{
    public SliceControl Slice;
    LifeFocusType mTheme;
    float rotationRamp; 
    float lastRotVal;
    private float fullRotation = 720f;

    public RevealSliceAction(SliceControl slice, LifeFocusType theme)
    {
        mTheme = theme;
        Slice = slice;
    }


    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        Vector3 cameraPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        Vector3 centerOfScreen = new Vector3(cameraPos.x, cameraPos.y, 10f);
        float camSize = CameraManager.Instance.OrthographicViewSize;
        // Starts the slice 2 units below the bottom of the orthographic view, at y = cameraY -
        // viewSize - 2.
        Slice.transform.position = new Vector3(centerOfScreen.x, centerOfScreen.y - camSize-2f, 10f);
        Slice.Pivot.transform.localEulerAngles = new Vector3(15f, 0f, 270f);
        Slice.RotationControl.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
        Slice.RotationControl.transform.localScale = Vector3.one * 0.3f;
        // RevealComplete runs after the 1 s rise and ends the action 0.25 s later.
        var jelloSequence = Tween.CreateSequence("Slice Jump", Slice.gameObject, RevealComplete, 0.2f);
            jelloSequence.AddClip(Tween.MoveTo(centerOfScreen, 1f, EaseType.EaseOutBack)).Play();

        // The spin ramps over 2 s, and on completion the control is reset to its starting angle of
        // (90, 0, 0).
        var rotSequence = Tween.CreateSequence("SliceRotate", Slice.RotationControl.gameObject, 
            () => 
            { 
                Slice.RotationControl.transform.localEulerAngles = new Vector3(90f, 0f, 0f); 
            });
        rotSequence.AddClip(Tween.OnUpdate(RampRotation, 2f, EaseType.EaseOutQuint));
            rotSequence.Play();


            // This flag lives on the map manager's sequencer, not on this action.
            Game.Instance.CurrentMapManager.ProgressSequence.mShowcaseRotation = true;

            AudioManager.Instance.PlayCue("Audio/Cues/PieSliceIntro", loop: true);


        return true;
    }

    /// <summary>
    /// Turns by the change in the eased value times 720, so a full 0-to-1 ramp gives two whole
    /// turns. For example, val moving from 0.25 to 0.5 turns 180 degrees. lastRotVal starts at 0
    /// and carries over between calls.
    /// </summary>
    public void RampRotation(float val)
    {
        float diff = val - lastRotVal;
        lastRotVal = val;
        float rotVal = diff * fullRotation;
        Slice.RotationControl.transform.Rotate(new Vector3(rotVal, 0f));
    }

    public void RevealComplete()
    {
        Wait.For(0.25f, End);
    }

}

public class RevealPrizeAction : BaseAction
{
    public ProgressPoint Marker;
    
    public RevealPrizeAction(ProgressPoint markerData)
    {
        Marker = markerData;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {

        // The animation name is the theme's color name in lower case, appended to the appear
        // prefix.
        string animName = "appearIdle_"+GameUtils.GetSliceColorName(Marker.Theme).ToLower();
        Game.Instance.CurrentMapManager.ProgressSequence.Present.PlayAnimation(animName, false, null);

        Vector3 cameraPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        // The present rises to 3.5 units below the camera center at z 10, the same point
        // CreateProgressPresent measured its off-screen start from.
        Vector3 centerBottom = new Vector3(cameraPos.x, cameraPos.y-3.5f, 10f);

        var jelloSequence = Tween.CreateSequence("Slice Jump", Game.Instance.CurrentMapManager.ProgressSequence.Present.GameObj, RevealComplete, 0.2f);
            jelloSequence.AddClip(Tween.MoveTo(centerBottom, 1f, EaseType.EaseOutBack)).Play();


        Game.Instance.CurrentMapManager.ProgressSequence.SliceCompleteDialog.Show();

        return true;
    }

    public void RevealComplete()
    {
        Logger.Log("Present Reveal Complete.", 0, LogTag.Default);
        // Spawns the arrival effect where the present landed, then holds 1.5 s before the next
        // step.
        ResourceManager.Create("PrizeArriveEffect", Game.Instance.CurrentMapManager.ProgressSequence.Present.GameObj.transform.position);

        Wait.For(1.5f, End);
    }

}

public class OpenPrizeAction : BaseAction
{
    public ProgressPoint Marker;
    public RewardData Reward;
    public OpenPrizeAction(ProgressPoint markerData, RewardData reward)
    {
        Marker = markerData;
        Reward = reward;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {


        string animName = "open_"+GameUtils.GetSliceColorName(Marker.Theme).ToLower();
        Game.Instance.CurrentMapManager.ProgressSequence.Present.PlayAnimation(animName, false, null);

        RewardControl ctrl = Game.Instance.CurrentMapManager.ProgressSequence.Present.GameObj.GetComponent<RewardControl>();
        // ShowReward receives End, so the group waits until the reward display finishes.
        ctrl.ShowReward(Reward, End);

        return true;
    }

}

public class CollectRewardAction : BaseAction
{
    public ProgressPoint Marker;
    public RewardData Reward;
    public CollectRewardAction(ProgressPoint markerData, RewardData reward)
    {
        Marker = markerData;
        Reward = reward;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        string animName = "open_"+GameUtils.GetSliceColorName(Marker.Theme).ToLower();
        // The collect dialog receives the reward, the present's position and End, so the group
        // resumes only when the dialog calls back.
        CollectRewardController dlg = (CollectRewardController)DialogManager.Instance.Show("CollectRewardDialog", null);
        Vector3 pos = Game.Instance.CurrentMapManager.ProgressSequence.Present.GameObj.transform.position;
        dlg.SetData(Reward, pos, End);

        return true; 
    }

}

public class RevealPieAction : BaseAction
{
    float rotationRamp; 
    float lastRotVal;
    public ProgressWheelControl mWheel;
    private float fullRotation = 720f;

    public RevealPieAction(ProgressWheelControl wheel)
    {
        mWheel = wheel;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        // The main wheel has been hidden since CreateProgressPie; it now grows from zero to 0.3
        // scale while moving to the camera center at z 10.
        mWheel.MainWheel.SetActive(true);
        var scaleSequence = Tween.CreateSequence("Scale", mWheel.gameObject, null, 0f);
            scaleSequence.AddClip(Tween.ScaleTo(Vector3.one*0.3f, 1.25f, EaseType.EaseOutBack)).Play();

        Vector3 cameraPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        var moveSequence = Tween.CreateSequence("Scale", mWheel.gameObject, null, 0f);
            moveSequence.AddClip(Tween.MoveTo(new Vector3(cameraPos.x, cameraPos.y, 10f), 1.25f)).Play();

            // The rotation is reset first so the tilt always runs from (0, 0, 0) to 15 degrees
            // about X.
            mWheel.transform.localEulerAngles = new Vector3(0f,0f,0f);
        var tilt = Tween.CreateSequence("Tile", mWheel.gameObject, null, 0f);
            tilt.AddClip(Tween.RotateTo(new Vector3(15f,0f,0f), 1f, EaseType.EaseOutBack)).Play();




        // The main wheel spins 720 degrees about Z over 1.5 s and is snapped back to zero
        // afterwards.
        var rotateSequence = Tween.CreateSequence("SliceRotate", mWheel.gameObject, End, 0f);
        rotateSequence.AddClip(Tween.OnUpdate(RampRotation, 1.5f, EaseType.EaseOutQuint));
        rotateSequence.SetOnComplete(() => 
        {
            mWheel.MainWheel.transform.localEulerAngles = new Vector3(0f, 0f, 0f); 
        });

            rotateSequence.Play();


            // Calls End 0.25 s after Start, while the 1.25 s scale and move tweens are still
            // running.
            Wait.For(0.25f, End); 
        return true;
    }

    /// <summary>
    /// Same delta scheme as the slice ramp, applied about Z on MainWheel: a full ramp gives 720
    /// degrees.
    /// </summary>
    public void RampRotation(float val)
    {
        float diff = val - lastRotVal;
        lastRotVal = val;
        float rotVal = diff * fullRotation;
        mWheel.MainWheel.transform.Rotate(new Vector3(0f,0f,rotVal));
        
    }

}

public class PlaceSliceInPieAction : BaseAction
{
    public SliceControl Slice;
    public LifeFocusType Theme;
    public ProgressWheelControl mWheel;

    public PlaceSliceInPieAction (SliceControl slice, LifeFocusType theme, ProgressWheelControl wheel)
    {
        mWheel = wheel;
        Slice = slice;
        Theme = theme;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {

        // First leg: RotationControl moves locally to (-6, 0, -3.5) in 1 s. LockIn then carries it
        // to (-2.35, 0, -0.8), and EndLock finishes the action.
        var scaleSequence = Tween.CreateSequence("Scale", Slice.RotationControl.gameObject, LockIn, 0f);
            scaleSequence.AddClip(Tween.LocalMoveTo(new Vector3(-6f, 0f, -3.5f), 1f, EaseType.EaseOutQuad)).Play();

        // At the same time, the pivot tilts 15 degrees and turns to the theme's wheel angle while
        // sliding to its local origin.
        var rotSequence = Tween.CreateSequence("Scale", Slice.Pivot.gameObject, null, 0.5f);
            rotSequence.AddClip(Tween.RotateTo(new Vector3(15f, 0f, GetAngleForSliceType()), 1.5f, EaseType.EaseInOutQuad)).Play();

        var centerSequence = Tween.CreateSequence("Center", Slice.Pivot.gameObject, null, 0.5f); 
            centerSequence.AddClip(Tween.LocalMoveTo(Vector3.zero, 0.5f, EaseType.EaseInOutQuad)).Play();


        return true;
    }

    public void LockIn()
    {
        var scaleSequence = Tween.CreateSequence("Scale", Slice.RotationControl.gameObject, EndLock, 0f);
            scaleSequence.AddClip(Tween.LocalMoveTo(new Vector3(-2.35f, 0f, -0.8f), 1f, EaseType.EaseInOutQuad)).Play();

        
    }
    public void EndLock ()
    {
        // Completed builds a fresh list on each call, and five completed slices trigger a pie
        // achievement.
        if (Game.Instance.Progress.CurrentPie.Completed.Count == 5)
        {
            // The achievement number is PieLevel + 1, so PieLevel 0 unlocks ACHIEVEMENT_ID_PIE_1;
            // values outside 1 to 20 unlock nothing.
            var lvl = Game.Instance.Progress.CurrentPie.PieLevel + 1;
            switch (lvl)
            {
                case 1: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_1");
                break;
                case 2: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_2");
                break;
                case 3: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_3");
                break;
                case 4: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_4");
                break;
                case 5: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_5");
                break;
                case 6: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_6");
                break;
                case 7: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_7");
                break;
                case 8: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_8");
                break;
                case 9: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_9");
                break;
                case 10: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_10");
                break;
                case 11: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_11");
                break;
                case 12: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_12");
                break;
                case 13: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_13");
                break;
                case 14: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_14");
                break;
                case 15: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_15");
                break;
                case 16: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_16");
                break;
                case 17: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_17");
                break;
                case 18: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_18");
                break;
                case 19: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_19");
                break;
                case 20: GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_20");
                break;
            }
        }
        Slice.PlaceEffect.SetActive(true);

        AudioManager.Instance.PlayCue("Audio/Cues/PieCollectInsert");

        Slice.PlaceAnimator.SetBool("Exit", true);
        // Reparenting under the wheel's ProgressWheel makes the slice follow later wheel moves and
        // scaling.
        Slice.transform.SetParent(mWheel.ProgressWheel.transform);
        
        Wait.For(1.5f, End);
    }

    /// <summary>
    /// Six themes sit at 60-degree steps around the wheel, with Love at 180. Spirituality and any
    /// other value, including None, map to 0.
    /// </summary>
    private float GetAngleForSliceType()
    {
        switch (Theme)
        {
            case LifeFocusType.Love:                return 180f;
            case LifeFocusType.Creativity:          return 120f;
            case LifeFocusType.Wellness:            return 300f;
            case LifeFocusType.Nature:              return 60f;
            case LifeFocusType.Knowledge:           return 240f;
            case LifeFocusType.Spirituality:        return 0f;
            default:                                return 0f;
        }
    }
}

/// <summary>
/// Turns the main wheel to a yaw of 25, spins it by fullRotation over 1.5 s, then eases it to 180
/// before ending.
/// </summary>
public class RevealPrizeWheelAction : BaseAction
{
    float lastRotVal;
    ProgressWheelControl mWheel;
    /// <summary>
    /// Starting from a yaw of 25, a total of -585 degrees lands at -560. That is 160 modulo 360,
    /// the angle EndRotation sets before its final 20-degree ease.
    /// </summary>
    private float fullRotation = -585f;
    private SliceControl mSlice;
    public RevealPrizeWheelAction(ProgressWheelControl wheel, SliceControl slice)
    {
        mSlice = slice;
        mWheel = wheel;
    }

    public override bool CanStart()
    {
        return true;
    }

    
    public override bool Start()
    {
        base.Start();

        var scaleSequence = Tween.CreateSequence("Scale", mWheel.MainWheel, SpinAround, 0f);
            scaleSequence.AddClip(Tween.RotateTo(new Vector3(0f,25f,0f), 0.5f, EaseType.EaseOutQuad)).Play();
        return true;
    }

    public void SpinAround()
    {
        // Tells the slice-complete dialog that the spin has begun.
        SliceCompleteController scd = (SliceCompleteController)DialogManager.Instance.GetDialog("SliceCompleteDialog");
            scd.SpinTheWheel();

        var rotateSequence = Tween.CreateSequence("Spin", mWheel.MainWheel, EndRotation, 0f);
            rotateSequence.AddClip(Tween.OnUpdate(SpinUpdate, 1.5f, EaseType.EaseInOutCubic)).Play();
             
    }

    /// <summary>
    /// Rotates about Y by the change in the eased value times -585, keeping lastRotVal between
    /// calls.
    /// </summary>
    public void SpinUpdate(float val)
    {
        float diff = val - lastRotVal;
        lastRotVal = val;
        float rotVal = diff * fullRotation;
        mWheel.MainWheel.transform.Rotate(new Vector3(0f,rotVal,0f));
    }

    public void EndRotation()
    {
        mWheel.MainWheel.transform.localEulerAngles = new Vector3(0f,160,0f);
        var scaleSequence = Tween.CreateSequence("Scale", mWheel.MainWheel, End, 0f);
            scaleSequence.AddClip(Tween.RotateTo(new Vector3(0f,180f,0f), 0.35f, EaseType.EaseInOutQuad)).Play();
    }
}

/// <summary>
/// Handles touch on the prize wheel. A touch down kills a sequence that is not marked as spinning
/// and registers a release listener. Release clears the touch state and removes that listener
/// again.
/// </summary>
public class ActivatePrizeWheelAction : BaseAction
{

    float mDragSampleRate = 0.05f;
    ProgressWheelControl mWheel;
    public List<Prize> Prizes = new List<Prize>();
    bool mTouching;
    float dragSpeed;
    Vector2 mLastPos;
    float mDragSampleTicker;
    Vector2 mStartTouch;
    TweenSequence mSpinSequence;
    bool mSpinning;
    float mFullSpinDist;
    float mLastRotVal;
    int mLastHighlightedIndex;
    Vector3 mWheelCenter;
    Vector2 mWheelUp;
    float mLastAngle;
    float mSpinSpeed;

    public ActivatePrizeWheelAction(ProgressWheelControl wheel)
    {
        mWheel = wheel;
    }

    public override bool CanStart()
    {
        return true;
    }


    public override bool Start()
    {
        base.Start();


        // Only the TouchDown listener is added here; the Release listener is added per touch in
        // HandleTouchDown.
        Signal.AddListener<Vector2>(SigType.TouchDown, HandleTouchDown, true);

        return true;
    }

    public void HandleTouchDown(Vector2 pos)
    {

        // A sequence marked as spinning is left running; only a sequence that is not spinning is
        // killed.
        if (mSpinSequence != null && !mSpinning){
            mSpinSequence.ForceKill();
        }
        Signal.AddListener<Vector2>(SigType.Release, HandleRelease, true);
        // The positions are read from InputManager rather than from the pos argument.
        mStartTouch = InputManager.Instance.InputPosition;
        mLastPos = InputManager.Instance.InputPosition;
        mTouching = true;
    }

    public void HandleRelease(Vector2 pos)
    { 
        mTouching = false;
        
        Logger.Log("Spin Force: "+dragSpeed, 2, LogTag.Default);

        // Resetting mLastRotVal makes the next delta tracking start from 0.
        mLastRotVal = 0f;
        Signal.RemoveListener<Vector2>(SigType.Release, HandleRelease);
    }

    /// <summary>
    /// A prize matches when MinAngle &lt; f &lt;= MaxAngle. A match at list position 5 or later
    /// returns one less: a hit on the sixth prize returns 4, the same as the fifth. When no range
    /// matches, the method returns 0, the same as a hit on the first prize.
    /// </summary>
    private int GetPrizeIndexAt(float f)
    {
        for (int i = 0; i < Prizes.Count;i++)
        {
            if ((f > Prizes[i].MinAngle) && (f <= Prizes[i].MaxAngle))
            {
                return ((i > 4)  ? i-1 : i);
            }
        }
        return 0;
    }

  

    /// <summary>
    /// Clears the spin state, so the next HandleTouchDown finds no sequence to kill.
    /// </summary>
    public void EndWeakSpin()
    {
        mSpinSequence = null;
        mSpinning = false;
    }

  

    public override void ActiveUpdate()
    {
    }
    

}

/// <summary>
/// Angle range for one prize item; GetPrizeIndexAt treats MinAngle as exclusive and MaxAngle as
/// inclusive.
/// </summary>
public class Prize
{
    public TORREMEX               Item;
    public float                    MinAngle;
    public float                    MaxAngle;

    public Prize(float min, float max, TORREMEX item)
    {
        Item = item;
        MinAngle = min;
        MaxAngle = max;
    }
}
