/*
 * Fades the attached sprite in over 0.4 s and out over 0.2 s. The Showing flag makes repeated
 * calls in the same direction do nothing. Each call kills any running fade before it starts its
 * own, and the completion callback clears Anim.
 */
using UnityEngine;

public class TitleBehavior : MonoBehaviour
{
    private SpriteRenderer mSprite;
    private bool Showing = false;
	private TweenSequence Anim;
    void Start ()
    {
        mSprite = gameObject.GetComponent<SpriteRenderer>();
        // Starts fully transparent, so Show always fades in from alpha 0.
        mSprite.color = new Color(1f, 1f, 1f, 0f); 
    }

    void Update ()
    {
		
    }

    public void Show() {

		if (Showing) {
			return;
		}

		if (Anim != null) {
			Anim.ForceKill ();
			Anim = null;
		}

        Showing = true;
		Anim = Tween.CreateSequence ("Show", gameObject, () => {
			Anim = null;
		});
		Anim.AddClip (Tween.OnUpdate(UpdateShow, 0.4f));
		Anim.Play ();
    }

    public void UpdateShow(float val) {
        mSprite.color = new Color(1f, 1f, 1f, val);

    }

	public void Hide() {

		if (!Showing) {
			return;
		}

		if (Anim != null) {
			Anim.ForceKill ();
			Anim = null;
		}

		Showing = false;
		Anim = Tween.CreateSequence ("Show", gameObject, () => {
			Anim = null;
		});
		Anim.AddClip (Tween.OnUpdate(UpdateHide, 0.2f));
		Anim.Play ();
	}

	public void UpdateHide(float val) {
		// Inverts the tween value, so 0.25 gives alpha 0.75.
		mSprite.color = new Color(1f, 1f, 1f, 1f - val);

	}

}
