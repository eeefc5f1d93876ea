/*
 * Lets the HUD raise the current quote's sorting order to 800 and reset it; CanGuess gates letter
 * guesses.
 */
using UnityEngine;

public class LetterHudController : DialogController {

	public bool CanGuess = true;
	
	public void HighlightQuote() {
		Game.Instance.CurrentLevel.Quote.GameQuoteType.SetSortingOrder(800);
	}
	
	public void ResumeQuote() {
		Game.Instance.CurrentLevel.Quote.GameQuoteType.ResetSortingOrder();
	}
}
