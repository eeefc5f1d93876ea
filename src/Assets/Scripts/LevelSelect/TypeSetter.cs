using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets a text as letters in a frame of the world: '^' breaks the lines, spaces leave a gap, and every other character
/// becomes a letter (of the style given to SetType) under one container object.  The letters are as large as the frame
/// allows for the longest line and the number of lines, with the tracking between letters and the spacing between
/// lines added; the frame's position is its centre, relative to the position the setter is given.
/// </summary>
public class TypeSetter
{
	private const char k_LineBreak = '^';		// The character that breaks the lines.
	private const char k_Space = ' ';			// The character that leaves a gap.

	private string mText;						// The text.
	private Rect mFrame;						// The frame; its position is its centre.
	private Vector3 mPosition;					// The position the frame is relative to.
	private Color mColor;						// The colour of the letters.
	private float mLineSpacing;					// The spacing added between lines, as a part of a letter's size.
	private float mTracking;					// The spacing added between letters, as a part of a letter's size.

	private GameObject mContainer;				// The object that holds the letters.
	private Dictionary<int, BaseLetter> mLetters = new Dictionary<int, BaseLetter>();		// The letters, by index in the text.
	private Dictionary<Renderer, int> mSortingOrders = new Dictionary<Renderer, int>();		// The letters' sorting orders before SetSortingOrder.

	/// <summary>
	/// The letters, by their index in the text (spaces and line breaks have none).
	/// </summary>
	public Dictionary<int, BaseLetter> Letters
	{
		get { return mLetters; }
	}

	/// <summary>
	/// The length of the text.
	/// </summary>
	public int Length
	{
		get { return mText.Length; }
	}

	/// <summary>
	/// The object that holds the letters.
	/// </summary>
	public GameObject Container
	{
		get { return mContainer; }
	}

	/// <summary>
	/// The frame the letters are set in; its position is its centre.
	/// </summary>
	public Rect Frame
	{
		get { return mFrame; }
	}

	/// <summary>
	/// The centre of the frame in the world.
	/// </summary>
	public Vector3 WorldPos
	{
		get { return mPosition + new Vector3(mFrame.x, mFrame.y, 0.0f); }
	}

	/// <summary>
	/// Makes a type setter for a text.
	/// </summary>
	/// <param name="text">The text; '^' breaks the lines.</param>
	/// <param name="frame">The frame; its position is its centre, relative to position.</param>
	/// <param name="position">The position the frame is relative to.</param>
	/// <param name="color">The colour of the letters.</param>
	/// <param name="lineSpacing">The spacing added between lines, as a part of a letter's size.</param>
	/// <param name="tracking">The spacing added between letters, as a part of a letter's size.</param>
	public TypeSetter(string text, Rect frame, Vector3 position, Color color, float lineSpacing, float tracking)
	{
		mText = text;
		mFrame = frame;
		mPosition = position;
		mColor = color;
		mLineSpacing = lineSpacing;
		mTracking = tracking;
	}

	/// <summary>
	/// Sets the text: makes the container at the frame's centre in the game scene and a letter for every character.
	/// </summary>
	/// <param name="centered">Whether each line is centred in the frame (otherwise it starts at the frame's left).</param>
	/// <param name="style">The style of the letters.</param>
	/// <param name="active">Whether the letters are put in play at once (otherwise they wait, hidden, for SetActive).</param>
	public void SetType(bool centered, TypeSetterStyle style, bool active)
	{
		mContainer = new GameObject("TypeSetter");
		SceneManager.Instance.MoveToScene(mContainer, "Game");
		mContainer.transform.position = WorldPos;

		string[] lines = mText.Split(k_LineBreak);
		int longest = 1;
		for (int i = 0; i < lines.Length; ++i)
		{
			longest = Mathf.Max(longest, lines[i].Length);
		}

		float size = Mathf.Min(mFrame.width / (longest * (1.0f + mTracking)), mFrame.height / (lines.Length * (1.0f + mLineSpacing)));
		float advance = size * (1.0f + mTracking);
		float lineAdvance = size * (1.0f + mLineSpacing);

		int index = 0;
		for (int line = 0; line < lines.Length; ++line)
		{
			float y = ((lines.Length - 1) * 0.5f - line) * lineAdvance;
			float startX = centered ? -(lines[line].Length - 1) * 0.5f * advance : -mFrame.width * 0.5f + advance * 0.5f;

			for (int i = 0; i < lines[line].Length; ++i)
			{
				char c = lines[line][i];
				if (c != k_Space)
				{
					BaseLetter letter = CreateLetter(style, c);
					letter.GO.transform.SetParent(mContainer.transform, false);
					letter.GO.transform.localPosition = new Vector3(startX + i * advance, y, 0.0f);
					letter.GO.transform.localScale = Vector3.one * size;
					letter.SetColor(mColor);
					letter.SetActive(active);
					mLetters.Add(index + i, letter);
				}
			}

			// the line's characters and its line break
			index += lines[line].Length + 1;
		}
	}

	/// <summary>
	/// The letter at an index of the text, or null for a space or a line break.
	/// </summary>
	public BaseLetter GetLetterAt(int index)
	{
		BaseLetter letter;
		mLetters.TryGetValue(index, out letter);
		return letter;
	}

	/// <summary>
	/// Draws the letters from a sorting order on (over a dialog), keeping their order among themselves.
	/// </summary>
	public void SetSortingOrder(int order)
	{
		Renderer[] renderers = mContainer.GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; ++i)
		{
			if (!mSortingOrders.ContainsKey(renderers[i]))
			{
				mSortingOrders.Add(renderers[i], renderers[i].sortingOrder);
			}
			renderers[i].sortingOrder = order + mSortingOrders[renderers[i]];
		}
	}

	/// <summary>
	/// Gives the letters back the sorting orders they had before SetSortingOrder.
	/// </summary>
	public void ResetSortingOrder()
	{
		foreach (KeyValuePair<Renderer, int> pair in mSortingOrders)
		{
			if (pair.Key != null)
			{
				pair.Key.sortingOrder = pair.Value;
			}
		}
		mSortingOrders.Clear();
	}

	/// <summary>
	/// Destroys the letters and their container.
	/// </summary>
	public void Terminate()
	{
		if (mContainer != null)
		{
			Object.Destroy(mContainer);
			mContainer = null;
		}
		mLetters.Clear();
		mSortingOrders.Clear();
	}

	/// <summary>
	/// Makes the letter of a character in a style (LetterCard, the only style, makes a letter tile); the letter makes its
	/// own object.
	/// </summary>
	private BaseLetter CreateLetter(TypeSetterStyle style, char c)
	{
		BaseLetter letter = new LetterTile();
		letter.Character = c;
		letter.Initialize();
		return letter;
	}
}
