using UnityEngine;

/// <summary>
/// The comets of a lily line clear: four comets shoot from the tile along its row and its column to the edges of the
/// board, then the effect removes itself.
/// </summary>
public class CrossCometEffect : MonoBehaviour
{
	private const float kFlightTime = 0.4f;

	public GameObject UpComet;
	public GameObject DownComet;
	public GameObject LeftComet;
	public GameObject RightComet;

	/// <summary>
	/// Shoots the comets from a board index.
	/// </summary>
	public void Initialize(int index)
	{
		Vector3 pos = Globals.Grid.GetPositionOf(index);
		transform.position = pos;
		Vector2 board = Globals.Grid.BoardDimensions;

		TweenComp comp = Tween.CreateComp("CrossComet");
		Shoot(comp, UpComet, pos, new Vector3(0f, board.y, 0f));
		Shoot(comp, DownComet, pos, new Vector3(0f, -board.y, 0f));
		Shoot(comp, LeftComet, pos, new Vector3(-board.x, 0f, 0f));
		Shoot(comp, RightComet, pos, new Vector3(board.x, 0f, 0f));
		comp.OnComplete = Terminate;
		comp.Play();
	}

	private void Shoot(TweenComp comp, GameObject comet, Vector3 from, Vector3 offset)
	{
		comet.transform.position = from;
		TweenSequence seq = comp.AddSequence(comet, null, 0f);
		seq.AddClip(Tween.MoveTo(from + offset, kFlightTime, EaseType.EaseInQuad, 0f, false));
	}

	private void Terminate()
	{
		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
