/*
 * One quote card. Given a ProgressPoint, it looks up the phrase and shows either the full quote
 * for completed points or rows of blank tiles, with author and source below. Phrase strings use
 * '^' to separate lines, and empty parts are dropped. A four-state machine (Hidden, Visible,
 * Showing, Hiding) tracks the fades of FadeContent. Hide's finished fade calls EndHide, which
 * reports to the parent MapQuoteController, while Show either reverses a running hide or appears
 * at once.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Spine;

public class MapQuoteModuleController : DialogController
{
	public RectTransform ContentRect;
	public GameObject FadeContent;

	public GameObject QuoteContainer;
	public GameObject SimpleQuoteLine, BoldQuoteLine;
	public Text AuthorText, SourceText;
	public RectTransform SourceContainer;

	public GameObject UnfinishedQuoteContainer;
	public GameObject TilesParent;
	public GameObject LettersParent;
	public GameObject TileTemplate, LetterTemplate;

	public BoxCollider2D SelectQuote;

	private ProgressPoint mData;
	private PhraseData mPhrase;
	private LifeFocusType mTheme;

	private StateMachine mStates;

	private MapQuoteController mParent;

	private TweenComp mAnimationComp;

	/// <summary>
	/// Reads mData, so SetData must have run first, as it must for Level.
	/// </summary>
	public bool QuoteComplete { get { return mData.Complete; } }

	private long mLevelID;
	public long Level { get { return mData.Id; } }
	private float mLastFade;
	private float mFadeInTime = 0.5f;

	public string State { get { return mStates.CurrentState; } }

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		InitializeStates();
		mLastFade = 0f;

		AuthorText.text = string.Empty;
		SourceText.text = string.Empty;

		return true;
	}

	private void InitializeStates()
	{
		mStates = new StateMachine("MapQuoteType");
		mStates.CreateState("Hidden");
		mStates.CreateState("Visible");
		mStates.CreateState("Showing");
		mStates.CreateState("Hiding");

		mStates.Begin("Hidden");
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();

		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		Exited();
	}

	/// <summary>
	/// With no phrase for the level, the content is hidden at once and no text or tiles are built.
	/// </summary>
	public void SetData(ProgressPoint data, MapQuoteController parent)
	{
		mData = data;
		mParent = parent;
		mTheme = Game.Instance.Progress.GetSliceTheme(data.Pie, data.Slice);

		long phraseID = Game.Instance.Progress.GetLevelPhrase(data.Id);

		mLevelID = data.Id;
		mPhrase = Game.Instance.Phrases.GetPhraseFromUniqueID(phraseID);

		if(mPhrase != null)
		{
			ParsePhraseData();
		}
		else
		{
			HideInstant();
		}
	}

	public void ParsePhraseData()
	{
		string theme = GameUtils.GetNaturalThemeName(mTheme);
		int offsetter = 0;

		UnfinishedQuoteContainer.SetActive(!mData.Complete);
		QuoteContainer.SetActive(mData.Complete);

		if(mData.Complete)
		{
			offsetter = SetFullText();
		}
		else
		{
			offsetter = SetGameTiles();
		}

		// offsetter holds the body height; 20 more leaves a gap before the author and source
		// block.
		offsetter += 20;

		SourceContainer.anchoredPosition = new Vector2(0, -offsetter);

		// Source text is expected as author^source. Because empty parts are dropped, a source that
		// starts with '^' puts its first non-empty part into AuthorText.
		string[] random = mPhrase.Source.Split(new char[] { '^' }, System.StringSplitOptions.RemoveEmptyEntries);

		if(random.Length > 0)
		{
			AuthorText.text = random[0];
		}

		if(random.Length > 1)
		{
			SourceText.text = random[1];
		}

		// The extra 60 covers the author and source block. Short cards are centred in 300 units:
		// three full lines give 96 + 20 + 60 = 176, so the content shifts down (300 - 176) / 2 =
		// 62.
		offsetter += 60;

		if(offsetter < 300)
		{
			float diff = (300 - offsetter) * 0.5f;
			ContentRect.anchoredPosition = new Vector2(0, -diff);
		}
	}

	public void LaunchQuoteJournal()
	{
		QuoteBrowserController qbc = (QuoteBrowserController)DialogManager.Instance.Show("QuoteBrowserDialog");
		qbc.SetData(mLevelID);
	}

	/// <summary>
	/// Each non-space character gets a tile on a 43-unit pitch, centred on its line by xOffset = i
	/// * 43 - (length - 1) * 21.5. For a 5-character line this gives -86 to 86. Spaces still
	/// advance i, leaving gaps, and each line sits 55 units below the previous one.
	/// </summary>
	private int SetGameTiles()
	{
		int offsetter = 0;
		string[] sections = mPhrase.Phrase.Split(new char[] { '^' }, System.StringSplitOptions.RemoveEmptyEntries);

		for (int j = 0; j < sections.Length; j++)
		{
			for (int i = 0; i < sections[j].Length; i++)
			{
				if (sections[j].Substring(i, 1) == " ")
				{
					continue;
				}
				GameObject newLetter = GameObject.Instantiate(TileTemplate);
				newLetter.transform.SetParent(TilesParent.transform, false);
				RectTransform letterRect = newLetter.GetComponent<RectTransform>();

				float xOffset = (i * 43) - ((sections[j].Length - 1) * 21.5f);
				float yOffset = -(j * 55);

				letterRect.anchoredPosition = new Vector2(xOffset, yOffset);
			}

			offsetter += 55;
		}

		// The template is hidden only after the clones are made, so the clones stay active.
		TileTemplate.SetActive(false);
		return offsetter;
	}

	private int SetFullText()
	{
		string[] sections = mPhrase.Full.Split(new char[] { '^' }, System.StringSplitOptions.RemoveEmptyEntries);
		int offSetter = 0;

		for (int i = 0; i < sections.Length; i++)
		{
			GameObject newLine = GameObject.Instantiate(SimpleQuoteLine);
			newLine.transform.SetParent(QuoteContainer.transform, false);
			Text lineText = newLine.GetComponent<Text>();
			lineText.text = sections[i];

			RectTransform lineRect = newLine.GetComponent<RectTransform>();
			lineRect.anchoredPosition = new Vector2(0, -offSetter);

			// Full-quote lines sit 32 units apart, and the return value is the total height they
			// take.
			offSetter += 32;
		}

		SimpleQuoteLine.SetActive(false);
		BoldQuoteLine.SetActive(false);
		return offSetter;
	}

	public void Show()
	{
		// During a fade-out, the running alpha animators are removed and the alpha fades back to 1
		// over 0.5 s; EndShow then marks the card Visible.
		if (mStates.CurrentState == "Hiding")
		{
			var animators = FadeContent.GetComponents<AnimateAlpha>();

			foreach (var a in animators)
			{
				GameObject.Destroy(a);
			}

			FadeContent.AnimateAlphaTo(1f, 0.5f, EaseMode.Out, EaseFunctionType.Exponential, null, 0f, EndShow);
			mStates.ForceSetState("Showing");
		}
		else
		{
			// From any other state there is no fade: FadeContent is deactivated and reactivated
			// and the card becomes Visible immediately.
			FadeContent.SetActive(false);
			FadeContent.SetActive(true);
			EndShow();
		}
	}

	public void Hide()
	{
		var animators = FadeContent.GetComponents<AnimateAlpha>();

		foreach (var a in animators)
		{
			GameObject.Destroy(a);
		}

		// Any running alpha animation is removed first, so that this fade to 0 is the only one
		// driving the alpha.
		FadeContent.AnimateAlphaTo(0f, 0.5f, EaseMode.Out, EaseFunctionType.Exponential, null, 0f, EndHide);

		mStates.ForceSetState("Hiding");
	}

	/// <summary>
	/// Leaves the state machine unchanged.
	/// </summary>
	public void HideInstant()
	{
		if (mAnimationComp != null)
		{
			mAnimationComp.Stop();
		}
		FadeContent.SetActive(false);
	}

	private void EndHide()
	{
		// A Show that ran after this fade started has moved the state away from Hiding, so a late
		// callback does not hide the card or make the parent remove it.
		if (mStates.CurrentState != "Hiding")
		{
			return;
		}
		mStates.ForceSetState("Hidden");
		mLastFade = 0f;

		FadeContent.SetActive(false);

		mParent.EndHide();
	}

	private void EndShow()
	{
		mStates.ForceSetState("Visible");
	}
}
