/*
 * Shows a draggable in-game log panel with the ten most recent lines and a settings pane of
 * per-tag level controls. Each line's text and color are read directly from the logger history by
 * index. BuildControlls adds one control module per LogTag. Every level change, whether from a
 * module or from the three master buttons, is written to the logger; the master buttons are then
 * recomputed and the history is refiltered. Each master holds a tri-state: 1 when every tag shows
 * that channel, -1 when none does, and 0 when mixed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LogDialogController : DialogController
{
    public RectTransform Content;
    public GameObject Settings;
    public GameObject SettingsControls;
    /// <summary>
    /// True between StartDrag and HandleRelease; while it is set, Update makes the content follow
    /// the pointer.
    /// </summary>
    private bool mHolding;
    private Vector2 mStartTouchPos;
    private Vector2 mStartDialogPos;
    public Image ImageInfo;
    public Image ImageWarn;
    public Image ImageError;
    private int mMasterInfo = 0;
    private int mMasterWarn = 0;
    private int mMasterError = 0;
    /// <summary>
    /// Starts true, so the first ShowHideSettings call hides the pane.
    /// </summary>
    private bool SettingsActive = true;
    private List<LogModuleController> mModules = new List<LogModuleController>();
    /// <summary>
    /// Log1 to Log10 read history slots 0 to 9; LogColor1 to LogColor10 give the matching line
    /// colors.
    /// </summary>
    public string Log1
    {
        get
        {
            string msg = Logger.GetLogAtIndex(0);
            return msg;
        }
    }
    public string Log2
    {
        get
        {
            string msg = Logger.GetLogAtIndex(1);
            return msg;
        }
    }
    public string Log3
    {
        get
        {
            string msg = Logger.GetLogAtIndex(2);
            return msg;
        }
    }
    public string Log4
    {
        get
        {
            string msg = Logger.GetLogAtIndex(3);
            return msg;
        }
    }
    public string Log5
    {
        get
        {
            string msg = Logger.GetLogAtIndex(4);
            return msg;
        }
    }
    public string Log6
    {
        get
        {
            string msg = Logger.GetLogAtIndex(5);
            return msg;
        }
    }
    public string Log7
    {
        get
        {
            string msg = Logger.GetLogAtIndex(6);
            return msg;
        }
    }
    public string Log8
    {
        get
        {
            string msg = Logger.GetLogAtIndex(7);
            return msg;
        }
    }
    public string Log9
    {
        get
        {
            string msg = Logger.GetLogAtIndex(8);
            return msg;
        }
    }
    public string Log10
    {
        get
        {
            string msg = Logger.GetLogAtIndex(9);
            return msg;
        }
    }
    public Color LogColor1
    {
        get
        {
            int i = Logger.GetLevelAtIndex(0);
            Color color = GetColorOfLevel(i);
            return color;
        }
    }
    public Color LogColor2
    {
        get
        {
            int i = Logger.GetLevelAtIndex(1);
            Color color = GetColorOfLevel(i);
            return color;
        }
    }
    public Color LogColor3
    {
        get
        {
            int i = Logger.GetLevelAtIndex(2);
            Color color = GetColorOfLevel(i);
            return color;
        }
    }
    public Color LogColor4
    {
        get
        {
            int i = Logger.GetLevelAtIndex(3);
            Color color = GetColorOfLevel(i);
            return color;
        }
    }
    public Color LogColor5
    {
        get
        {
            int i = Logger.GetLevelAtIndex(4);
            Color color = GetColorOfLevel(i);
            return color;
        }
    }
    public Color LogColor6
    {
        get
        {
            int i = Logger.GetLevelAtIndex(5);
            Color color = GetColorOfLevel(i);
            return color;
        }
    }
    public Color LogColor7
    {
        get
        {
            int i = Logger.GetLevelAtIndex(6);
            Color color = GetColorOfLevel(i);
            return color;
        }
    }
    public Color LogColor8
    {
        get
        {
            int i = Logger.GetLevelAtIndex(7);
            Color color = GetColorOfLevel(i);
            return color;
        }
    }
    public Color LogColor9
    {
        get
        {
            int i = Logger.GetLevelAtIndex(8);
            Color color = GetColorOfLevel(i);
            return color;
        }
    }
    public Color LogColor10
    {
        get
        {
            int i = Logger.GetLevelAtIndex(9);
            Color color = GetColorOfLevel(i);
            return color;
        }
    }
    /// <summary>
    /// Setting a master value also recolors its button image from the new state.
    /// </summary>
    public int MasterInfo
    {
        get
        {
            return mMasterInfo;
        }
        set
        {
            mMasterInfo = value;
            ImageInfo.color = GetInfoColors(value);
        }
    }
    public int MasterWarn
    {
        get
        {
            return mMasterWarn;
        }
        set
        {
            mMasterWarn = value;
            ImageWarn.color = GetWarnColors(value);
        }
    }
    public int MasterError
    {
        get
        {
            return mMasterError;
        }
        set
        {
            mMasterError = value;
            ImageError.color = GetErrorColors(value);
        }
    }
    /// <summary>
    /// All three color helpers share one scheme: 1 gives the bright "on" color, -1 a dark "off"
    /// color, and any other value the shared grey used for the mixed state.
    /// </summary>
    public Color GetErrorColors(int i)
    {
        if (i == 1)
        {
            return Utils.PSDColor(208, 0, 0, 255);
        }
        else if (i == -1)
        {
            return Utils.PSDColor(75, 00, 0, 255);
        }
        else
        {
            return Utils.PSDColor(100, 100, 100, 255);
        }
    }
    public Color GetWarnColors(int i)
    {
        if (i == 1)
        {
            return Utils.PSDColor(255, 195, 0, 255);
        }
        else if (i == -1)
        {
            return Utils.PSDColor(80, 50, 00, 255);
        }
        else
        {
            return Utils.PSDColor(100, 100, 100, 255);
        }
    }
    public Color GetInfoColors(int i)
    {
        if (i == 1)
        {
            return Utils.PSDColor(255, 255, 255, 255);
        }
        else if (i == -1)
        {
            return Utils.PSDColor(50, 50, 50, 255);
        }
        else
        {
            return Utils.PSDColor(100, 100, 100, 255);
        }
    }
    /// <summary>
    /// Levels 0 and 1 show white, and anything higher shows yellow.
    /// </summary>
    private Color GetColorOfLevel(int i)
    {
        if (i < 2)
        {
            return Color.white;
        }
        else
        {
            return Color.yellow;
        }
    }
    public override bool Initialize(string name)
    {
        base.Initialize(name);
        BuildControlls();
        UpdateMasterToggles();
        return true;
    }
    /// <summary>
    /// A tag shows info when its level is at most 1, warnings when at most 2, and errors when at
    /// most 3, matching the module thresholds. The counters are named for the opposite end of that
    /// range: CountError (level &lt;= 1) drives the info master, and CountInfo (level &lt;= 3)
    /// drives the error master. For example, three tags at levels 1, 2 and 3 give error master 1,
    /// warn master 0 and info master 0.
    /// </summary>
    void UpdateMasterToggles()
    {
        LogTag[] Tags = Utils.GetEnumArray<LogTag>();
        int CountInfo = 0;
        int CountWarn = 0;
        int CountError = 0;
        for (int i = 0; i < Tags.Length; i++)
        {
            int level = Logger.GetLevelOfTag(Tags[i]);
            if (level <= 3)
            {
                CountInfo++;
            }
            if (level <= 2)
            {
                CountWarn++;
            }
            if (level <= 1)
            {
                CountError++;
            }
        }
        if (CountInfo == Tags.Length)
        {
            UpdateErrorMaster(true, false);
        }
        else if (CountInfo == 0)
        {
            UpdateErrorMaster(false, true);
        }
        else
        {
            UpdateErrorMaster(false, false);
        }

        if (CountWarn == Tags.Length)
        {
            UpdateWarnMaster(true, false);
        }
        else if (CountWarn == 0)
        {
            UpdateWarnMaster(false, true);
        }
        else
        {
            UpdateWarnMaster(false, false);
        }

        if (CountError == Tags.Length)
        {
            UpdateInfoMaster(true, false);
        }
        else if (CountError == 0)
        {
            UpdateInfoMaster(false, true);
        }
        else
        {
            UpdateInfoMaster(false, false);
        }
    }
    void UpdateErrorMaster(bool active, bool inactive)
    {
        if (active) MasterError = 1;
        else if (inactive) MasterError = -1;
        else MasterError = 0;
    }
    void UpdateWarnMaster(bool active, bool inactive)
    {
        if (active) MasterWarn = 1;
        else if (inactive) MasterWarn = -1;
        else MasterWarn = 0;
    }
    void UpdateInfoMaster(bool active, bool inactive)
    {
        if (active) MasterInfo = 1;
        else if (inactive) MasterInfo = -1;
        else MasterInfo = 0;
    }
    public override void Terminate()
    {
        base.Terminate();
    }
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
        if (!mHolding) return;
        // Moves the content by the distance the pointer has travelled since StartDrag. Starting at
        // (0, 0) with the press at (100, 200), a pointer at (130, 180) places the content at (30,
        // -20).
        Vector2 delta = InputManager.Instance.InputPosition - mStartTouchPos + mStartDialogPos;
        Content.anchoredPosition = delta;
    }
    public void StartDrag()
    {
        mStartTouchPos = InputManager.Instance.InputPosition;
        mStartDialogPos = Content.anchoredPosition;
        mHolding = true;
    }
    public void HandleRelease()
    {
        mHolding = false;
    }
    /// <summary>
    /// Master toggles force every tag to a single level. If all tags show info, level 2 turns info
    /// off but keeps warnings and errors; otherwise level 1 turns everything on. ToggleWarn and
    /// ToggleError follow the same pattern one level higher, replacing each tag's previous setting
    /// for all channels.
    /// </summary>
    public void ToggleInfo()
    {
        if (MasterInfo == 1)
        {
            UpdateModules(2);
        }
        else
        {
            UpdateModules(1);
        }
    }
    public void ToggleWarn()
    {
        if (MasterWarn == 1)
        {
            UpdateModules(3);
        }
        else
        {
            UpdateModules(2);
        }
    }
    public void ToggleError()
    {
        if (MasterError == 1)
        {
            UpdateModules(4);
        }
        else
        {
            UpdateModules(3);
        }
    }
    /// <summary>
    /// Each module's Level setter already writes to the logger, recomputes the masters and
    /// refilters, so those steps run once per module and once more here.
    /// </summary>
    public void UpdateModules(int level)
    {
        for (int i = 0; i < mModules.Count; i++)
        {
            mModules[i].SetLevel(level);
        }
        UpdateMasterToggles();
        Logger.FilterHistory();
    }
    public void BuildControlls()
    {
        LogTag[] Tags = Utils.GetEnumArray<LogTag>();
        // SetControl places module i 30 units below module i - 1.
        for (int i = 0; i < Tags.Length; i++)
        {
            LogModuleController controller = DialogManager.Instance.AddModule("LogControlModule", this, SettingsControls) as LogModuleController;
            controller.SetControl(Tags[i], i);
            mModules.Add(controller);
        }
    }
    public void ShowHideSettings()
    {
        if (SettingsActive)
        {
            Settings.SetActive(false);
            SettingsActive = false;
        }
        else
        {
            Settings.SetActive(true);
            // The masters are recomputed on reopening so they reflect level changes made while the
            // pane was hidden.
            UpdateMasterToggles();
            SettingsActive = true;
        }
    }
    public void SetLevelOfTag(LogTag tag, int level)
    {
        Logger.SetLevelofTag(tag, level);
        UpdateMasterToggles();
        Logger.FilterHistory();
    }
    public void DoNothing()
    {
        Logger.Log("You Hit Me");
    }
}
