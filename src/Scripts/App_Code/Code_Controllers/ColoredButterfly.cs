using System.Collections;
using UnityEngine;

/// <summary>
/// Initialize must run before Play, which uses mCracksAnimation, mSkeleton and mPath set there.
/// </summary>
public class ColoredButterfly : MonoBehaviour
{
    public GameObject Butterfly;
    public GameObject ButterflyControl;
    public GameObject Overlay;

    Animator mCracksAnimation;
    SkeletonAnimation mSkeleton;
    GameTileType mColor;
    string mPlayTrigger;
    System.Action mOnComplete;
    iTweenPath mSpline;
    Vector3[] mPath;

    /// <summary>
    /// Play the cracked egg animation, and then the colored butterfly, and invoke callback when done.
    /// </summary>
    public void Play(float speed)
    {
        Logger.Log("Playing Colored Butterfly", LogType.Dialog, LogTag.Default);

        // If it isn't the Purge egg (total white), play the animation for the regular
        // colored cocoons.
        if (mColor != GameTileType.ColorPurge)
        {
            // Play animation (crack the cocoon)
            string crackTrigger = "PlayCracks";
            mCracksAnimation.SetTrigger(crackTrigger);
            mCracksAnimation.speed = speed;

            //Wait one second (scaled by speed) and then start the effect.
            Wait.For(1.0f / speed, PlayBurst);
        }
        // Otherwise start the butterfly animation right away
        else
        {
            // ColorPurge skips both the crack and the burst stages.
            StartAnimation();
        }
    }

    /// <summary>
    /// After the egg crack animation is played (but before the butterfly
    /// animation officially starts), burst a color effect, disappearing the explosion
    /// as we move colors out of the way (starting the butterfly animation)
    /// </summary>
    public void PlayBurst()
    {
        // Play the burst effect
        GameObject effect = ResourceManager.Create("MatchEffect");
        effect.transform.position = gameObject.transform.position;
        effect.GetComponent<TileRemoveEffect>().Initialize(mColor, true);

        // Leaves 0.15 s between the burst and the start of the flight.
        Wait.For(0.15f, StartAnimation);
    }

    /// <summary>
    /// Starts the butterfly spline animation and its associated tween to make
    /// it move along that spline path
    /// </summary>
    public void StartAnimation()
    {
        // Call our method that will start the spawning of target (usually effects
        // removing destroyed tiles and dispersing their collected goals)
        if (mOnComplete != null)
            mOnComplete();

        // Remove the cocoon overlay and play the butterfly animation with the corresponding color (or default butterfly)
        Overlay.SetActive(false);
        Butterfly.SetActive(true);

        // Let the butterfly animation run.
        mSkeleton.timeScale = 1.0f;

        // Run our tween to move the colored butterfly along the set of points
        Hashtable args = iTween.Hash(
            "path", mPath,
            "orienttopath", true,
            "movetoPath", false,
            "islocal", false,
            "time", 1.50f,
            "easetype", iTween.EaseType.linear,
            "oncompletetarget", gameObject,
            "oncomplete", "End");

        iTween.MoveTo(ButterflyControl, args);
    }

    /// <summary>
    /// Invoked by name through iTween's "oncomplete", so a rename silently stops the destroy.
    /// </summary>
    public void End()
    {
        Destroy(gameObject);
    }

    public void Initialize(GameTileType color, Vector3 pos, System.Action onComplete)
    {
        Logger.Log("Initializing Colored Butterfly Animation.", LogType.Dialog, LogTag.Default);

        mOnComplete = onComplete;

        mColor = color;

        // Hook up our butterfly animation component.
        mSkeleton = Butterfly.GetComponent<SkeletonAnimation>();

        // Finding the correct animation (don't play until explosion is done)
        if (mColor != GameTileType.ColorPurge)
        {
            // The animation name is the lowercased enum name. For example, a color named Red needs
            // an animation "fly_red" in the skeleton.
            mSkeleton.AnimationName = "fly_" + color.ToString().ToLower();
        }
        else
        {
            mSkeleton.AnimationName = "fly";
        }

        // Hold the animation until the butterfly is released.
        mSkeleton.timeScale = 0;

        // Set the placement position relative to where the parent was
        // (The position is in world coords)
        gameObject.transform.position = pos;

        // Hide the butterfly until the cocoon opens
        Butterfly.gameObject.SetActive(false);

        // Get the animator that opens the cocoon
        mCracksAnimation = Overlay.GetComponentInChildren<Animator>();

        // Let's randomize the path this and the scale butterfly that follows
        float rotateAngle = Random.Range(-60f, 60f); ;
        // Multiplies the prefab's existing scale, so the butterfly ends up 0.65 to 0.85 of it.
        float scale = Random.Range(0.65f, 0.85f);

        //do we want to use a mirrored spline path?
        bool isMirrored = Random.Range(0, 10) > 4;


        // Let's randomize which path we do 
        int randomPath = Random.Range(1, 4);
        // Each point is rotated, then optionally mirrored, then offset, in that order. Rotation
        // and mirroring work about the origin, so both must happen before the offset to pos.
        mPath = Game.Instance.GetAnimationPath("FlyPath" + randomPath);

        // Then add it to the new position of the NewButterflyAnimator to offset it at run-time
        for (int i = 0; i < mPath.Length; i++)
        {
            // Rotate it by the random angle
            mPath[i] = Utils.RotatePointAroundPivot(mPath[i], Vector3.zero, new Vector3(0, 0, rotateAngle));

            // Do we need to mirror the path?
            if (isMirrored)
            {
                mPath[i] = new Vector3(-mPath[i].x, mPath[i].y, mPath[i].z);
            }

            // And move it over to where we need it to be
            mPath[i] = pos + mPath[i];
        }

        // Let's multiply the scale of the butterfly so that it's smaller/bigger
        Butterfly.transform.localScale *= scale;
    }
}
