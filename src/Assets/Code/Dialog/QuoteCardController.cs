/*
 * Shows the quote earned for the current level as a card that scales in with a particle burst and
 * a sound, and can then be shared or flown into the journal marker. Initialize builds the state
 * machine and calls SetUp, which looks up the level's phrase and shows either an image card or a
 * text card built from line modules. CollectQuoteJournal runs a composite tween, pings the map
 * HUD, and ends by running the caller's action and removing the LevelQuoteCardDialog.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class QuoteCardController : DialogController 
{
	public GameObject DefaultCard;
	public GameObject DefaultSourceContainer;
	public GameObject DefaultQuoteContainer;
	public Text DefaultSource;

	public GameObject ImageCard;
	public Image QuoteImage;
	public Image ShareDefaultImage;
	public Image ShareIconImage;
	public Image AndroidShareIconImage;

	public RectTransform QuoteCardTransform;
	public RectTransform JournalMarker;

	/// <summary>
	/// Caller's callback, kept from CollectQuoteJournal until EndCollectQuoteJournal runs it after
	/// the collect animation and a further 0.5 s pause.
	/// </summary>
	private System.Action mEndAction;

	private TweenComp CurrentAnimation;

	private List<QuoteCardBoldLineModuleController> boldLines = new List<QuoteCardBoldLineModuleController>();
	private List<QuoteCardLineModuleController> normalLines = new List<QuoteCardLineModuleController>();

	/// <summary>
	/// Phrase resolved in SetUp; SetUpCard and ShareQuote read it, so SetUp must run first.
	/// </summary>
	private PhraseData mPhrase;
	
	private StateMachine mState;

	/// <summary>
	/// Initialize the dialog
	/// </summary>
	public override bool Initialize(string name)
	{
		base.Initialize(name);

		InitializeStates();

		// Reads the current level, so Game.Instance.CurrentLevel must be set when this dialog is
		// initialized.
		SetUp(Game.Instance.CurrentLevel.Data.ID);

		return true;
	}

	/// <summary>
	/// Terminate this dialog
	/// </summary>
	public override void Terminate()
	{
		base.Terminate();
	}

	/// <summary>
	/// Enter this dialog state
	/// </summary>
	public override void Enter()
	{
		base.Enter();

		ShareIconImage.gameObject.SetActive(false);
		AndroidShareIconImage.gameObject.SetActive(true);

		// Entered is the end action of the scale-in sequence, so it fires when the 0.75 s tween
		// completes rather than immediately.
		ShowQuoteCard(() => { Entered(); });
	}

	/// <summary>
	/// Exit this dialog state
	/// </summary>
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		Exited();
	}

	public void SetUp(long levelId)
	{
		long phraseID = Game.Instance.Progress.GetLevelPhrase(levelId);
		mPhrase = Game.Instance.Phrases.GetPhraseFromUniqueID(phraseID);

		// The first five levels in overall order use a sprite from ResourceManager; later levels
		// look for a preloaded bundle image and fall back to the text card when it is absent.
		if(Game.Instance.GetUltimateLevelOrder(levelId) <= 5)
		{
			Sprite s = ResourceManager.GetSprite("QuoteCard_LG_" + phraseID);
			ShowImageCard(s);
		}
		else
		{
			// For phrase ID 42 the asset name is "quotecard_" + Globals.LargeImageName +
			// "_42.jpg".
			Sprite s = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>("quotecard_"+Globals.LargeImageName+"_"+phraseID+".jpg");
			if(s == null) {
				ShowDefaultCard(phraseID);
			}
			else {
				ShowImageCard(s);
			}
		}
	}

	public void ShowQuoteCard(System.Action endAction)
	{
		CurrentAnimation = null;
		
		mState.ForceSetState("Showing");
		
		Vector3 alertPos =  QuoteCardTransform.position;
		// The card lives under the UI camera and the particles under the Alert camera, so the
		// position goes through viewport space to land at the same screen spot.
		Vector3 alertVPrt = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(alertPos);
		Vector3 alertWL =  CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(alertVPrt);
		
		Wait.For(0.25f, () => { 
			ResourceManager.Create("QuoteBurstParticles", alertWL);
		});
		
		// Collapsed to zero so the OnUpdate tween below can grow it back through
		// PlayQuoteCardEnter.
		QuoteCardTransform.localScale = new Vector3(0,0,0);
		TweenSequence seq = Tween.CreateSequence("PlayQuote", QuoteCardTransform.gameObject, endAction);
		
		seq.AddClip(Tween.OnUpdate(PlayQuoteCardEnter, 0.75f, EaseType.EaseOutCubic));
		
		seq.Play();
		
		AudioManager.Instance.PlayCue("Audio/Cues/CompleteCardCollect");
	}

	public void PlayQuoteCardEnter(float val)
	{
		QuoteCardTransform.localScale = new Vector3(val,val,val);
	}
	
	public void ShowDefaultCard(long id)
	{
		DefaultCard.SetActive(true);
		ImageCard.SetActive(false);

		SetUpCard();
	}
		
	public void ShowImageCard(Sprite s)
	{
		ImageCard.SetActive(true);
		DefaultCard.SetActive(false);

		QuoteImage.sprite = s;
	}

	public void SetUpCard()
	{
		// Each '^' in the phrase marks a line break; every piece becomes one line module stacked
		// 40 units (its Height) below the previous one.
		string[] split = mPhrase.Full.Split(new char[] {'^'});

		float posY = 0f;
		for(int i = 0; i < split.Length; i++)
		{
			QuoteCardLineModuleController p = (QuoteCardLineModuleController)DialogManager.Instance.AddModule("QuoteCardLineModule", this, DefaultQuoteContainer);
			p.SetUp(split[i], posY);
			posY+= p.Height;
			normalLines.Add(p);
		}
		
		RectTransform rect = DefaultQuoteContainer.GetComponent<RectTransform>();
		// Example: three lines give posY 120, so the quote block sits at y -180 and the source at
		// -320, moving further apart as the quote grows.
		rect.anchoredPosition = new Vector2(0, -240 + posY * 0.5f);
	
		DefaultSource.text = "- "+mPhrase.Source;
		RectTransform sourceRect = DefaultSourceContainer.GetComponent<RectTransform>();
		sourceRect.anchoredPosition = new Vector2(0, -260 - posY * 0.5f);
	}

	public void ShareQuote()
	{
		Signal.Send(SigType.SharedQuote, mPhrase.UniqueID);

		SocialShare.ShareQuote(mPhrase.UniqueID, "LevelComplete");
	}

	/// <summary>
	/// Plays the animation to collect the quote journal.
	/// </summary>
	/// <param name="endAction">End action.</param>
	public void CollectQuoteJournal(System.Action endAction)
	{
		float toX = JournalMarker.localPosition.x;
		float fromX = QuoteCardTransform.localPosition.x;
		// Local-space distance to the journal marker; the x sequence covers 25% then 70% of it, so
		// with fromX 100 and toX 300 the card moves 50 then 140 units.
		float totalX = toX - fromX;
		
		// The map HUD is told to receive on a fixed 1.25 s timer, independent of when the tweens
		// finish.
		Wait.For(1.25f, QuoteJournalRecieve);

		mEndAction = endAction;
		TweenComp comp = Tween.CreateComp("CollectQuoteCard");
		TweenSequence scaleSeq = comp.AddSequence(QuoteCardTransform.gameObject, null, 1.0f);
		scaleSeq.AddClip(Tween.ScaleTo(new Vector3(1.1f, 0.8f, 1.0f), 0.15f, EaseType.EaseOutQuad));
		scaleSeq.AddClip(Tween.ScaleTo(new Vector3(0.8f, 0.9f, 1.0f), 0.25f, EaseType.EaseInQuad));
		scaleSeq.AddClip(Tween.ScaleTo(new Vector3(0.075f, 0.1f, 1.0f), 0.5f, EaseType.EaseOutQuad));

		TweenSequence yMovementSequence = comp.AddSequence(QuoteCardTransform.gameObject, null, 1.0f);
		// Dips 65, rises 165, then drops 900, a net downward move of 800 units over 0.9 s.
		yMovementSequence.AddClip(Tween.UIMoveBy(QuoteCardTransform, new Vector3(0, -65f,0), 0.15f, EaseType.EaseOutQuad));
		yMovementSequence.AddClip(Tween.UIMoveBy(QuoteCardTransform, new Vector3(0, 165,0), 0.25f, EaseType.EaseInOutQuad));
		yMovementSequence.AddClip(Tween.UIMoveBy(QuoteCardTransform, new Vector3(0, -900,0), 0.5f, EaseType.EaseInQuad));

		TweenSequence xMovementSequence0 = comp.AddSequence(QuoteCardTransform.gameObject, null, 1.15f);
		xMovementSequence0.AddClip(Tween.UIMoveBy(QuoteCardTransform, new Vector3(totalX*0.25f, 0f, 0f), 0.3f, EaseType.EaseInCubic));
		xMovementSequence0.AddClip(Tween.UIMoveBy(QuoteCardTransform, new Vector3(totalX*0.70f, 0f, 0f), 0.45f, EaseType.Linear));

		TweenSequence rotationSequence = comp.AddSequence(QuoteCardTransform.gameObject, null, 1.15f);
		rotationSequence.AddClip(Tween.RotateTo(new Vector3(0f, 0f, 12f), 0.3f, EaseType.EaseInOutQuad));
		rotationSequence.AddClip(Tween.RotateTo(new Vector3(0f, 0f, 2f), 0.4f, EaseType.EaseInOutQuad));
		// When the composite ends the card is hidden, and the caller's action plus dialog removal
		// follow half a second later.
		comp.OnComplete = delegate 
		{
			QuoteCardTransform.gameObject.SetActive(false);
			Wait.For(0.5f, EndCollectQuoteJournal);
		};

		comp.Play();
	}
	
	public void QuoteJournalRecieve()
	{
		MapHudController mapHud = (MapHudController)DialogManager.Instance.GetDialog("MapHUD");
		
		// Without a MapHUD dialog there is nothing to notify, so the receive step is skipped.
		if(mapHud == null)
		{
			return;
		}
		
		mapHud.Receive();
	}



	public void HideQuoteCard()
	{
		SlideUp(QuoteCardTransform.gameObject, 500f, 0.5f, () => {Exit(true);}, 0f, EaseType.EaseInBack);
	}

	private void EndCollectQuoteJournal()
	{
		if(mEndAction != null)
		{
			mEndAction();
		}

		DialogManager.Instance.Remove("LevelQuoteCardDialog");
	}

		
	private void InitializeStates()
	{
		mState = new StateMachine("QuoteCardStates");
		mState.CreateState("Showing");
		mState.CreateState("Display");
		mState.CreateState("Hiding");
		
		mState.Begin("Showing");
	}
}
