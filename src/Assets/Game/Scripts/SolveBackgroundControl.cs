/*
 * Slides a themed solve background in and out by tweening three layered transforms. Enter tints
 * the sprites from the current level's theme, then moves the background, gradient and glow to
 * their local origins. Exit moves them to fixed offsets and destroys the object once that tween
 * finishes. Entering and Exiting are cleared only by the completion callbacks, so while either is
 * set, both Enter and Exit do nothing.
 */
using UnityEngine;

public class SolveBackgroundControl : MonoBehaviour {

    public SpriteRenderer SolidBackSprite;
    public SpriteRenderer FadedBackSprite;
    public SpriteRenderer GradientSprite;
    public SpriteRenderer GlowSprite;

    public Transform Background;
    public Transform Gradient;
    public Transform Glow;

    public Color BlueSolid;
    public Color BlueGradient;
    public Color BlueGlow;

    public Color GreenSolid;
    public Color GreenGradient;
    public Color GreenGlow;

    public Color RedSolid;
    public Color RedGradient;
    public Color RedGlow;

    public Color PurpleSolid;
    public Color PurpleGradient;
    public Color PurpleGlow;

    public Color PinkSolid;
    public Color PinkGradient;
    public Color PinkGlow;

    public Color YellowSolid;
    public Color YellowGradient;
    public Color YellowGlow;


    /// <summary>
    /// Each flag is set when its tween starts and cleared only in Entered or Exited, which the
    /// tween comp calls on completion.
    /// </summary>
    bool Entering;
    bool Exiting;

    TweenComp Animation;

	void Start()
    {

    }
    void Update()
    {

    }

    /// <summary>
    /// Colors are applied before any movement starts. The background and gradient take 0.5 seconds
    /// with ease-out and the glow takes 1.0 second with ease-in-out. All three sequences belong to
    /// one comp, so Entered runs only when that comp reports completion.
    /// </summary>
    public void Enter()
    {
        // Ignored while either animation is running, so a second call cannot start a competing
        // tween on the same transforms.
        if (Entering || Exiting)
            return;
        SetColor();
        Entering = true;
        Animation = Tween.CreateComp("SolveBackground");

        TweenSequence back = Animation.AddSequence(Background.gameObject);
        back.AddClip(Tween.LocalMoveTo(Vector3.zero, 0.5f, EaseType.EaseOutQuad));
        TweenSequence grad = Animation.AddSequence(Gradient.gameObject);
        grad.AddClip(Tween.LocalMoveTo(Vector3.zero, 0.5f, EaseType.EaseOutQuad));
        TweenSequence glow = Animation.AddSequence(Glow.gameObject);
        glow.AddClip(Tween.LocalMoveTo(Vector3.zero, 1.0f, EaseType.EaseInOutQuad));

        Animation.OnComplete = Entered;

        Animation.Play();
    }

    public void Entered()
    {
        Entering = false;
    }

    public void Exit()
    {
        if (Entering || Exiting)
            return;
        Exiting = true;
        Animation = Tween.CreateComp("SolveBackground");

        TweenSequence back = Animation.AddSequence(Background.gameObject);
        // Exit targets, in local units: the background moves up to y 40, the gradient down to y
        // -20 and the glow sideways to x 10.
        back.AddClip(Tween.LocalMoveTo(new Vector3(0, 40, 0), 0.5f, EaseType.EaseOutQuad));
        TweenSequence grad = Animation.AddSequence(Gradient.gameObject);
        grad.AddClip(Tween.LocalMoveTo(new Vector3(0, -20, 0), 0.5f, EaseType.EaseOutQuad));
        TweenSequence glow = Animation.AddSequence(Glow.gameObject);
        glow.AddClip(Tween.LocalMoveTo(new Vector3(10, 0, 0), 1.0f, EaseType.EaseOutQuad));

        Animation.OnComplete = Exited;

        Animation.Play();
    }

    /// <summary>
    /// Runs once the exit comp completes; destroying the game object removes this component with
    /// it.
    /// </summary>
    public void Exited()
    {
        Exiting = false;
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Picks one color set by the theme that Progress reports for the current level's ID, and the
    /// solid and faded backs share the Solid color. A theme not listed in the switch leaves all
    /// four sprites at their current colors.
    /// </summary>
    public void SetColor()
    {
        LifeFocusType focus = Game.Instance.Progress.GetThemeOfLevel(Game.Instance.CurrentLevel.Data.ID);
        switch (focus)
        {
            case LifeFocusType.Spirituality:
                SolidBackSprite.color = BlueSolid;
                FadedBackSprite.color = BlueSolid;
                GradientSprite.color = BlueGradient;
                GlowSprite.color = BlueGlow;
                break;
            case LifeFocusType.Nature:
                SolidBackSprite.color = GreenSolid;
                FadedBackSprite.color = GreenSolid;
                GradientSprite.color = GreenGradient;
                GlowSprite.color = GreenGlow;
                break;
            case LifeFocusType.Creativity:
                SolidBackSprite.color = YellowSolid;
                FadedBackSprite.color = YellowSolid;
                GradientSprite.color = YellowGradient;
                GlowSprite.color = YellowGlow;
                break;
            case LifeFocusType.Love:
                SolidBackSprite.color = RedSolid;
                FadedBackSprite.color = RedSolid;
                GradientSprite.color = RedGradient;
                GlowSprite.color = RedGlow;
                break;
            case LifeFocusType.Wellness:
                SolidBackSprite.color = PinkSolid;
                FadedBackSprite.color = PinkSolid;
                GradientSprite.color = PinkGradient;
                GlowSprite.color = PinkGlow;
                break;
            case LifeFocusType.Knowledge:
                SolidBackSprite.color = PurpleSolid;
                FadedBackSprite.color = PurpleSolid;
                GradientSprite.color = PurpleGradient;
                GlowSprite.color = PurpleGlow;
                break;
        }
    }
}
