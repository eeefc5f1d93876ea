/*
 * Keeps an InputField and a string property of the nearest DialogController above it in step, in
 * both directions. Edits to the field write its text into the property by reflection.
 * SetInputField signals whose id equals DataBinding write their content into the field. At Start,
 * the property's current value is pushed into the field through the same handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

public class InputBindingComponent : MonoBehaviour
{

    Object mViewModel;
    public string DataBinding;
    PropertyInfo DataProperty;

    InputField mInput;

    void Start()
    {
        mViewModel = FindMyController();
        if (mViewModel == null)
        {
            Logger.Log("Error - Could not find the Dialog Controller for the binding: " + DataBinding, LogType.Error, LogTag.Default);
            return;
        }
        DataProperty = mViewModel.GetType().GetProperty(DataBinding);
        if (DataProperty == null)
        {
            Logger.Log("Error - Could not find the Data Property for the binding: " + DataBinding, LogType.Error, LogTag.Default);
            return;
        }

        mInput = gameObject.GetComponent<InputField>();
        if (mInput == null)
        {
            Logger.Log("Error - There is not Input Component on the object " + gameObject.name, LogType.Error, LogTag.Default);
            return;
        }

        // The listener ignores its argument and reads mInput.text, which holds the edited value.
        mInput.onValueChanged.AddListener(delegate(string s) { InputChange(s); });

        // Subscribes only after every lookup succeeded, so a failed Start never listens; OnDestroy
        // removes the listener either way.
        Signal.AddListener<string, string>(SigType.SetInputField, SetFieldHandler, true);

        object o = DataProperty.GetValue(mViewModel, null);
        if (o != null)
        {
            // Passes DataBinding as the id so the handler's id check accepts the initial value.
            SetFieldHandler(DataBinding, o.ToString());
        }

    }

    void OnDestroy()
    {
        Signal.RemoveListener<string, string>(SigType.SetInputField, SetFieldHandler);
    }

    /// <summary>
    /// Same upward search as BindingComponent: the first DialogController from the parent up,
    /// stopping at an object named UI.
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

    public void InputChange(string s)
    {
        string strval = mInput.text;
        // The property must accept a string value.
        DataProperty.SetValue(mViewModel, strval, null);
    }

    public void SetFieldHandler(string id, string content)
    {
        Logger.Log("RecievedSignal: " + id, LogType.Default, LogTag.Default);
        if (id == DataBinding)
        {
            Logger.Log("Setting Input Field: " + id + " to " + content, LogType.Default, LogTag.Default);
            mInput.text = content;
        }
    }
}
