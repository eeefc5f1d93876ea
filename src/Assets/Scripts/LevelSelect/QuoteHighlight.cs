using UnityEngine;

/// <summary>
/// The glow over the game quote, shown while the quote is to be looked at (the phrase manager's HighlightQuote).
/// It starts hidden.
/// </summary>
public class QuoteHighlight : MonoBehaviour
{
	void Awake()
	{
		Hide();
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
