/*
 * Plays a four-way cross-clear burst at a grid cell. Initialize places the object and starts a
 * white flash. As the flash begins fading out, StartWave turns on four wave sprites and their
 * child particles, scales them up and slides them outward while they fade. When the move tweens
 * complete, End stops the particles and destroys the object two seconds later. Each stage starts
 * the next through tween callbacks (SetOnStart, OnComplete), so Initialize is the only call a
 * caller needs. mColor keeps the waves' RGB tint so the fade changes only alpha.
 */
using UnityEngine;

public class TrippleCrossClearEffect : MonoBehaviour
{
    public SpriteRenderer StartBeam;
    public SpriteRenderer RightWave;
    public SpriteRenderer LeftWave;
    public SpriteRenderer UpWave;
    public SpriteRenderer DownWave;
    public SpriteRenderer Flash;
    public ParticleSystem ParticleImplode;

    private Color mColor;
    private bool mHorz = false;

    // Use this for initialization
    private void Start() {

    }

    /// <summary>
    /// Flash alpha is set to 0 first so the flash starts invisible. The tint is read once from
    /// RightWave and reused for all four waves in FadeWaves.
    /// </summary>
    public void Initialize(int index) {
        Flash.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        mColor = RightWave.color;

        gameObject.transform.position = Globals.Grid.GetPositionOf(index);

        StartFlash();
    }

    public void Terminate() {
        Destroy(gameObject);
    }

    private void StartFlash() {
        // The flash fades in over 0.3s and out over 0.25s. StartWave is hooked to the start of the
        // fade-out clip, so the waves appear at the flash's peak.
        TweenSequence flashSeq = Tween.CreateSequence("flash", gameObject, null, 0.0f);
        flashSeq.AddClip(Tween.OnUpdate(FlashOn, 0.3f, EaseType.EaseInCubic, 0.0f));
        flashSeq.AddClip(Tween.OnUpdate(FlashOff, 0.25f, EaseType.EaseOutQuad, 0.0f)
            .SetOnStart(StartWave));
        flashSeq.Play();
    }

    private void StartWave() {
        ParticleSystem RightParticles = RightWave.gameObject.GetComponentInChildren<ParticleSystem>();
        RightParticles.Play();

        ParticleSystem LeftParticles = LeftWave.gameObject.GetComponentInChildren<ParticleSystem>();
        LeftParticles.Play();

        ParticleSystem UpParticles = UpWave.gameObject.GetComponentInChildren<ParticleSystem>();
        UpParticles.Play();

        ParticleSystem DownParticles = DownWave.gameObject.GetComponentInChildren<ParticleSystem>();
        DownParticles.Play();

        RightWave.gameObject.SetActive(true);
        LeftWave.gameObject.SetActive(true);
        UpWave.gameObject.SetActive(true);
        DownWave.gameObject.SetActive(true);

        // Scaling and moving go into separate comps. Only the move comp has OnComplete set, so End
        // waits for the 1.0s moves and the fade, not the 0.3s growth.
        TweenComp growTweenComp = Tween.CreateComp("waves");
        TweenComp moveTweenComp = Tween.CreateComp("waves Move");

        WaveAnimation(RightWave.gameObject, new Vector3(7.0f, 0.0f, 0.0f), moveTweenComp, new Vector3(3.0f, 1.25f, 0.0f), growTweenComp);
        // The negative x scale mirrors the left wave sprite so it faces away from the centre.
        WaveAnimation(LeftWave.gameObject, new Vector3(-7.0f, 0.0f, 0.0f), moveTweenComp, new Vector3(-3.0f, 1.25f, 0.0f), growTweenComp);
        WaveAnimation(UpWave.gameObject, new Vector3(0.0f, 7.0f, 0.0f), moveTweenComp, new Vector3(3.0f, 1.25f, 0.0f), growTweenComp);
        WaveAnimation(DownWave.gameObject, new Vector3(0.0f, -7.0f, 0.0f), moveTweenComp, new Vector3(3.0f, 1.25f, 0.0f), growTweenComp);

        // The fade is added to the move comp so it counts toward that comp's completion and End.
        // Alpha is 1 - val, so val 0.25 gives alpha 0.75.
        TweenSequence fadeWaveSeq = moveTweenComp.AddSequence(gameObject, null, 0.0f);
        fadeWaveSeq.AddClip(Tween.OnUpdate(FadeWaves, 0.5f, EaseType.EaseInOutQuad, 0.5f));

        growTweenComp.Play();

        moveTweenComp.OnComplete = End;

        moveTweenComp.Play();
    }

    /// <summary>
    /// Adds one scale clip for obj to scaleComp and one move clip for obj to moveComp, so all four
    /// waves in a comp play side by side when that comp is played.
    /// </summary>
    private void WaveAnimation(GameObject obj, Vector3 moveTarget, TweenComp moveComp, Vector3 scaleTarget, TweenComp scaleComp) {
        TweenSequence scaleSeq = scaleComp.AddSequence(obj, null, 0.0f);
        scaleSeq.AddClip(Tween.ScaleTo(scaleTarget, 0.3f, EaseType.EaseOutQuad, 0.0f));

        TweenSequence moveSeq = moveComp.AddSequence(obj, null, 0.0f);
        moveSeq.AddClip(Tween.MoveTo(moveTarget, 1.0f, EaseType.EaseOutQuad, 0.0f, true));
    }

    public void FadeWaves(float val) {
        Color color = new Color(mColor.r, mColor.g, mColor.b, 1.0f - val);
        RightWave.color = color;
        LeftWave.color = color;
        UpWave.color = color;
        DownWave.color = color;
    }

    /// <summary>
    /// Stop halts emission but leaves live particles running. The two-second wait before Terminate
    /// lets them finish before Destroy removes the children.
    /// </summary>
    private void End() {
        ParticleSystem RightParticles = RightWave.gameObject.GetComponentInChildren<ParticleSystem>();
        RightParticles.Stop();

        ParticleSystem LeftParticles = LeftWave.gameObject.GetComponentInChildren<ParticleSystem>();
        LeftParticles.Stop();

        ParticleSystem UpParticles = UpWave.gameObject.GetComponentInChildren<ParticleSystem>();
        UpParticles.Stop();

        ParticleSystem DownParticles = DownWave.gameObject.GetComponentInChildren<ParticleSystem>();
        DownParticles.Stop();

        Wait.For(2.0f, Terminate);
    }

    /// <summary>
    /// FlashOn raises the flash alpha with val. FlashOff lowers it by 1 - val, so at val 1 the
    /// flash is fully transparent.
    /// </summary>
    private void FlashOn(float val) {
        Flash.color = new Color(1.0f, 1.0f, 1.0f, val);
    }

    private void FlashOff(float val) {
        Flash.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - val);
    }

    // Update is called once per frame
    private void Update() {
    }
}
