/*
 * Drives one letter button on the guessing HUD. SetLetter sets the label and font size, then
 * RefreshLetter restyles the button from the letter's state in the current level's quote.
 * Available letters are drawn opaque, while unavailable ones are dimmed, darker when not useful,
 * and show a right-or-wrong marker. Select sends a LetterGuess signal only when the letter is
 * clickable and the parent HUD set through SetParent allows guessing.
 */
using UnityEngine;
using UnityEngine.UI;
public class LetterButtonController : DialogController {
	
	private LetterType mLetterType;
	private Letter mLetter;
	private Text mText;
	private Vector2 mOriginalSize;
	
	public Image RightOrWrong;
	private LetterHudController mGHC;
    
    
    
 	public string MyLetter { get { return mLetterType.ToString(); } }
 	/// <summary>
 	/// Returns true only when a current level exists and its quote reports the letter available;
 	/// the untried and in-phrase checks only log why it is not.
 	/// </summary>
 	public bool IsClickable {
 		get {
			if (Game.Instance.CurrentLevel == null) {
				Logger.Log("There is no current level.", LogLevel.Info, LogTag.Interactions);
				return false;
			}
			if (Game.Instance.CurrentLevel.Quote.IsAvailable(mLetterType)) {
				Logger.Log("Successful letter select. "+mLetterType, LogLevel.Info, LogTag.Interactions);
				return true;
			} else {
				Logger.Log("The Letter "+mLetterType+" Is not available.", LogLevel.Info, LogTag.Interactions);
				if (!Game.Instance.CurrentLevel.Quote.IsUntried(mLetterType)) {
					Logger.Log("The Letter "+mLetterType+" has already been tried.", LogLevel.Info, LogTag.Interactions);
				}
				if (!Game.Instance.CurrentLevel.Quote.IsInPhrase(mLetterType)) {
					Logger.Log("The Letter "+mLetterType+" is not used in the phrase.", LogLevel.Info, LogTag.Interactions);
				}
				return false;
			}
		}
	}
	
	public override bool Initialize( string name ) {
	    base.Initialize( name );
	    return true;
	}
	
	public override void Terminate() {
	   base.Terminate();
	}
	
	public override void Enter() {       
        base.Enter();
        this.Entered();
	}
	
	public override void Exit( bool terminate ) {        
		base.Exit( terminate );
		this.Exited();
	}
	
	public void SetParent( LetterHudController ghc ) {
		mGHC = ghc;
	}
	
	public void SetSize(Vector2 size) {
		var rt = gameObject.GetComponent<RectTransform>();
		// Stored so RefreshLetter can restore this size in either branch.
		mOriginalSize = size;
		rt.sizeDelta = size;
	}
	public void SetAnchoredPosition(Vector2 min, Vector2 max) {
		var rt = gameObject.GetComponent<RectTransform>();
		rt.anchorMin = min;
		rt.anchorMax = max;
	}
	public void SetLetter(LetterType letter, int size) {
		// mText is assigned only here, so SetLetter must run before RefreshLetter, which writes
		// mText.color.
		mText = gameObject.GetComponentInChildren<Text>();
		mText.text = letter.ToString();
		mLetterType = letter;
		mLetter = Game.Instance.CurrentLevel.Quote.GetLetter(mLetterType);
		mText.fontSize = size;
		RefreshLetter();
	}
	
	public void RefreshLetter() {
		mLetter = Game.Instance.CurrentLevel.Quote.GetLetter(mLetterType);
		var img = gameObject.GetComponentInChildren<Image>();
		Sprite sprObj = null;
		img.color = Color.white;
		if (mLetter.Available) {
			sprObj = ResourceManager.GetSprite("LetterButton");
			img.color = Utils.PSDColor(255,255,255,255);
			mText.color = Utils.PSDColor(65,65,65,255);
			gameObject.GetComponent<RectTransform>().sizeDelta = mOriginalSize;
		} else {
			sprObj = ResourceManager.GetSprite("LetterButton");
			// Unavailable but useful letters stay white at reduced alpha, while unavailable
			// letters that are not useful turn dark with grey text.
			if (mLetter.Useful) {
				img.color = Utils.PSDColor(255,255,255,100);
				mText.color = Utils.PSDColor(65,65,65,255);
			} else {
				img.color = Utils.PSDColor(0,0,0,100);
				mText.color = Utils.PSDColor(160,160,160,255);
			}
			
            gameObject.GetComponent<RectTransform>().sizeDelta = mOriginalSize;
			ShowStatus();
		}
		img.sprite = sprObj;
	}
	
	public void ShowStatus() {
		// Once the marker is active, later calls return early, so it is never restyled here again.
		if (RightOrWrong.gameObject.activeSelf) return;
		mLetter = Game.Instance.CurrentLevel.Quote.GetLetter(mLetterType);
		RightOrWrong.gameObject.SetActive(true);
		var sprObj = "";
		// The letter counts as right when ActualValue exceeds 0.01, so zero shows the wrong
		// marker.
		if (mLetter.ActualValue > 0.01f) {
			sprObj = "GuessState_right";
		} else {
			sprObj = "GuessState_wrong";
		}
		RightOrWrong.sprite = ResourceManager.GetSprite(sprObj);
	}
	
	public void Select() {
		// SetParent must have been called first; IsClickable is evaluated before CanGuess, so its
		// log lines appear even while guessing is off.
		if (IsClickable && mGHC.CanGuess) {
			Signal.Send<LetterType>(SigType.LetterGuess,mLetterType);
		}
		// Restyles even when no guess was sent.
		RefreshLetter();
	}
}
