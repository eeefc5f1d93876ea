using UnityEngine;

/// <summary>
/// The blast of two bombs swapped together: a ring grows from the tile they meet on over the area the combo clears,
/// fades, and the effect removes itself.
/// </summary>
public class DoubleBombEffect : MonoBehaviour
{
	private const float kSwellTime = 0.35f;
	private const float kBlastTime = 0.5f;
	private const float kBlastScale = 7f;			// The combo clears three tiles around its center.

	public SpriteRenderer Ring;

	/// <summary>
	/// Plays the blast at a board index.
	/// </summary>
	public void Initialize(int index)
	{
		transform.position = Globals.Grid.GetPositionOf(index);
		Ring.transform.localScale = Vector3.one * 0.5f;

		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].Play();
		}

		TweenSequence seq = Tween.CreateSequence("DoubleBomb", Ring.gameObject, Terminate, 0f);
		seq.AddClip(Tween.ScaleTo(Vector3.one * 1.5f, kSwellTime, EaseType.EaseInQuad, 0f));
		seq.AddClip(Tween.ScaleTo(Vector3.one * kBlastScale, kBlastTime, EaseType.EaseOutQuad, 0f));
		seq.AddClip(Tween.OnUpdate(Fade, kBlastTime, EaseType.Linear, 0f));
		seq.Play();
	}

	private void Fade(float val)
	{
		Ring.color = new Color(1f, 1f, 1f, 1f - val);
	}

	private void Terminate()
	{
		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
