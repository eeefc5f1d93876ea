using UnityEngine;

/// <summary>
/// The big butterfly of a color purge combo: it rises from the combo's tile and flutters over the board, from tile to
/// tile, while the combo clears the board, then flies off and removes itself.
/// </summary>
public class BigButterflyEffect : MonoBehaviour
{
	private const float kHopTime = 0.5f;			// The time of each flight from tile to tile.
	private const float kLeaveTime = 0.75f;

	/// <summary>
	/// Starts the butterfly.
	/// </summary>
	/// <param name="index">The board index it rises from.</param>
	/// <param name="time">How long it flutters over the board, to stay in time with the combo.</param>
	public void Initialize(int index, float time)
	{
		transform.position = Globals.Grid.GetPositionOf(index);

		int hops = Mathf.Max(1, Mathf.RoundToInt(time / kHopTime));
		float hopTime = time / hops;
		TweenSequence seq = Tween.CreateSequence("BigButterfly", gameObject, Terminate, 0f);
		for (int i = 0; i < hops; i++)
		{
			Vector3 target = Globals.Grid.GetPositionOf(Random.Range(0, Globals.Grid.Size));
			target.z = transform.position.z;
			seq.AddClip(Tween.MoveTo(target, hopTime, EaseType.EaseInOutQuad, 0f, false));
		}
		Vector3 away = transform.position + new Vector3(0f, Globals.Grid.BoardDimensions.y * 1.5f, 0f);
		seq.AddClip(Tween.MoveTo(away, kLeaveTime, EaseType.EaseInQuad, 0f, false));
		seq.Play();
	}

	private void Terminate()
	{
		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
