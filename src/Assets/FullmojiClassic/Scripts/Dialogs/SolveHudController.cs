/*
 * Runs the letter-guessing panel used to solve the level's quote. Initialize builds one button per
 * playable letter in a grid, creates the solve background and subscribes to game signals. Enter
 * slides the panels in, hides the game HUDs, locks the level and pauses goals and music. A guessed
 * letter is sent to the quote: a right letter fills its slots, and a wrong one stops guessing and,
 * 0.75 s later, reports a failed solve to the goals. The first guess hides the exit button and
 * blocks cancelling, and Exit undoes the hiding, pausing and music changes that Enter made.
 */
using UnityEngine;
using System.Collections.Generic;

public class SolveHudController : LetterHudController {

	public GameObject LettersParent;
	public GameObject Content;
	public GameObject ExitButton;
	public GameObject Boosters;
	public GameObject SolvePowerUpHint;
	public UnityEngine.UI.Image ThemeIcon;

	/// <summary>
	/// Shows how many solve hints remain, or "+" when there are none, as the label for buying one.
	/// </summary>
	public string SolvePowerHintLeft
	{
		get
		{
			if(Inventory.Instance.CountOf(RCRID.SolvePowerUpHint) > 0) {
				return Inventory.Instance.CountOf(RCRID.SolvePowerUpHint).ToString();
			}
			
			return "+";
		}
	}

	private SolveBackgroundControl Background;

	Dictionary<LetterType, LetterButtonController> mLetterButtons = new Dictionary<LetterType, LetterButtonController>();
	private bool mExitAllowed = true;
	public bool mPickingInitial = false;
	float mGap;
	bool mPhraseSolved;

	public override bool Initialize(string name) {
		base.Initialize(name);

		// The background is placed at the Game camera's x and y with z set to 0.
		Vector3 pos = CameraManager.Instance.GetCameraObject("Game").transform.position;
		GameObject bg = ResourceManager.Create("SolveBackground", new Vector3(pos.x, pos.y, 0));
		Background = bg.GetComponent<SolveBackgroundControl>();

		// These offsets match the slide distances in Enter and Exit (1100 for the panels, 200 for
		// the exit button), so everything starts off screen.
		MoveBy(Content, new Vector3(0f, -1100f, 0f));
		MoveBy(ExitButton, new Vector3(0f, 200f, 0f));
		MoveBy(Boosters, new Vector3(0f, -1100f, 0f));

		FillLetterButtons();

		Signal.AddListener(SigType.EndGame, HandleEndGame, true);
		Signal.AddListener(SigType.WinConditionMet, HandlePhraseSolved, true);
		Signal.AddListener<LetterType>(SigType.LetterGuess, HandleLetterSelct, true);

		LifeFocusType themeType = Game.Instance.Progress.GetThemeOfLevel(Game.Instance.CurrentLevel.Data.ID);
		string themeSprite = "ThemeIcon_"+GameUtils.GetThemeColorName(themeType);
		ThemeIcon.sprite = ResourceManager.GetSprite(themeSprite);

		ShowBoosters(true);

		return true;
	}
	
	public override void Terminate() {
		Signal.RemoveListener(SigType.EndGame, HandleEndGame);
		Signal.RemoveListener<LetterType>(SigType.LetterGuess, HandleLetterSelct);

		base.Terminate();
	}

	public void HandleEndGame() {
	}
	
