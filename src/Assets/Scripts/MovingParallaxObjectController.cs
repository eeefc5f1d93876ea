/*
 * Adds a steady horizontal drift on top of the base parallax offset. LateUpdate moves the object
 * each frame and records the total drift since Initialize. UpdatePosition adds that recorded drift
 * to the camera-driven offset, so a camera move does not erase the drift.
 */
using UnityEngine;

public class MovingParallaxObjectController : ParallaxObjectController {

    public float HorizontalDrift;
    public float DriftLimit;

    bool mMoving = true;
    float mTotalDrift;
    float mInitializeTime;


    public override bool Initialize(float cameraFocalDepth, float camPerspective)
    {
        mInitializeTime = Time.time;
        base.Initialize(cameraFocalDepth, camPerspective);
        return true;
    }

    void LateUpdate()
    {
        // A drift of zero or less never moves the object.
        if (!mMoving || HorizontalDrift < 0.00001f)
            return;

        Vector3 pos = gameObject.transform.localPosition;
        gameObject.transform.localPosition = new Vector3(pos.x + HorizontalDrift * Time.deltaTime, pos.y, pos.z);
        // Drift stops once the elapsed drift passes DriftLimit; for example, HorizontalDrift 2
        // with DriftLimit 10 stops after about 5 seconds.
        if (HorizontalDrift * (Time.time - mInitializeTime) > DriftLimit)
        {
            mMoving = false;
        }

        mTotalDrift = HorizontalDrift * (Time.time - mInitializeTime);
    }

    public override void UpdatePosition(Vector3 diff)
    {
        Vector3 diffPos = new Vector3(diff.x * mPositionFactor + mTotalDrift, diff.y * mPositionFactor, 0);
        gameObject.transform.localPosition = mOrigin + diffPos;
    }
}
