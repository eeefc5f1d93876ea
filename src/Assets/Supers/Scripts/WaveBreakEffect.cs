/*
 * Loops a breaking-wave particle effect while the map camera is within 20 units on x. After
 * WaveInterval of waiting, EmitWave slides two control objects out to a random distance and ramps
 * both emitters up, holds them, then ramps them down. Its completion calls ResetWave, which zeroes
 * emission, puts the controls back at a random negative offset and restarts the wait. Start caches
 * the emission modules, so it must run before any wave.
 */
using System;
using UnityEngine;

public class WaveBreakEffect : MonoBehaviour
{
    public GameObject ControlObject;
    public ParticleSystem BackParticles;
    public GameObject FillControlObject;
    public ParticleSystem FillParticles;
    private ParticleSystem.EmissionModule BackEmitter;
    private ParticleSystem.EmissionModule FillEmitter;
    private ParticleSystem.MinMaxCurve BackRate;
    private TweenComp WaveAnimation;
    public GameObject MapCameraTransform;

    public float WaveInterval;

    private bool mWaiting;
    private float mWaitTime;

    // Use this for initialization
    private void Start() {
        BackEmitter = BackParticles.emission;
        FillEmitter = FillParticles.emission;

        // Starting the timer at WaveInterval - 0.25 makes the first wave come 0.25s after Start
        // instead of a full interval.
        mWaitTime = WaveInterval - 0.25f;
        ResetWave();
    }

    /// <summary>
    /// Stops any wave still playing so its clip callbacks and ResetWave are not run after this
    /// object is gone.
    /// </summary>
    private void OnDestroy() {
        if (WaveAnimation != null) {
            WaveAnimation.Stop();
            WaveAnimation = null;
        }
    }

    // Update is called once per frame
    private void Update() {
        // Only horizontal distance is checked. Out of range the wait timer pauses, but a wave
        // already playing continues in its tween.
        float dist = Mathf.Abs(MapCameraTransform.transform.position.x - gameObject.transform.position.x);

        if (dist > 20.0f) {
            return;
        }

        // mWaiting is false while a wave plays and is set again only by ResetWave, so waves never
        // overlap.
        if (mWaiting) {
            mWaitTime += Time.deltaTime;
            if (mWaitTime >= WaveInterval) {
                mWaiting = false;
                mWaitTime = 0.0f;
                EmitWave();
            }
        }
    }

    private void EmitWave() {
        // Each wave picks its own travel distance (8 to 12) and duration (1.75 to 2.5 seconds).
        float distance = UnityEngine.Random.Range(8.0f, 12.0f);
        float time = UnityEngine.Random.Range(1.75f, 2.5f);

        WaveAnimation = Tween.CreateComp("Wave");
        TweenSequence controlSeq = WaveAnimation.AddSequence(ControlObject, null, 0.0f);
        controlSeq.AddClip(Tween.LocalMoveTo(new Vector3(distance, 0.0f, 0.0f), time, EaseType.Linear, 0.0f));

        TweenSequence fillControlSeq = WaveAnimation.AddSequence(FillControlObject, null, 0.0f);
        fillControlSeq.AddClip(Tween.LocalMoveTo(new Vector3(distance, 0.0f, 0.0f), time, EaseType.EaseInOutQuad, 0.0f));

        TweenSequence seq = WaveAnimation.AddSequence(gameObject, null, 0.0f);
        seq.AddClip(Tween.OnUpdate(UpdateGrowParticles, 0.75f, EaseType.EaseOutQuad, 0.0f));
        // The hold clip lasts time - 1.5, so grow, hold and reduce together equal the move
        // duration. For example, time 2.0 gives 0.75 + 0.5 + 0.75.
        seq.AddClip(Tween.OnUpdate(UpdateFullParticles, (time - 1.5f), EaseType.Linear, 0.0f));
        seq.AddClip(Tween.OnUpdate(UpdateReduceParticles, 0.75f, EaseType.EaseInQuad, 0.0f));

        WaveAnimation.OnComplete = ResetWave;
        WaveAnimation.Play();
    }


    private void UpdateGrowParticles(float val) {
        // Speed is re-rolled every frame, which makes the start speed jitter. Rate is val * 500,
        // so val 0.5 gives 250 per second and a start speed between 3 and 3.5.
        float speed = UnityEngine.Random.Range(2.0f, 3.0f);

        BackEmitter.rate = new ParticleSystem.MinMaxCurve(val * 500);
        BackParticles.startSpeed = (val * speed) + 2.0f;

        FillEmitter.rate = new ParticleSystem.MinMaxCurve(val * 500);
    }

    /// <summary>
    /// The hold phase leaves both rates at the 500 reached at the end of the grow clip and only
    /// varies speed, between 4 and 5.
    /// </summary>
    private void UpdateFullParticles(float val) {
        float speed = UnityEngine.Random.Range(4.0f, 5.0f);

        BackParticles.startSpeed = speed;
    }

    private void UpdateReduceParticles(float val) {
        float speed = UnityEngine.Random.Range(2.0f, 3.0f);

        // This mirrors the grow clip: val 1 brings both rates to 0 and the start speed back to 2.
        BackEmitter.rate = new ParticleSystem.MinMaxCurve((1.0f - val) * 500);
        BackParticles.startSpeed = ((1.0f - val) * speed) + 2.0f;

        FillEmitter.rate = new ParticleSystem.MinMaxCurve((1.0f - val) * 500);
    }

    private void UpdateGrowFillParticles(float val) {
        FillEmitter.rate = new ParticleSystem.MinMaxCurve(val * 500);
    }

    private void UpdateFullFillParticles(float val) {

    }

    private void UpdateReduceFillParticles(float val) {
        FillEmitter.rate = new ParticleSystem.MinMaxCurve((1.0f - val) * 500);
    }

    private void ResetWave() {
        BackRate = new ParticleSystem.MinMaxCurve(0.0f);
        BackEmitter.rate = BackRate;
        FillEmitter.rate = new ParticleSystem.MinMaxCurve(0.0f);

        // Both control objects start at the same negative local x, opposite the positive target
        // EmitWave moves them to.
        float startDist = UnityEngine.Random.Range(-8.0f, -12.0f);
        ControlObject.transform.localPosition = new Vector3(startDist, 0.0f, 0.0f);
        FillControlObject.transform.localPosition = new Vector3(startDist, 0.0f, 0.0f);

        mWaiting = true;
    }
}
