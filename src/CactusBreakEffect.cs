using UnityEngine;

/// <summary>
/// The bloom where a cactus breaks: its petals burst out and fade, then the effect removes itself.
/// </summary>
public class CactusBreakEffect : MonoBehaviour
{
	private const float kBloomTime = 0.4f;
	private const float kLifeTime = 1.5f;

	public SpriteRenderer Bloom;

	/// <summary>
	/// Plays the bloom where the effect was created.
	/// </summary>
	public void Initialize()
	{
		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].Play();
		}

		Bloom.transform.localScale = Vector3.one * 0.25f;
		TweenSequence seq = Tween.CreateSequence("CactusBloom", Bloom.gameObject, Terminate, 0f);
		seq.AddClip(Tween.ScaleTo(Vector3.one, kBloomTime, EaseType.EaseOutBack, 0f));
		seq.AddClip(Tween.OnUpdate(Fade, kLifeTime - kBloomTime, EaseType.EaseInQuad, 0f));
		seq.Play();
	}

	private void Fade(float val)
	{
		Bloom.color = new Color(1f, 1f, 1f, 1f - val);
	}

	private void Terminate()
	{
		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
