using UnityEngine;

/// <summary>
/// The score that a match or a bonus earns, shown where it was earned: the count, in the color of the tiles, rises and
/// fades, then the effect removes itself.
/// </summary>
public class StarDustCountEffect : MonoBehaviour
{
	private const float kRiseTime = 0.8f;
	private const float kRiseHeight = 0.75f;

	public TextMesh CountText;

	private Color mColor;

	/// <summary>
	/// Shows a score.
	/// </summary>
	/// <param name="score">The score earned.</param>
	/// <param name="pos">The world position where it was earned.</param>
	/// <param name="color">The type of the tiles that earned it.</param>
	public void Initialize(int score, Vector3 pos, GameTileType color)
	{
		mColor = Utils.GetDeepColorForGameTileType(color);
		transform.position = pos;
		CountText.text = score.ToString();
		CountText.color = mColor;

		TweenComp comp = Tween.CreateComp("StarDustCount");
		TweenSequence rise = comp.AddSequence(gameObject, null, 0f);
		rise.AddClip(Tween.MoveTo(pos + new Vector3(0f, kRiseHeight, 0f), kRiseTime, EaseType.EaseOutQuad, 0f, false));
		TweenSequence fade = comp.AddSequence(CountText.gameObject, null, 0f);
		fade.AddClip(Tween.OnUpdate(Fade, kRiseTime, EaseType.EaseInQuad, 0f));
		comp.OnComplete = Terminate;
		comp.Play();
	}

	private void Fade(float val)
	{
		CountText.color = new Color(mColor.r, mColor.g, mColor.b, 1f - val);
	}

	private void Terminate()
	{
		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
