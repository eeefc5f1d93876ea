using UnityEngine;

/// <summary>
/// The flare over the quote once it is solved: the flare swells in and its sparkles play. It stays until the quote
/// card shows, which stops the sparkles and removes it (ShowQuoteCardAction).
/// </summary>
public class PhraseRevealEffect : MonoBehaviour
{
	private const float kFlareTime = 0.5f;

	public SpriteRenderer Flare;

	/// <summary>
	/// Shows the flare where the effect was created.
	/// </summary>
	public void Activate()
	{
		ParticleSystem[] sparkles = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < sparkles.Length; i++)
		{
			sparkles[i].Play();
		}

		Flare.transform.localScale = Vector3.zero;
		TweenSequence seq = Tween.CreateSequence("PhraseReveal", Flare.gameObject, null, 0f);
		seq.AddClip(Tween.ScaleTo(Vector3.one, kFlareTime, EaseType.EaseOutBack, 0f));
		seq.Play();
	}
}
