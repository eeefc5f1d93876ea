/*
 * Shows a looping demo of two tile sets. Each set is a group of tile images, an arrow and text
 * labels, and the two sets take turns fading in and out. Each time a set is about to appear, it
 * gets a new random color, letter tile, letter and layout. Play runs SetData once to gather the
 * RectTransforms, the color pool and the letter pool. FadeToSet1 then builds a tween that fades
 * set 0 out and set 1 in, and hands FadeToSet0 to its fade-in sequence, so the two methods keep
 * scheduling each other. Both store their tween in mCurrentComp, which is the one Kill stops.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class PG_SimpleController : DialogController {
	PreGameController mParent;
	public List<Image> TileSet0;
	public List<Image> ArrowSets;
	public List<Image> TileSet1;

	bool mInitialized;

	public List<Text> TextSet0;
	public List<Text> TextSet1;
	TweenComp mCurrentComp;
	/// <summary>
	/// Index 0 holds the set 0 list and index 1 the set 1 list, so a set number of 0 or 1 picks the
	/// matching group in every paired list below.
	/// </summary>
	List<List<Image>> mTileSets = new List<List<Image>>();
	List<List<Text>> mTextSets = new List<List<Text>>();


	/// <summary>
	/// Candidate slots 0 to 2 for the letter tile; only these three are ever chosen, so each tile
	/// set needs at least three images.
	/// </summary>
	List<int> mLetterPositions = new List<int> ();
	/// <summary>
	/// Current letter slot of set 0 and of set 1.
	/// </summary>
	List<int> mLetterIndex = new List<int>();
	List<LetterType> mLetters = new List<LetterType>();
	/// <summary>
	/// Pool of six colors drawn from; mSetColors holds the current color of set 0 and set 1.
	/// </summary>
	List<GameTileType> mColors = new List<GameTileType>();
	List<GameTileType> mSetColors = new List<GameTileType>();

	/// <summary>
	/// Cached RectTransforms per set, filled by SetData in the same order as the tile and text
	/// lists.
	/// </summary>
	List<List<RectTransform>> mTilePositions = new List<List<RectTransform>>();
	List<List<RectTransform>> mTextPositions = new List<List<RectTransform>>();
	List<RectTransform> mArrowPositions = new List<RectTransform>();
	/// <summary>
	/// Passed to AddSequence for the fade-out; the fade-in sequence gets this value plus 0.2.
	/// </summary>
	float mDelay = 1.5f;

	/// <summary>
	/// SetData runs only on the first call; later calls just restart the cycle from FadeToSet1.
	/// </summary>
	public void Play(PreGameController parent){
		if(!mInitialized){
			SetData(parent);
		}
		FadeToSet1 ();
	}

	/// <summary>
	/// Stops only the most recent tween, and because each FadeTo method replaces mCurrentComp, that
	/// is the one driving the alternation.
	/// </summary>
	public void Kill(){
		if(mCurrentComp != null){
			mCurrentComp.Stop();

		}
	}

	/// <summary>
	/// Text lists are read at the same indices as the tile lists, so each text set needs at least
	/// as many entries as its tile set. ArrowSets needs one entry per set because SetTilePositions
	/// indexes it by set number.
	/// </summary>
	public void SetData(PreGameController parent){

		mParent = parent;
		mTileSets.Clear();
		mTileSets.Add(TileSet0);
		mTileSets.Add(TileSet1);
		mTextSets.Clear();
		mTextSets.Add(TextSet0);
		mTextSets.Add(TextSet1);
		for(int i = 0; i < mTileSets.Count; i ++){
			mTilePositions.Add (new List<RectTransform>());
			mTextPositions.Add (new List<RectTransform>());
			for (int j = 0; j < mTileSets[i].Count; j ++) {
				mTilePositions[i].Add(mTileSets[i][j].GetComponent<RectTransform>());
				mTextPositions[i].Add(mTextSets[i][j].GetComponent<RectTransform>());
			}
		}

		for(int i = 0; i < ArrowSets.Count; i ++){
			mArrowPositions.Add(ArrowSets[i].GetComponent<RectTransform>());
		}

		mColors.Clear();
		mColors.Add(GameTileType.Blue);
		mColors.Add(GameTileType.Yellow);
		mColors.Add(GameTileType.Red);
		mColors.Add(GameTileType.Green);
		mColors.Add(GameTileType.Purple);
		mColors.Add(GameTileType.Pink);

		mSetColors.Clear();
		mSetColors.Add(GameTileType.Blue);
		mSetColors.Add(GameTileType.Red);

		mLetterPositions.Clear();
        for(int i = 0; i < 3; i ++){
			mLetterPositions.Add(i);
		}

		mLetterIndex.Clear();
		mLetterIndex.Add(0);
		mLetterIndex.Add(0);
		// Punctuation, None and Wild are skipped, so GetRandomLetter can only return the remaining
		// enum values.
		LetterType[] letters = Utils.GetEnumArray<LetterType>();
		for (int i = 0; i < letters.Length; i ++) {
			if(letters[i] == LetterType.Apostrophe ||
			   letters[i] == LetterType.Comma ||
				letters[i] == LetterType.Period ||
				letters[i] == LetterType.None ||
				letters[i] == LetterType.Dash ||
			   letters[i] == LetterType.Wild){
				continue;
			}
			mLetters.Add(letters[i]);
		}

		// Gives set 0 a raised tile 1 as its starting layout, since set 0 fades out in the first
		// cycle before SetTilePositions has run for it.
		mTilePositions[0][1].anchoredPosition = new Vector2 (0f, 75f);

		mInitialized = true;
	}

	/// <summary>
	/// Re-randomizes set 1 before playing, so it changes while it is the set about to fade in
	/// rather than the one on screen.
	/// </summary>
	public void FadeToSet1(){
		TweenComp compNum = Tween.CreateComp ("Set0");
		compNum.AddSequence (gameObject, null, mDelay).AddClip(Tween.OnUpdate (FadeOutSet0, 0.5f));
		compNum.AddSequence (gameObject, FadeToSet0, mDelay + 0.2f).AddClip(Tween.OnUpdate(FadeInSet1, 0.5f));
		mCurrentComp = compNum;
		SetSprites (1);
		compNum.Play ();
	}

	/// <summary>
	/// Mirror of FadeToSet1 with the sets swapped; passing FadeToSet1 back keeps the loop going.
	/// </summary>
	public void FadeToSet0(){
		TweenComp compNum = Tween.CreateComp ("Set0");
		compNum.AddSequence (gameObject, null, mDelay).AddClip(Tween.OnUpdate (FadeOutSet1, 0.5f));
		compNum.AddSequence (gameObject, FadeToSet1, mDelay + 0.2f).AddClip(Tween.OnUpdate(FadeInSet0, 0.5f));
		mCurrentComp = compNum;
		SetSprites (0);
		compNum.Play ();
	}

	/// <summary>
	/// Removes the other set's color, picks from the five left, then appends it back, so the new
	/// color always differs from the other set's current one. E.g. with set 0 Blue, set 1 draws
	/// from Yellow, Red, Green, Purple or Pink.
	/// </summary>
	GameTileType GetRandomColor(GameTileType prevColor){
		mColors.Remove (prevColor);
		int rand1 = UnityEngine.Random.Range(0, mColors.Count);
		GameTileType colorNum = mColors [rand1];
		mColors.Add (prevColor);
		return colorNum;
	}

	/// <summary>
	/// Same remove-pick-restore step over slots 0 to 2. With the other set's letter on slot 0 this
	/// returns 1 or 2, so the letter tile changes place between sets.
	/// </summary>
	int GetRandomIndex(int prevIndex){
		mLetterPositions.Remove (prevIndex);
		int rand2 = UnityEngine.Random.Range (0, mLetterPositions.Count);
		int indexNum = mLetterPositions [rand2];
		mLetterPositions.Add (prevIndex);
		return indexNum;
	}
	

	/// <summary>
	/// Uniform pick from the letter pool built in SetData; the pool is empty until SetData has run.
	/// </summary>
	public LetterType GetRandomLetter(){
		int rand3 = UnityEngine.Random.Range (0, mLetters.Count );
		return mLetters [rand3];

	}


	
	/// <summary>
	/// Picks the letter slot and color, then gives every other tile the plain sprite for that color
	/// and the letter tile the letter sprite. Sprite names come from the enum name, so a Red letter
	/// tile loads "Red_Letter". Only the letter tile's text is set.
	/// </summary>
	public void SetSprites(int setNumber){
		int otherSet = setNumber == 0 ? 1 : 0;
		mLetterIndex [setNumber] = GetRandomIndex (mLetterIndex[otherSet]);
		mSetColors [setNumber] = GetRandomColor (mSetColors [otherSet]);

		for (int i = 0; i < mTileSets[setNumber].Count; i ++) {
			if(i == mLetterIndex[setNumber]){
				continue;
			}
			mTileSets[setNumber][i].sprite = ResourceManager.GetSprite(mSetColors[setNumber].ToString() + Globals.NormalTileSuffix);
		}

		mTileSets [setNumber] [mLetterIndex [setNumber]].sprite = ResourceManager.GetSprite(mSetColors[setNumber].ToString() + "_Letter");
		string randomLetter = GetRandomLetter().ToString();
		mTextSets [setNumber] [mLetterIndex[setNumber]].text = randomLetter;

		SetTilePositions (setNumber);
	
	}

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so one of six layouts, 0 to 5, is chosen.
	/// Cases 0 to 2 lift a single tile to y 75 and turn the arrow to 90 degrees; cases 3 to 5 lift
	/// two tiles and turn it to 270. Each text follows its tile. E.g. case 3 leaves tile 0 low,
	/// lifts tiles 1 and 2, and puts the arrow at (-75, 75).
	/// </summary>
	public void SetTilePositions(int setNumber){
	
		int randomNum = UnityEngine.Random.Range (0, 6);
		switch (randomNum) {
		case 0:
			mTilePositions [setNumber] [0].anchoredPosition = new Vector2 (0f, 75f);
			mTilePositions [setNumber] [1].anchoredPosition = new Vector2 (0f, 0f);
			mTilePositions [setNumber] [2].anchoredPosition = new Vector2 (0f, 0f);
			mTextPositions [setNumber] [0].anchoredPosition = new Vector2 (0f, 75f);
			mTextPositions [setNumber] [1].anchoredPosition = new Vector2 (0f, 0f);
			mTextPositions [setNumber] [2].anchoredPosition = new Vector2 (0f, 0f);
			mArrowPositions[setNumber].anchoredPosition = new Vector2(-75f, 0f);
			mArrowPositions[setNumber].eulerAngles = new Vector3(0f, 0f, 90f);
			break;
		case 1:
			mTilePositions [setNumber] [0].anchoredPosition = new Vector2 (0f, 0f);
			mTilePositions [setNumber] [1].anchoredPosition = new Vector2 (0f, 75f);
			mTilePositions [setNumber] [2].anchoredPosition = new Vector2 (0f, 0f);
			mTextPositions [setNumber] [0].anchoredPosition = new Vector2 (0f, 0f);
			mTextPositions [setNumber] [1].anchoredPosition = new Vector2 (0f, 75f);
			mTextPositions [setNumber] [2].anchoredPosition = new Vector2 (0f, 0f);
			mArrowPositions[setNumber].anchoredPosition = new Vector2(0f, 0f);
			mArrowPositions[setNumber].eulerAngles = new Vector3(0f, 0f, 90f);
			break;
		case 2:
			mTilePositions [setNumber] [0].anchoredPosition = new Vector2 (0f, 0f);
			mTilePositions [setNumber] [1].anchoredPosition = new Vector2 (0f, 0f);
			mTilePositions [setNumber] [2].anchoredPosition = new Vector2 (0f, 75f);
			mTextPositions [setNumber] [0].anchoredPosition = new Vector2 (0f, 0f);
			mTextPositions [setNumber] [1].anchoredPosition = new Vector2 (0f, 0f);
			mTextPositions [setNumber] [2].anchoredPosition = new Vector2 (0f, 75f);
			mArrowPositions[setNumber].anchoredPosition = new Vector2(75f, 0f);
			mArrowPositions[setNumber].eulerAngles = new Vector3(0f, 0f, 90f);
			break;
		case 3:
			mTilePositions [setNumber] [0].anchoredPosition = new Vector2 (0f, 0f);
			mTilePositions [setNumber] [1].anchoredPosition = new Vector2 (0f, 75f);
			mTilePositions [setNumber] [2].anchoredPosition = new Vector2 (0f, 75f);
			mTextPositions [setNumber] [0].anchoredPosition = new Vector2 (0f, 0f);
			mTextPositions [setNumber] [1].anchoredPosition = new Vector2 (0f, 75f);
			mTextPositions [setNumber] [2].anchoredPosition = new Vector2 (0f, 75f);
			mArrowPositions[setNumber].anchoredPosition = new Vector2(-75f, 75f);
			mArrowPositions[setNumber].eulerAngles = new Vector3(0f, 0f, 270f);
			break;
		case 4:
			mTilePositions [setNumber] [0].anchoredPosition = new Vector2 (0f, 75f);
			mTilePositions [setNumber] [1].anchoredPosition = new Vector2 (0f, 0f);
			mTilePositions [setNumber] [2].anchoredPosition = new Vector2 (0f, 75f);
			mTextPositions [setNumber] [0].anchoredPosition = new Vector2 (0f, 75f);
			mTextPositions [setNumber] [1].anchoredPosition = new Vector2 (0f, 0f);
			mTextPositions [setNumber] [2].anchoredPosition = new Vector2 (0f, 75f);
			mArrowPositions[setNumber].anchoredPosition = new Vector2(0f, 75f);
			mArrowPositions[setNumber].eulerAngles = new Vector3(0f, 0f, 270f);
			break;
		case 5:
			mTilePositions [setNumber] [0].anchoredPosition = new Vector2 (0f, 75f);
			mTilePositions [setNumber] [1].anchoredPosition = new Vector2 (0f, 75f);
			mTilePositions [setNumber] [2].anchoredPosition = new Vector2 (0f, 0f);
			mTextPositions [setNumber] [0].anchoredPosition = new Vector2 (0f, 75f);
			mTextPositions [setNumber] [1].anchoredPosition = new Vector2 (0f, 75f);
			mTextPositions [setNumber] [2].anchoredPosition = new Vector2 (0f, 0f);
			mArrowPositions[setNumber].anchoredPosition = new Vector2(75f, 75f);
			mArrowPositions[setNumber].eulerAngles = new Vector3(0f, 0f, 270f);
			break;
		}
	}

	/// <summary>
	/// Tiles and arrow are tinted white, so only their alpha changes; the letter text takes its
	/// color from the set's color with the same alpha. E.g. f = 0.25 gives alpha 0.25 here and 0.75
	/// in FadeOutSet0. Only the text in the letter slot is faded.
	/// </summary>
	public void FadeInSet0(float f){
		Color newColor = new Color (1f, 1f, 1f, f);
		Color newTextColor = Utils.GetTextColorForColorLetter (mSetColors [0]);
		Color newTransparentTextColor = new Color (newTextColor.r, newTextColor.g, newTextColor.b, f);
		for (int i = 0; i < TileSet0.Count; i ++) {
			TileSet0 [i].color = newColor;
		}
		ArrowSets [0].color = newColor;
		TextSet0[mLetterIndex[0]].color = newTransparentTextColor;
	}

	/// <summary>
	/// Same as FadeInSet0, applied to set 1.
	/// </summary>
	public void FadeInSet1(float f){
		Color newColor = new Color (1f, 1f, 1f, f);
		Color newTextColor = Utils.GetTextColorForColorLetter (mSetColors [1]);
		Color newTransparentTextColor = new Color (newTextColor.r, newTextColor.g, newTextColor.b, f);
		for(int i = 0; i < TileSet1.Count; i ++){
			TileSet1[i].color = newColor;
		}
		ArrowSets[1].color = newColor;
		TextSet1[mLetterIndex[1]].color = newTransparentTextColor;
	}

	/// <summary>
	/// Uses 1 - f, so as f rises from 0 to 1, set 0 goes from opaque to transparent.
	/// </summary>
	public void FadeOutSet0(float f){
		Color newColor = new Color (1f, 1f, 1f, 1 - f);
		Color newTextColor = Utils.GetTextColorForColorLetter (mSetColors [0]);
		Color newTransparentTextColor = new Color (newTextColor.r, newTextColor.g, newTextColor.b, 1 - f);
		for(int i = 0; i < TileSet0.Count; i ++){
			TileSet0[i].color = newColor;
		}
		ArrowSets [0].color = newColor;
		TextSet0[mLetterIndex[0]].color = newTransparentTextColor;
	}

	/// <summary>
	/// Set 1 counterpart of FadeOutSet0.
	/// </summary>
	public void FadeOutSet1(float f){
		Color newColor = new Color (1f, 1f, 1f, 1 - f);
		Color newTextColor = Utils.GetTextColorForColorLetter (mSetColors [1]);
		Color newTransparentTextColor = new Color (newTextColor.r, newTextColor.g, newTextColor.b, 1 - f);
		for(int i = 0; i < TileSet1.Count; i ++){
			TileSet1[i].color = newColor;
		}
		ArrowSets[1].color = newColor;
		TextSet1[mLetterIndex[1]].color = newTransparentTextColor;
	}

}
