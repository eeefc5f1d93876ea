/*
 * Plays a single-line clear along a row or column at a grid cell, tinted by tile type. Initialize
 * records the orientation, hides the flash, collapses the beam and picks colour and beam sprite.
 * It then starts a chain: the beam stretches, then the flash runs, then two waves grow and slide
 * outward in opposite directions while fading. After that, particles stop and the object is
 * destroyed two seconds later. Each stage is started by a SetOnStart or OnComplete callback of the
 * previous one. mHorz and mColor are set in Initialize and read later by StartWave and FadeWave.
 */
using UnityEngine;

public class TrippleSingleCrossEffect : MonoBehaviour
{
    public SpriteRenderer StartBeam;
    public SpriteRenderer Flash;
    public SpriteRenderer RightWave;
    public SpriteRenderer LeftWave;

    private Color mColor;
    private bool mHorz = false;

    // Use this for initialization
    private void Start() {

    }

    /// <summary>
    /// When horz is false, the whole object is turned 90 degrees so beam and flash run vertically.
    /// The beam starts at zero width so AnimateBeam can stretch it out.
    /// </summary>
    public void Initialize(int index, bool horz, GameTileType color) {
        mHorz = horz;

        Flash.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        StartBeam.transform.localScale = new Vector3(0.0f, 0.75f, 0.0f);

        gameObject.transform.position = Globals.Grid.GetPositionOf(index);

        if (!horz) {
            gameObject.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
        }

        SetColor(color);

        AnimateBeam();
    }

    /// <summary>
    /// Unity's overloaded null check is false once the object is destroyed. A late Wait callback
    /// therefore does not call Destroy a second time.
    /// </summary>
    public void Terminate() {
        if (this != null && gameObject != null) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The beam widens to 2.2 over 0.25s, then reshapes to (1, 2) over another 0.25s. StartFlash is
    /// hooked to the start of that second clip.
    /// </summary>
    private void AnimateBeam() {
        TweenSequence seq = Tween.CreateSequence("beam", StartBeam.gameObject, null, 0.0f);
        seq.AddClip(Tween.ScaleTo(new Vector3(2.2f, 0.75f, 1.0f), 0.25f, EaseType.EaseOutQuad, 0.0f));
        seq.AddClip(Tween.ScaleTo(new Vector3(1.0f, 2.0f, 1.0f), 0.25f, EaseType.Linear, 0.0f)
            .SetOnStart(StartFlash));
        seq.Play();
    }

    /// <summary>
    /// The flash fades in for 0.2s and out for 0.25s. The waves start when the fade-out begins.
    /// </summary>
    private void StartFlash() {
        TweenSequence flashSeq = Tween.CreateSequence("flash", gameObject, null, 0.0f);
        flashSeq.AddClip(Tween.OnUpdate(FlashOn, 0.2f, EaseType.EaseInQuad, 0.0f));
        flashSeq.AddClip(Tween.OnUpdate(FlashOff, 0.25f, EaseType.EaseOutQuad, 0.0f)
            .SetOnStart(StartWave));
        flashSeq.Play();
    }

    private void StartWave() {
        ParticleSystem RightParticles = RightWave.gameObject.GetComponentInChildren<ParticleSystem>();
        RightParticles.Play();

        ParticleSystem LeftParticles = LeftWave.gameObject.GetComponentInChildren<ParticleSystem>();
        LeftParticles.Play();

        RightWave.gameObject.SetActive(true);
        LeftWave.gameObject.SetActive(true);

        // Move targets follow mHorz: horizontal waves travel 7 units along x, vertical ones 7
        // units along y, one each way.
        Vector3 rightTarget = mHorz ? new Vector3(7.0f, 0.0f, 0.0f) : new Vector3(0.0f, 7.0f, 0.0f);
        Vector3 leftTarget = mHorz ? new Vector3(-7.0f, 0.0f, 0.0f) : new Vector3(0.0f, -7.0f, 0.0f);

        TweenComp growTweenComp = Tween.CreateComp("waves");

        TweenSequence rightGrowSeq = growTweenComp.AddSequence(RightWave.gameObject, null, 0.0f);
        rightGrowSeq.AddClip(Tween.ScaleTo(new Vector3(3.0f, 1.25f, 0.0f), 0.3f, EaseType.EaseOutQuad, 0.0f));

        TweenSequence LeftGrowSeq = growTweenComp.AddSequence(LeftWave.gameObject, null, 0.0f);
        // The negative x scale mirrors the left wave sprite.
        LeftGrowSeq.AddClip(Tween.ScaleTo(new Vector3(-3.0f, 1.25f, 0.0f), 0.3f, EaseType.EaseOutQuad, 0.0f));

        growTweenComp.Play();

        // The move comp is separate from the grow comp. Only its completion, which also covers the
        // fade, triggers End.
        TweenComp tweenComp = Tween.CreateComp("waves");

        TweenSequence rightMoveSeq = tweenComp.AddSequence(RightWave.gameObject, null, 0.0f);
        rightMoveSeq.AddClip(Tween.MoveTo(rightTarget, 1.0f, EaseType.EaseOutQuad, 0.0f, true));

        TweenSequence leftMoveSeq = tweenComp.AddSequence(LeftWave.gameObject, null, 0.0f);
        leftMoveSeq.AddClip(Tween.MoveTo(leftTarget, 1.0f, EaseType.EaseOutQuad, 0.0f, true));

        TweenSequence fadeWaveSeq = tweenComp.AddSequence(gameObject, null, 0.0f);
        fadeWaveSeq.AddClip(Tween.OnUpdate(FadeWave, 0.5f, EaseType.EaseInOutQuad, 0.5f));

        tweenComp.OnComplete = End;

        tweenComp.Play();
    }

    /// <summary>
    /// mColor comes from SetColor, so the waves keep the tile type's soft tint while alpha drops as
    /// 1 - val.
    /// </summary>
    public void FadeWave(float val) {
        Color color = new Color(mColor.r, mColor.g, mColor.b, 1.0f - val);
        RightWave.color = color;
        LeftWave.color = color;
    }

    private void End() {
        ParticleSystem RightParticles = RightWave.gameObject.GetComponentInChildren<ParticleSystem>();
        RightParticles.Stop();

        ParticleSystem LeftParticles = LeftWave.gameObject.GetComponentInChildren<ParticleSystem>();
        LeftParticles.Stop();

        Wait.For(2.0f, Terminate);
    }

    private void FlashOn(float val) {
        Flash.color = new Color(1.0f, 1.0f, 1.0f, val);
    }

    /// <summary>
    /// The beam fades together with the flash, so at val 1 both are fully transparent.
    /// </summary>
    private void FlashOff(float val) {
        Flash.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - val);
        StartBeam.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - val);
    }

    // Update is called once per frame
    private void Update() {
    }

    /// <summary>
    /// The beam sprite is looked up by the tile type's name plus "BeamThin". Each tile type
    /// therefore needs a sprite with that name.
    /// </summary>
    private void SetColor(GameTileType type) {
        mColor = Utils.GetSoftColorForGameTileType(type);
        StartBeam.sprite = ResourceManager.GetSprite(type.ToString() + "BeamThin");
    }
}
