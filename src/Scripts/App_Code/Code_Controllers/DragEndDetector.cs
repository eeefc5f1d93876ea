/*
 * Forwards begin-drag and end-drag events to the nearest ancestor dialog controller, but only when
 * that controller is a QuoteBrowserController. For any other controller, both handlers do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragEndDetector : MonoBehaviour, IEndDragHandler, IBeginDragHandler
{
    private DialogController mParent;
    private QuoteBrowserController mQBParent;

    public void OnEndDrag(PointerEventData data)
    {
        if (mQBParent != null)
        {
            mQBParent.StopDragging(false);
        }
    }
    public void OnBeginDrag(PointerEventData data)
    {
        if(mQBParent != null)
        {
            mQBParent.StartDragging();
        }
    }

    public void Start()
    {
        mParent = FindMyController();
        // The "as" cast leaves mQBParent null when the controller is of another type, and both
        // handlers check for that.
        mQBParent = mParent as QuoteBrowserController;

    }
    private DialogController FindMyController()
    {
        Transform t = gameObject.transform;
        DialogController d = null;

        // The search starts at the parent, so a DialogController on this object itself is never
        // found. It stops at the first controller or at a transform named "UI", and in the second
        // case it returns that transform's controller, which may be null.
        do
        {
            t = t.parent;
            d = t.gameObject.GetComponent<DialogController>();
        }
        while (d == null && t.gameObject.name != "UI");

        return (d);
    }
}