	public override void Enter() {
		base.Enter();


		Background.Enter();
		CanGuess = true;

		// Solving stays true until Exit resets it.
		Game.Instance.CurrentLevel.Solving = true;
		DialogManager.Instance.Hide("GameHUD");
		DialogManager.Instance.Hide("GameInfoHUD");

		SetLetterTypes();

		Game.Instance.CurrentLevel.Lock();
		HighlightQuote();
		SlideUp(Content, 1100f, 0.5f, Entered, 0.2f, EaseType.EaseOutQuint);
		SlideDown(ExitButton, 200f, 0.5f, null, 0.2f, EaseType.EaseOutQuint);
		SlideUp(Boosters, 1100f, 0.5f, null, 0.2f, EaseType.EaseOutQuint);

		Game.Instance.CurrentLevel.Quote.HighlightQuote(true);

		// mGap is built from the board header and board gaps and then scaled to 70%.
		mGap = (Game.Instance.Tuning.Board.Header/2f)*DialogManager.Instance.UIScale + GameUtils.BoardGapPercent(0)*Globals.Level.BoardGaps;
		mGap = mGap*0.7f;

		mExitAllowed = true;

		Game.Instance.CurrentLevel.Goals.Pause();
		AudioManager.Instance.PlayCue("Audio/Cues/SolvePanelOpen", 200, true);
		MusicManager.Instance.InterruptLevelMusic("Score_Solve");
		
		// The back button is listened to only between Enter and Exit, so it can't cancel a hidden
		// HUD.
		Signal.AddListener(SigType.BackButton, HandleBackButton, true);
	}
	
	public override void Exit(bool terminate) {
		base.Exit(terminate);

		if(Globals.Level.Environment != null) {
			Globals.Level.Environment.GetObject().SetActive(true);
		}

		// The background exit is delayed 0.2 s after the panels start to slide out.
		Wait.For(0.2f, delegate() {
			Background.Exit();
		});

		mPickingInitial = false;
		Game.Instance.CurrentLevel.Solving = false;

		float moveTime = 0.4f;
		SlideDown(Content, 1100f, moveTime, Exited, 0f, EaseType.EaseInCubic);
		SlideUp(ExitButton, 200f, moveTime, null, 0f, EaseType.EaseInCubic);
		SlideDown(Boosters, 1100f, moveTime, null, 0f, EaseType.EaseInCubic);

		Game.Instance.CurrentLevel.Quote.HighlightQuote(false);

		float fadeTime = moveTime * 0.5f;

		Game.Instance.CurrentLevel.Goals.UnPause();
		// After the phrase is solved, the level music is not resumed.
		if(!mPhraseSolved) {
			MusicManager.Instance.ResumeLevelMusic();
		}

		Signal.RemoveListener(SigType.BackButton, HandleBackButton);
	}
	
	public override void Entered() {
		Signal.Send(SigType.GuessHudEntered);
		// The level environment is hidden once the panel is fully in, and Exit shows it again.
		if(Globals.Level.Environment != null) {
			Globals.Level.Environment.GetObject().SetActive(false);
		}
		base.Entered();
	}
	
	public override void Exited() {
		base.Exited();
		ResumeQuote();
		Game.Instance.CurrentLevel.GuessHudActive = false;
		Signal.Send(SigType.GuessClear);
	}

	void SetLetterTypes() {
		foreach (LetterButtonController button in mLetterButtons.Values) {
			button.RefreshLetter();
		}
	}

	/// <summary>
	/// Lays buttons out in six columns, so rowCount is really the column count; colAdvance = (1 -
	/// 0.22) / 5 = 0.156 of the width.
	/// </summary>
	void FillLetterButtons ()
	{
		int rowCount = 6;
		float side = 0.11f;
		float colAdvance = (1f - (side*2f))/(rowCount-1);
		int randomCount = 32;

		mLetterButtons.Clear();
		
		List<LetterType> playableLetters = Game.Instance.CurrentLevel.Quote.GetPlayableLetters();
		for (int i = 0; i < playableLetters.Count; i++) {
			LetterButtonController letter = (LetterButtonController)DialogManager.Instance.AddModule("LetterButtonModule", this, LettersParent);
			mLetterButtons.Add(playableLetters[i], letter);
			letter.gameObject.name = "Letter" + (playableLetters[i].ToString().ToUpper()) + "ButtonModule";

			// From index 24 on, two extra slots are skipped. For example, i = 24 becomes slot 26,
			// which is column 2 (x = 0.11 + 2 × 0.156 = 0.422).
			int arrayPosition = i < 24 ? i : (i + 2);
			float x = (arrayPosition % rowCount) * colAdvance + side;		// normal version for linear grid layering
			// Rows use i, not the shifted slot, and step down by 0.21. For example, i = 7 sits in
			// row 1 (y = 1 - 1.5 × 0.21 = 0.685) and i = 24 in row 4 (y = 0.055).
			float y = 1.0F - (((i/rowCount) + 0.5f) * 0.21f);
			letter.SetAnchoredPosition(new Vector2(x,y), new Vector2(x,y));
			letter.SetLetter(playableLetters[i], randomCount);
			letter.SetParent(this);
		}
	}
	
