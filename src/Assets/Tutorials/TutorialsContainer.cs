/*
 * Holds the tutorial camera and UI canvas. Initialize turns both off, registers the canvas as
 * DialogManager's tutorial UI parent, and renders the canvas through the Alert camera. UISwitch
 * toggles the canvas. CameraSwitch toggles the camera and copies the Game camera's position and
 * orthographic size onto it.
 */
using UnityEngine;

public class TutorialsContainer : MonoBehaviour
{
    public GameObject Camera;
    public GameObject UICanvas;

	public void Initialize()
    {
        Camera.SetActive(false);
        UICanvas.SetActive(false);
        DialogManager.Instance.TutorialUIParent = UICanvas.transform;

        var canvas = UICanvas.GetComponent<Canvas>();
        canvas.worldCamera = CameraManager.Instance.GetCamera("Alert");
    }

    public void UISwitch(bool on)
    {
        UICanvas.SetActive(on);
    }
    
    public void CameraSwitch(bool on)
    {
        Camera.SetActive(on);
        // The copy happens on every call, even when switching off, so the camera matches the Game
        // view whenever it is next enabled.
        Camera.transform.position = CameraManager.Instance.GetCameraObject("Game").transform.position;
        Camera.GetComponent<Camera>().orthographicSize = CameraManager.Instance.OrthographicViewSize;
    }
}
