using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The banner of a collected letter: it shows the letter where it was collected on the board, and after its flight
/// fills the letter's cards in the quote (SigType.LetterCollected for each), then goes.
/// </summary>
public class LetterBanner : MonoBehaviour
{
	public TextMesh LetterText;

	private const float kFlightTime = 0.6f;

	private List<LetterTile> mTiles = new List<LetterTile>();

	/// <summary>
	/// Shows the letter on the banner.
	/// </summary>
	public void SetLetter(LetterType letter)
	{
		LetterText.text = (letter == LetterType.Wild) ? "?" : letter.ToString();
	}

	/// <summary>
	/// Starts the banner at the board position after a delay; the cards are filled when it arrives.
	/// </summary>
	public void Play(List<LetterTile> tiles, Vector3 originPos, float delay)
	{
		mTiles.Clear();
		mTiles.AddRange(tiles);
		gameObject.transform.position = originPos;
		Wait.For(delay + kFlightTime, Arrive);
	}

	private void Arrive()
	{
		for (int i = 0; i < mTiles.Count; i++)
		{
			Signal.Send<LetterTile>(SigType.LetterCollected, mTiles[i]);
		}
		mTiles.Clear();
		Destroy(gameObject);
	}
}
