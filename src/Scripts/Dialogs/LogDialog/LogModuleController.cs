/*
 * One row of the log settings, bound to a single LogTag, with three images showing whether that
 * tag's info, warning and error output are on. A single Level value decides all three: below 2
 * info is on, below 3 warnings are on, and below 4 errors are on. Every change of Level is passed
 * to the owning log dialog, which stores it in the logger and refreshes its master buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogModuleController : DialogController
{
    public Text Title;
    public Image ErrorImage;
    public Image WarnImage;
    public Image InfoImage;
    public RectTransform Rect;
    /// <summary>
    /// Looked up by name in Initialize. Every setter below goes through it, so Initialize must run
    /// before them.
    /// </summary>
    private LogDialogController Control;
    private bool mInfo;
    private bool mWarn;
    private bool mError;
    private int mLevel;
    private LogTag mTag;
    public bool InfoActive
    {
        get
        {
            return mInfo;
        }
        set
        {
            mInfo = value;
            InfoImage.color = Control.GetInfoColors(InfoActive ? 1 : -1);
        }
    }
    public bool WarnActive
    {
        get
        {
            return mWarn;
        }
        set
        {
            mWarn = value;
            WarnImage.color = Control.GetWarnColors(WarnActive ? 1 : -1);
        }
    }
    public bool ErrorActive
    {
        get
        {
            return mError;
        }
        set
        {
            mError = value;
            ErrorImage.color = Control.GetErrorColors(ErrorActive ? 1 : -1);
        }
    }
    public int Level
    {
        get
        {
            return mLevel;
        }
        set
        {
            // For example, level 2 turns info off and keeps warnings and errors on, while level 4
            // turns all three off.
            mLevel = value;
            Control.SetLevelOfTag(mTag, mLevel);
            if (mLevel < 2)
            {
                InfoActive = true;
            }
            else
            {
                InfoActive = false;
            }
            if (mLevel < 3)
            {
                WarnActive = true;
            }
            else
            {
                WarnActive = false;
            }
            if (mLevel < 4)
            {
                ErrorActive = true;
            }
            else
            {
                ErrorActive = false;
            }
        }
    }
    public override bool Initialize(string name)
    {
        base.Initialize(name);
        Control = DialogManager.Instance.GetDialog("LogDialog") as LogDialogController;
        return true;
    }
    public void SetControl(LogTag tag, int i)
    {
        mTag = tag;
        Title.text = tag.ToString();
        // Reading the stored level and assigning it writes the same value back and recolors the
        // three images.
        Level = Logger.GetLevelOfTag(tag);
        Rect.anchoredPosition = new Vector2(0, -30 * i);
    }
    public void SetLevel(int level)
    {
        Level = level;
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

    /// <summary>
    /// Clicking a channel that is on raises the level just past it. Clicking one that is off lowers
    /// the level to the highest one that still shows it, which turns every higher-severity channel
    /// on as well; for example, ToggleWarn at level 4 sets level 2 and turns errors back on.
    /// </summary>
    public void ToggleInfo()
    {
        if (InfoActive)
        {
            Level = 2;
        }
        else
        {
            Level = 1;
        }
    }
    public void ToggleWarn()
    {
        if (WarnActive)
        {
            Level = 3;
        }
        else
        {
            Level = 2;
        }
    }
    public void ToggleError()
    {
        if (ErrorActive)
        {
            Level = 4;
        }
        else
        {
            Level = 3;
        }
    }

}