	/// <summary>
	/// Unsubscribes itself after the first call, so the win is handled once.
	/// </summary>
	public void HandlePhraseSolved() {
		Signal.RemoveListener(SigType.WinConditionMet, HandlePhraseSolved);
		mGap += 1;
		mPhraseSolved = true;
	}
	
	/// <summary>
	/// Ignored until the panel has fully entered and while guessing is blocked after a wrong letter
	/// or a finished quote.
	/// </summary>
	public void HandleLetterSelct(LetterType letter) {
		if (!IsEntered) {
			return;
		}
		
		if (!CanGuess) {
			return;
		}

		// The first accepted guess commits to the solve, so cancel and back no longer close the
		// HUD.
		CommitToSolve();

		mLetterButtons[letter].RefreshLetter();

		// Converts the button's position from the UI camera to the Game camera through viewport
		// space, so the quote's filled letters can start from the button.
		Vector3 screePos = mLetterButtons[letter].transform.position;
		Vector3 viewpos = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(screePos);
		Vector3 wPos = CameraManager.Instance.GetCamera("Game").ViewportToWorldPoint(viewpos);
		wPos.z = 0;
		
		Logger.Log("Screen Pos: "+InputManager.Instance.LastTouch+" - World Pos: "+wPos, Logger.Level.Debug, LogTag.Dialogs);

		bool wasGuessed = Game.Instance.CurrentLevel.Quote.FillAllAvailableLetters(letter, wPos, false);
		if(wasGuessed) {
			Globals.Quote.IncomingGuess = letter;

			// Guessing stops once no letters are missing and no correct guessable letters remain.
			if(Game.Instance.CurrentLevel.Quote.MissingLetterCount == 0 && (Game.Instance.CurrentLevel.Quote.CorrectGuessableLettersCount == 0)) {
				CanGuess = false;
			}

		} else {
			// Guessing stays blocked until PurchasedContinue re-enables it after a paid continue.
			CanGuess = false;
			Wait.For(0.75f, delegate() {
				HandleWrongLetterSelected(letter);
			});
		}

		TelemetryManager.ProcessLetterGuess (letter, Globals.Level.Data.ID, wasGuessed);
	}

	/// <summary>
	/// Called by the continue dialog after a successful purchase.
	/// </summary>
	public void PurchasedContinue () {
		CanGuess = true;
		Globals.Level.SolveContinue ();
	}

	public void HandleGuessedLetterArrived() {
		SetLetterTypes();
	}

	public void HandleWrongLetterSelected(LetterType wrongLetter) {
		Globals.Level.Goals.HandlePreFail(FailType.FailedSolve, wrongLetter);
	}
	
	/// <summary>
	/// Does nothing before the panel has entered or after the player has committed to a solve.
	/// </summary>
	public void CancelGuess() {
		if(!IsEntered || !mExitAllowed) {
			return;
		}

		DialogManager.Instance.Remove("SolveHUD");

		Game.Instance.CurrentLevel.Resume(true, true);

		Game.Instance.CurrentLevel.Goals.UnHideSolve();
	}

