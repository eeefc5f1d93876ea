using UnityEngine;

/// <summary>
/// The ring of a bomb set off by another: it swells where it was created until the bomb goes off, bursts outward,
/// fades, and removes itself.
/// </summary>
public class SoftBombEffect : MonoBehaviour
{
	private const float kBurstTime = 0.3f;
	private const float kBurstScale = 3f;			// The bomb clears the tiles around it.

	public SpriteRenderer Ring;

	/// <summary>
	/// Plays the ring.
	/// </summary>
	/// <param name="delay">The time until the bomb goes off; the ring swells until then.</param>
	public void Initialize(float delay)
	{
		Ring.transform.localScale = Vector3.one * 0.5f;

		TweenSequence seq = Tween.CreateSequence("SoftBombRing", Ring.gameObject, Terminate, 0f);
		seq.AddClip(Tween.ScaleTo(Vector3.one * 1.2f, delay, EaseType.EaseInQuad, 0f));
		seq.AddClip(Tween.ScaleTo(Vector3.one * kBurstScale, kBurstTime, EaseType.EaseOutQuad, 0f));
		seq.AddClip(Tween.OnUpdate(Fade, kBurstTime, EaseType.Linear, 0f));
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
