using UnityEngine;

/// <summary>
/// This is a debug script to see the route a boat takes
/// </summary>
public class PathAdvance : MonoBehaviour 
{
    private float mLastMouseDown;
    public float mClickDelay = .5f;
    public float mLerpTime = 1;

    private int mPathUsed = 1;

	// Use this for initialization
	void Start () 
    {
        Signal.AddListener<Vector2>(SigType.TouchDown, Touched<Vector2>, true);
	}

    private void Touched<Vector2>(Vector2 touchVector)
    {
        // Ignores touches within mClickDelay seconds of the last accepted one. Each accepted touch
        // plays the next numbered path, and once a path is missing, touches do nothing.
        if (Time.time > mLastMouseDown + mClickDelay)
        {
            if (iTweenPath.GetPath("Level" + mPathUsed) == null)
                return;
            iTween.MoveTo(gameObject, iTween.Hash("path", iTweenPath.GetPath("Level" + mPathUsed++), "time", 1));
            mLastMouseDown = Time.time;
        }
    }
}