	/// <summary>
	/// Runs only once per entry; later guesses return early because mExitAllowed is already false.
	/// </summary>
	void CommitToSolve () {
		if(!IsEntered || !mExitAllowed) {
			return;
		}

		mExitAllowed = false;
		SlideUp(ExitButton, 200f, 0.5f, null, 0f, EaseType.EaseInQuart);
	}

	/// <summary>
	/// Unlike CommitToSolve, skips the IsEntered check and hides the exit button at once instead of
	/// sliding it.
	/// </summary>
	public void CommitToSolveInstant() {
		mExitAllowed = false;
		FadeContents(ExitButton, 0f, 0f, 0f, null, 0f, EaseType.EaseOutQuart);
	}

	public void ShowBoosters ( bool i_show ) {
	}

	public void HandlePowerGuess() {
		// Hints are ignored while tile actions are still pending.
		if(Game.Instance.TileActions.HasPendingActions()) {
			// We're animating stuff around, don't let the player do anything at this time
			return;
		}

		// A hint is free when one is in stock or a tutorial is active; either way one is spent
		// from the inventory.
		if(Inventory.Instance.CountOf(RCRID.SolvePowerUpHint) > 0 || Game.Instance.Tutorials.IsActive) {
			// we have a powerup available, let's spend it

			LetterType letter = Game.Instance.CurrentLevel.Quote.GetRandomAvailableLetter(true);
			SelectLetterFromHint(letter);

			Signal.Send<PowerUpType>(SigType.UseBooster, PowerUpType.SolvePowerHint);
			Inventory.Spend(RCRID.SolvePowerUpHint, 1);

		} else {
			// nope, let's try to buy one

			if (!NetworkTest.ConnectionTest()) {
				GenericDialogController failDialog = (GenericDialogController)DialogManager.Instance.Show("GenericDialog");
				failDialog.SetData("Cannot connect to server, please check your connection and try again");
				return;
			}

			// With no hint in stock, a connection check runs first, then the store dialog opens
			// for the SolvePowerHint slot, and the hint is used only in the purchase callback.
			PowerUpStoreController storeController = (PowerUpStoreController)DialogManager.Instance.Show("PowerUpStoreDialog");

			if (!StoreManager.Instance.Shop.StoreSlots.ContainsKey(PowerUpType.SolvePowerHint.ToString())) {
				Logger.Log("ERROR! StoreData does not contain a storeslot for "+PowerUpType.SolvePowerHint+"!!", Logger.Level.Error);
				return;
			}

			StoreItem storeItem = StoreManager.Instance.GetStoreItemForStoreSlot(PowerUpType.SolvePowerHint.ToString());
			storeController.SetUp(storeItem, delegate() {
				LetterType letter = Game.Instance.CurrentLevel.Quote.GetRandomAvailableLetter(true);
				SelectLetterFromHint(letter);

				Signal.Send<PowerUpType>(SigType.UseBooster, PowerUpType.SolvePowerHint);
				Inventory.Spend(RCRID.SolvePowerUpHint, 1);
			}, delegate() {});
		}
	}
	
	/// <summary>
	/// Letters that have no button in the grid are logged and ignored.
	/// </summary>
	public void SelectLetterFromHint(LetterType i_type) {
		if(!mLetterButtons.ContainsKey(i_type)) {
			Logger.Log("Hint guesses at a letter not in use", Logger.Level.Warning); 
			return;
		}
		
		mLetterButtons[i_type].Select();
	}

	private void HandleBackButton() {
		// Back is ignored after committing to a solve or while the power-up store, shop or
		// purchase review dialog is active.
		if(!mExitAllowed || DialogManager.Instance.IsActiveUI("PowerUpStoreDialog") || DialogManager.Instance.IsActiveUI("ShopDialog") || DialogManager.Instance.IsActiveUI("PurchaseReviewDialog")) {
			return;
		}
		CancelGuess();
	}
	
}
