/*
 * Previews a level when this object is clicked. It listens for the Click signal while it exists,
 * raycasts from the mouse position through the main camera against 2D colliders, and reacts only
 * when its own transform is hit.
 */
using UnityEngine;

public class TempLevelMarker : MonoBehaviour
{
	public int Level;
	public int LevelGUID;

    void Start ()
    {
        Signal.AddListener<Vector2>(SigType.Click, HandleClick, true);
    }

    void OnDestroy ()
    {
        // Removes the listener that Start added, so clicks stop reaching a destroyed marker.
        Signal.RemoveListener<Vector2>(SigType.Click, HandleClick);
    }

    public void HandleClick (Vector2 click)
    {
        if (Camera.main == null) {
            return;
        }
            
        // The ray uses Input.mousePosition, not the click vector passed in.
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        var hit = Physics2D.GetRayIntersection(ray, float.PositiveInfinity);
        if (hit.collider != null && hit.collider.transform == gameObject.transform) {
            Logger.Log("Level " + Level + " clicked.");
            // Passes Level - 1, so Level 1 previews index 0.
            Game.Instance.PreviewLevel(Level - 1);
        }
    }
}
