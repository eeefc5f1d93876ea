/*
 * Places one layer of a parallax scene. Initialize records the layer's start position, sets the
 * sorting order of every child sprite from its Distance, and derives a movement factor.
 * UpdatePosition then sets the layer to that start position plus the camera offset scaled by the
 * factor, so a layer moves faster or slower than the camera depending on its depth.
 */
using UnityEngine;

public class ParallaxObjectController : MonoBehaviour {

    public float Distance;
    public SpriteOrderGroup SpriteGroup;

    protected Vector3 mOrigin;

    protected float mPositionFactor;

    public virtual bool Initialize(float cameraFocalDepth, float camPerspective)
    {
        // Nearer layers sort higher: Distance 20 with group value G gives order G + 80, and a
        // fractional Distance is truncated first.
        int spriteAdjust = 100 - (int)Distance;
        SetPositionFactor(cameraFocalDepth, camPerspective);

        SpriteRenderer[] spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
        mOrigin = gameObject.transform.localPosition;
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].sortingOrder = (int)SpriteGroup + spriteAdjust;
        }
        return true;
    }

    public virtual void UpdatePosition(Vector3 diff)
    {
        Vector3 diffPos = new Vector3(diff.x * mPositionFactor, diff.y * mPositionFactor, 0);
        gameObject.transform.localPosition = mOrigin + diffPos;
    }

    void SetPositionFactor(float camFocalDepth, float camPerspectiveFactor)
    {
        // A Distance of zero or less pins the layer with a factor of 0, which also keeps the
        // logarithm below from seeing a non-positive value.
        if (Distance <= 0.00001f) //0
        {
            mPositionFactor = 0f;
            return;
        }
        // The factor is -ln(Distance / focal depth) times perspective, so a layer at the focal
        // depth gets 0, nearer layers a positive factor and farther layers a negative one; for
        // example, Distance 5 and depth 10 gives about 0.69 times perspective.
        float dVal = 1.0f / camFocalDepth;
        float logVal = -1f * Mathf.Log(Distance * dVal);
        mPositionFactor = logVal * camPerspectiveFactor;
    }

    /// <summary>
    /// Same logarithmic factor with perspective fixed at 1, applied to a single camera coordinate.
    /// </summary>
    float CalcPos(float cameraPos, float cameraFocalDist)
    {
        if (Distance <= 0.00001f)
        {
            return 0f;
        }
        float dVal = 1.0f / cameraFocalDist;
        float logVal = -1f * Mathf.Log(Distance * dVal);
        float factor = logVal * 1.0f;
        float pos = cameraPos * factor;
        return pos;
    }
}
