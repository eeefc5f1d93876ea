/*
 * Drives a Spine skeleton through burst, fly and splash animations. mEndAction holds what to run
 * when the next animation ends: Burst leads to looping Fly, and Splash leads to Terminate.
 */
using System;
using UnityEngine;

public class WaterDropEffect : MonoBehaviour
{
    public SkeletonAnimation Anim;

    private Action mEndAction;
    // Use this for initialization
    private void Start() {

    }

    // Update is called once per frame
    private void Update() {

    }

    public void Burst() {
        Anim.AnimationName = "burst";
        mEndAction = Fly;
        Anim.state.End += AnimationEndEvent;
    }

    public void Fly() {
        Anim.AnimationName = "fly";
        mEndAction = null;
        Anim.loop = true;
    }

    public void Splash() {
        Anim.Reset();
        Anim.loop = false;
        Anim.AnimationName = "splash";
        mEndAction = Terminate;
        Anim.state.End += AnimationEndEvent;
    }

    /// <summary>
    /// Runs the pending action, then clears it and unsubscribes, so each subscription fires only
    /// once.
    /// </summary>
    public void AnimationEndEvent(Spine.AnimationState state, int trackIndex) {
        Logger.Log("Animation Ended");
        mEndAction();
        mEndAction = null;
        Anim.state.End -= AnimationEndEvent;
    }

    public void Terminate() {
        Destroy(gameObject);
    }
}
