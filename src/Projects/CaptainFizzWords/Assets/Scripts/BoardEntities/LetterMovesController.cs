using UnityEngine;

/// <summary>
/// The marks on a colour letter tile for the moves its letter has left (the sprites under the tile's letter moves
/// container). A hit takes a mark off; collecting the letter, or taking it off the tile, clears them.
/// </summary>
public class LetterMovesController : MonoBehaviour
{
	private SpriteRenderer[] mMarks;

	private SpriteRenderer[] Marks
	{
		get
		{
			if (mMarks == null)
			{
				mMarks = GetComponentsInChildren<SpriteRenderer>(true);
			}
			return mMarks;
		}
	}

	/// <summary>
	/// Takes the last mark off: one move used.
	/// </summary>
	public void Hit()
	{
		for (int i = Marks.Length - 1; i >= 0; i--)
		{
			if (Marks[i].gameObject.activeSelf)
			{
				Marks[i].gameObject.SetActive(false);
				return;
			}
		}
	}

	/// <summary>
	/// The letter was collected: the marks go.
	/// </summary>
	public void Collect()
	{
		Clear();
	}

	/// <summary>
	/// The tile lost its letter or is going: the marks go.
	/// </summary>
	public void Terminate()
	{
		Clear();
	}

	public void SetDepth(int depth)
	{
		for (int i = 0; i < Marks.Length; i++)
		{
			Marks[i].sortingOrder = depth;
		}
	}

	private void Clear()
	{
		for (int i = 0; i < Marks.Length; i++)
		{
			Marks[i].gameObject.SetActive(false);
		}
	}
}
