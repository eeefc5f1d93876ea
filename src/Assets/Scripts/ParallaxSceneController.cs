/*
 * Drives a parallax scene from one camera. On its first active Update it initializes every layer
 * controller found among the container's direct children. After that, on each frame where the
 * camera's local position changed, it passes that position to every layer. It also runs a timed
 * fade, started by FadeIn or FadeOut, that sets the alpha of every sprite and mesh renderer under
 * it. In play mode it scales the container to the screen's aspect ratio; in edit mode it works
 * only while ActiveInEditor is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ParallaxSceneController : MonoBehaviour {

    public Vector2 ReferenceResolution;
    public GameObject ParallaxCam;
    public GameObject SceneObjectsContainer;
    public float CameraFocusDepth;
    public float CameraPerspective;
    public bool ActiveInEditor;
    public bool TiltActive;
    public float TiltSensitivity;

    List<ParallaxObjectController> mSceneObjects = new List<ParallaxObjectController>();
    Vector3 mStartPos;
    Vector3 mLastPos;
    bool mInitialized;
    Vector3 mDefaultCamPos;
    Vector3 mTiltOffset;

    float mFadeTime;
    float mFadeTicker;
    // 0 is not active
    // 1 is fading in
    // -1 is fading out
    int mFadeState;
    /// <summary>
    /// Invoked once on the frame a fade-out completes; a fade-in never calls it.
    /// </summary>
    Action EndAction;

    SpriteRenderer[] mSRArray;
    MeshRenderer[] mMRArray;

    /// <summary>
    /// Runs once, either when called directly or lazily from Update. It sets ActiveInEditor so the
    /// scene keeps updating in the editor afterward. The renderer arrays are captured here, so
    /// renderers added later are not faded.
    /// </summary>
    public void Initialize()
    {
        LoadSceneObjects();

        if (Application.isPlaying)
        {
            // Aspect scaling applies only in play mode; in edit mode the container keeps its
            // scale.
            SetSize();
        }

        ActiveInEditor = true;
        mInitialized = true;
        mDefaultCamPos = ParallaxCam.transform.localPosition;
        mTiltOffset = mDefaultCamPos;
        mFadeState = 0;

        mSRArray = gameObject.GetComponentsInChildren<SpriteRenderer>();
        mMRArray = gameObject.GetComponentsInChildren<MeshRenderer>();
    }

    void Update()
    {
        // In edit mode nothing runs until ActiveInEditor is set.
        if (Application.isPlaying == false && ActiveInEditor == false)
            return;

        if (mInitialized == false)
        {
            Initialize();
        }

        if (mFadeState != 0)
        {
            UpdateFade();
        }

        //Call for processing inputs/Sensors for tilt     
        if (TiltActive)
        {
            AdjustCameraTilt();
        }

        Vector3 campos = ParallaxCam.transform.localPosition;
        // Layers are repositioned only when the camera's local position differs from the one used
        // last time.
        if (campos == mLastPos)
            return;
        for (int i = 0; i < mSceneObjects.Count; i++)
        {
            mSceneObjects[i].UpdatePosition(campos);
        }
        mLastPos = campos;
    }

    /// <summary>
    /// Advances the active fade by the frame time and applies the resulting alpha; the fade state
    /// returns to 0 on the frame the fade ends.
    /// </summary>
    void UpdateFade()
    {
        float alpha = 0;
        bool endFade = false;

        // Fading Out
        if (mFadeState < 0)
        {
            mFadeTicker -= Time.deltaTime;
            endFade = mFadeTicker <= 0;
            // Alpha falls linearly from 1 to 0; for example, a time of 2 with 0.5 seconds elapsed
            // leaves the ticker at 1.5, giving alpha 0.75.
            alpha = endFade ? 0f : mFadeTicker / mFadeTime;
            if (endFade && EndAction != null)
            {
                EndAction();
            }
        }
        // Fading In
        else
        {
            mFadeTicker += Time.deltaTime;
            endFade = mFadeTicker >= mFadeTime;
            // Alpha rises linearly and is set to exactly 1 on the final frame.
            alpha = endFade ? 1f : mFadeTicker / mFadeTime;
        }

        AlphaObjects(alpha);

        if (endFade)
        {
            mFadeState = 0;
        }
    }

    /// <summary>
    /// Sprite alpha goes straight into each renderer's color. Mesh renderers receive the value
    /// through a material float named _Alpha, so their shader must read that property. Reading
    /// .material gives each renderer its own material instance.
    /// </summary>
    public void AlphaObjects(float a)
    {
        for (int i = 0; i < mSRArray.Length; i++)
        {
            Color b = mSRArray[i].color;
            b.a = a;
            mSRArray[i].color = b;
        }

        for (int i = 0; i < mMRArray.Length; i++)
        {
            Material mat = mMRArray[i].material;
            mat.SetFloat("_Alpha", a);
        }

    }

    /// <summary>
    /// Only direct children that carry a ParallaxObjectController are initialized with the camera
    /// settings and registered; other children are skipped.
    /// </summary>
    void LoadSceneObjects()
    {
        if (SceneObjectsContainer == null)
            return;
        foreach (Transform child in SceneObjectsContainer.transform)
        {
            ParallaxObjectController p = child.gameObject.GetComponent<ParallaxObjectController>();
            if (p == null)
            {
                continue;
            }
            p.Initialize(CameraFocusDepth, CameraPerspective);
            mSceneObjects.Add(p);
        }
    }

    void SetSize()
    {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        float screenAspect = screenWidth / screenHeight;
        float defaultAspect = ReferenceResolution.x / ReferenceResolution.y;
        // The scale is reference aspect over screen aspect; for example, a 16:9 reference shown on
        // a 4:3 screen gives about 1.33.
        float adjustFactor = defaultAspect / screenAspect;
        SceneObjectsContainer.transform.localScale = new Vector3(adjustFactor, adjustFactor, adjustFactor);
    }

    void AdjustCameraTilt()
    {
    }

    /// <summary>
    /// Starts a fade from full alpha to none. Times under 0.001 are ignored, and endAction replaces
    /// any earlier action.
    /// </summary>
    public void FadeOut(float time, Action endAction = null)
    {
        if (time < 0.001f)
            return;
        EndAction = endAction;
        mFadeState = -1;
        mFadeTime = time;
        mFadeTicker = time;
    }

    /// <summary>
    /// Starts a fade from zero alpha to full over the given time; tiny times are ignored. It does
    /// not touch EndAction, which only a fade-out invokes.
    /// </summary>
    public void FadeIn(float time)
    {
        if (time < 0.001f)
            return;
        mFadeState = 1;
        mFadeTime = time;
        mFadeTicker = 0;
    }
}
