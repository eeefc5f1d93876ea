/*
 * Binds one property of a dialog's view model to one property of a UI component on the same
 * object. Start finds the nearest DialogController above this object and looks up the DataBinding
 * property on it by reflection. It then splits UIProperty into a component name and a property
 * name and registers with UIBindings. UpdateUI dispatches on the component name to a setter that
 * reads the bound value, writes it to the UI only when it differs, and records a string form for
 * GetValue. Problems are recorded in info and read through GetInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;


public class BindingComponent : MonoBehaviour
{
    /// <summary>
    /// Name of a public property on the dialog controller, looked up by reflection.
    /// </summary>
    public string DataBinding;
    /// <summary>
    /// Expected as Component.Property, for example "Text.Color" or "RectTransform.Width"; a comma
    /// also works as the separator.
    /// </summary>
    public string UIProperty;
    /// <summary>
    /// When set, UIBindings refreshes this binding on its timer; otherwise it updates only through
    /// Refresh or GetValue.
    /// </summary>
    public bool UpdateOnChange = false;

    public string UIObject
    {
        // Reads the name of the found controller, so it needs Start to have found one.
        get { return mViewModel.name; }
    }

    public string Component
    {
        get { return mUIComponent; }
    }

    public string Property
    {
        get { return mUIProperty; }
    }

    private string mUIComponent;
    private string mUIProperty;
    /// <summary>
    /// Holds the found DialogController; reflection uses its runtime type.
    /// </summary>
    private Object mViewModel;
    /// <summary>
    /// Holds the string form of the last value read, returned by GetValue. It is reset to "null"
    /// before each update and stays "null" when the chosen setter records nothing.
    /// </summary>
    private string mStringValue;

    void Start()
    {
        mViewModel = FindMyController();
        mStringValue = string.Empty;
        if (mViewModel == null)
        {
            Logger.Log("Error - Could not find the Dialog Controller for the binding: " + DataBinding + " -> " + UIProperty, LogType.Error, LogTag.Default);
            Logger.Log("****Error - Could not find the Dialog Controller for the binding: " + DataBinding + " -> " + UIProperty, LogType.Assets, LogTag.Default);
            return;
        }
        // A missing property is logged but Start continues, so the binding still registers and
        // UpdateUI reports the problem through info.
        DataProperty = mViewModel.GetType().GetProperty(DataBinding);
        if (DataProperty == null)
        {
            Logger.Log("Error - Could not find the Data Property for the binding: " + DataBinding + " -> " + UIProperty, LogType.Error, LogTag.Default);
            Logger.Log("****Error - Could not find the Dialog Controller for the binding: " + DataBinding + " -> " + UIProperty, LogType.Assets, LogTag.Default);
        }

        // Exactly two parts are required: "Text.Text" gives component Text and property Text,
        // while "Text" or "A.B.C" is rejected and the binding never registers.
        string[] parts = UIProperty.Split(new char[] {'.', ','});

        if (parts.Length != 2)
        {
            Logger.Log("Error - UI Property binding not correclty set.", LogType.Error, LogTag.Default);
            return;
        }

        mUIComponent = parts[0];
        mUIProperty = parts[1];

        // Registration happens only after both names are set, so the timer-driven refresh always
        // has a component and property to dispatch on.
        UIBindings.Instance.AddBinding(this);

        // Pushes the current value into the UI immediately instead of waiting for the first
        // refresh.
        UpdateUI();
    }

    void OnDestroy()
    {
        // UIBindings.Instance is null when no object named Main can be found, in which case there
        // is nothing to unregister from.
        if(UIBindings.Instance == null)
        {
            return;
        }
        UIBindings.Instance.RemoveBinding(this);
    }

    void Update()
    {
    }

    /// <summary>
    /// Returns early with a message in info when the controller or property is missing; an unknown
    /// component name also only sets info.
    /// </summary>
    public void UpdateUI()
    {
        if (mViewModel == null)
        {
            info = "View Model cannot be found";
            Logger.Log("View Model cannot be found", LogType.Assets, LogTag.Default);
            return;
        }

        if (DataProperty == null)
        {
            info = "DataProperty cannot be found";
            return;
        }

        mStringValue = "null";
        switch (mUIComponent)
        {
            case "Text":
                SetText();
                break;
            case "RectTransform":
                SetRect();
                break;
            case "Image":
                SetImage();
                break;
            case "Button":
                SetButton();
                break;
            case "gameObject":
                SetObject();
                break;
            default:
                info = "Failed to find the UI Component " + mUIComponent;
                break;
        }
    }

    /// <summary>
    /// Walks up from the parent, so a controller on this object itself is not found. It stops at
    /// the first DialogController or at an object named UI, and returns null if that UI object has
    /// no controller.
    /// </summary>
    DialogController FindMyController()
    {
        Transform p = gameObject.transform;
        DialogController dc = null;
        do
        {
            p = p.parent;
            dc = p.gameObject.GetComponent<DialogController>();
        }
        while (dc == null && p.gameObject.name != "UI");

        return dc;
    }

    /// <summary>
    /// Refreshes the UI first, so the returned string reflects the value just read.
    /// </summary>
    public string GetValue()
    {
        UpdateUI();
        return mStringValue;
    }

    public string GetInfo()
    {
        return info;
    }

    /// <summary>
    /// Set in Start; it is null when the view model has no public property named DataBinding.
    /// </summary>
    public PropertyInfo DataProperty;

    string info;

    // UI Setting Functions
    public void SetText()
    {
        // Text bindings support Text, Color and Material. The bound value is cast directly, so its
        // type must be string or Color respectively.
        Text t = gameObject.GetComponent<Text>();
        if (t == null)
        {
            Logger.Log("Text component is null.", LogType.Assets, LogTag.Default);
            Logger.Log("Text component is null", LogType.Assets, LogTag.Default);
            return;
        }

        switch (mUIProperty)
        {
            case "Text":
                string textval = (string)DataProperty.GetValue(mViewModel, null);
                mStringValue = textval;
                if (t.text != textval)
                    t.text = textval;
                break;
            case "Color":
                Color col = (Color)DataProperty.GetValue(mViewModel, null);
                // The recorded string is the Text's color before this update, not the bound value.
                mStringValue = t.color.ToString();
                if (t.color != col)
                    t.color = col;
                break;
            case "Material":
                // Material ignores the bound value and assigns null, so the Text falls back to its
                // default material.
                t.material = null;
                break;
            default:
                info = "Failed to find the Text Property " + mUIProperty;
                break;
        }
    }

    public void SetRect()
    {
        // Each case casts the bound value to Vector2 or float and changes only the named part of
        // anchoredPosition, sizeDelta or the anchors, keeping the other axis; a missing
        // RectTransform makes the call do nothing.
        RectTransform r = gameObject.GetComponent<RectTransform>();

        if (r == null)
            return;

        switch (mUIProperty)
        {
            case "Position":
                Vector2 pos = (Vector2)DataProperty.GetValue(mViewModel, null);
                mStringValue = pos.ToString();
                if (pos != r.anchoredPosition)
                    r.anchoredPosition = pos;
                break;
            case "PosX":
                float posx = (float)DataProperty.GetValue(mViewModel, null);
                mStringValue = posx.ToString();
                if (posx != r.anchoredPosition.x)
                    r.anchoredPosition = new Vector2(posx, r.anchoredPosition.y);
                break;
            case "PosY":
                float posy = (float)DataProperty.GetValue(mViewModel, null);
                mStringValue = posy.ToString();
                if (posy != r.anchoredPosition.y)
                    r.anchoredPosition = new Vector2(r.anchoredPosition.x, posy);
                break;
            case "Width":
                float width = (float)DataProperty.GetValue(mViewModel, null);
                mStringValue = width.ToString();
                if (width != r.sizeDelta.x)
                    r.sizeDelta = new Vector2(width, r.sizeDelta.y);
                break;
            case "Height":
                float height = (float)DataProperty.GetValue(mViewModel, null);
                mStringValue = height.ToString();
                if (height != r.sizeDelta.y)
                    r.sizeDelta = new Vector2(r.sizeDelta.x, height);
                break;
            case "AnchorMinX":
                float aminx = (float)DataProperty.GetValue(mViewModel, null);
                mStringValue = aminx.ToString();
                if (aminx != r.anchorMin.x)
                    r.anchorMin = new Vector2(aminx, r.anchorMin.y);
                break;
            case "AnchorMaxX":
                float amaxx = (float)DataProperty.GetValue(mViewModel, null);
                mStringValue = amaxx.ToString();
                if (amaxx != r.anchorMax.x)
                    r.anchorMax = new Vector2(amaxx, r.anchorMax.y);
                break;
            case "AnchorX":
                float anchx = (float)DataProperty.GetValue(mViewModel, null);
                mStringValue = anchx.ToString();
                // AnchorX sets both the min and max x to the value, pinning the horizontal anchor
                // to one point; the change check looks only at the max x.
                if (anchx != r.anchorMax.x)
                {
                    r.anchorMax = new Vector2(anchx, r.anchorMax.y);
                    r.anchorMin = new Vector2(anchx, r.anchorMin.y);
                }
                break;
            default:
                info = "Failed to find the Rect Transform Property " + mUIProperty;
                break;
        }
    }

    public void SetImage()
    {
        Image img = gameObject.GetComponent<Image>();

        if (img == null)
            return;

        switch (mUIProperty)
        {
            case "SourceImage":
                Sprite spr = (Sprite)DataProperty.GetValue(mViewModel, null);
                if (spr != null)
                {
                    mStringValue = spr.name;
                    // Sprites are compared by name, so a different sprite with the same name is
                    // not assigned.
                    if ((img.sprite == null) || img.sprite.name != spr.name)
                        img.sprite = spr;
                }
                else
                {
                    // A null sprite leaves the image unchanged and is reported only through info.
                    info = "Sprite value in Data Binding " + DataProperty.Name + " is NULL";
                }
                break;
            case "Color":
                Color col = (Color)DataProperty.GetValue(mViewModel, null);

                // Unlike the Text case, the recorded string is the color after the update.
                if (img.color != col)
                    img.color = col;
                mStringValue = img.color.ToString();
                break;
            case "Material":
                img.material = null;
                break;
            case "FillAmount":
                float fillAmt = (float)DataProperty.GetValue(mViewModel, null);
                mStringValue = fillAmt.ToString();
                // FillAmount is assigned on every update without a change check.
                img.fillAmount = fillAmt;
                break;
            default:
                info = "Failed to find the Image Property " + mUIProperty;
                break;
        }
    }

    /// <summary>
    /// Button bindings reach this setter but change nothing.
    /// </summary>
    public void SetButton()
    {

    }

    /// <summary>
    /// Active shows or hides the whole object. Deactivation does not remove the binding from
    /// UIBindings, so a timer refresh can still turn the object back on.
    /// </summary>
    public void SetObject()
    {
        GameObject obj = gameObject;
        if (obj == null)
            return;

        switch (mUIProperty)
        {
            case "Active":
                bool bval = (bool)DataProperty.GetValue(mViewModel, null);
                mStringValue = bval.ToString();
                if (obj.activeSelf != bval)
                    obj.SetActive(bval);
                break;
            default:
                info = "Failed to find the Image Property " + mUIProperty;
                break;
        }
    }
}
