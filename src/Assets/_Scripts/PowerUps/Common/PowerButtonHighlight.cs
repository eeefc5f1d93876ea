using UnityEngine;

/// <summary>
/// The glow around an active power-up's button (and around a map portal): its particles play where it is put, at a
/// size that follows the scale of what it surrounds, until it is terminated.
/// </summary>
public class PowerButtonHighlight : MonoBehaviour
{
	private PowerUpType mType;
	private ParticleSystem[] mParticles;
	private float[] mBaseSizes;
	private Vector3 mBaseScale;

	void Awake()
	{
		mBaseScale = transform.localScale;
		mParticles = GetComponentsInChildren<ParticleSystem>();
		mBaseSizes = new float[mParticles.Length];
		for (int i = 0; i < mParticles.Length; i++)
		{
			mBaseSizes[i] = mParticles[i].startSize;
		}
	}

	/// <summary>
	/// Shows the glow at a power-up button.
	/// </summary>
	public void Initialize(Vector3 position, PowerUpType type)
	{
		mType = type;
		transform.position = position;
		for (int i = 0; i < mParticles.Length; i++)
		{
			mParticles[i].Play();
		}
	}

	/// <summary>
	/// Sizes the glow for what it surrounds, as a multiple of its own size.
	/// </summary>
	public void UpdateScale(float scale)
	{
		transform.localScale = mBaseScale * scale;
		for (int i = 0; i < mParticles.Length; i++)
		{
			mParticles[i].startSize = mBaseSizes[i] * scale;
		}
	}

	/// <summary>
	/// Stops the glow and removes it.
	/// </summary>
	public void Terminate()
	{
		for (int i = 0; i < mParticles.Length; i++)
		{
			mParticles[i].Stop();
		}
		Destroy(gameObject);
	}
}
