using UnityEngine;

/// <summary>
/// The burst where a tile is removed: a flash in the tile's color grows and fades while the particles play, then the
/// effect removes itself.
/// </summary>
public class TileRemoveEffect : MonoBehaviour
{
	private const float kFlashTime = 0.3f;
	private const float kLifeTime = 1.0f;

	public SpriteRenderer Flash;

	private Color mColor;
	private float mStartScale;

	/// <summary>
	/// Plays the burst in the color of a tile type.
	/// </summary>
	/// <param name="color">The removed tile's type.</param>
	/// <param name="instant">True when the tile vanishes at once: the flash then starts at the tile's full size,
	/// rather than growing out of the shrinking tile.</param>
	public void Initialize(GameTileType color, bool instant)
	{
		mColor = Utils.GetDeepColorForGameTileType(color);
		mStartScale = instant ? 1f : 0.5f;
		Flash.color = mColor;
		Flash.transform.localScale = Vector3.one * mStartScale;

		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].Play();
		}

		TweenSequence seq = Tween.CreateSequence("TileRemoveFlash", Flash.gameObject, null, 0f);
		seq.AddClip(Tween.OnUpdate(UpdateFlash, kFlashTime, EaseType.EaseOutQuad, 0f));
		seq.Play();

		Wait.For(kLifeTime, Terminate);
	}

	private void UpdateFlash(float val)
	{
		if (this == null)
		{
			return;
		}
		Flash.transform.localScale = Vector3.one * (mStartScale + (1.5f - mStartScale) * val);
		Flash.color = new Color(mColor.r, mColor.g, mColor.b, 1f - val);
	}

	public void Terminate()
	{
		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
