using UnityEngine;

/// <summary>
/// The sweep of a line clear: the effect sits at the middle of the cleared row or column; a beam along the line fades
/// while two waves run from the tile to both ends of the line; then the effect removes itself.
/// </summary>
public class LineClearEffect : MonoBehaviour
{
	private const float kWaveTime = 0.4f;
	private const float kBeamTime = 0.5f;

	public SpriteRenderer Beam;
	public GameObject FrontWave;
	public GameObject BackWave;

	private Color mColor;

	/// <summary>
	/// Plays the sweep.
	/// </summary>
	/// <param name="horizontal">True for a row, false for a column.</param>
	/// <param name="origin">The world position the waves start from (the tile that cleared the line).</param>
	/// <param name="color">The type of that tile, which colors the beam.</param>
	public void Activate(bool horizontal, Vector3 origin, GameTileType color)
	{
		mColor = Utils.GetDeepColorForGameTileType(color);
		Beam.color = mColor;

		Vector3 center = transform.position;
		Vector3 frontEnd;
		Vector3 backEnd;
		if (horizontal)
		{
			float half = Globals.Grid.BoardDimensions.x * 0.5f;
			frontEnd = new Vector3(center.x + half, origin.y, origin.z);
			backEnd = new Vector3(center.x - half, origin.y, origin.z);
		}
		else
		{
			transform.localEulerAngles = new Vector3(0f, 0f, 90f);
			float half = Globals.Grid.BoardDimensions.y * 0.5f;
			frontEnd = new Vector3(origin.x, center.y + half, origin.z);
			backEnd = new Vector3(origin.x, center.y - half, origin.z);
		}
		FrontWave.transform.position = origin;
		BackWave.transform.position = origin;

		TweenComp comp = Tween.CreateComp("LineClear");
		TweenSequence front = comp.AddSequence(FrontWave, null, 0f);
		front.AddClip(Tween.MoveTo(frontEnd, kWaveTime, EaseType.EaseOutQuad, 0f, false));
		TweenSequence back = comp.AddSequence(BackWave, null, 0f);
		back.AddClip(Tween.MoveTo(backEnd, kWaveTime, EaseType.EaseOutQuad, 0f, false));
		TweenSequence beam = comp.AddSequence(Beam.gameObject, null, 0f);
		beam.AddClip(Tween.OnUpdate(FadeBeam, kBeamTime, EaseType.EaseInQuad, 0f));
		comp.OnComplete = Terminate;
		comp.Play();
	}

	private void FadeBeam(float val)
	{
		Beam.color = new Color(mColor.r, mColor.g, mColor.b, 1f - val);
	}

	private void Terminate()
	{
		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
