/*
 * Loops a tutorial in which a tile slides into an L shape and the group clears. The first Play
 * records each tile and flash's position and scale and makes the outline transparent. Each Play
 * restores those, fades the outline in, then moves the tile. The tiles then shrink, flashes spin,
 * and a line-clear animation plays before Play runs again. Stop sets a flag that makes every later
 * Play return at once.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class TIA_LShapeTutorialController : TutorialImageModuleController {

	public GameObject MovingTile;
	public List<GameObject> NormalTiles;
	public UnityEngine.UI.Image Outline;
	public List<GameObject> LightFlash;
	public GameObject LineClear;

	bool mSetScales = false;
	TweenComp mCurrentComp;
	Vector3 mFlowerScale;
	bool mStopped = false;


	Dictionary<RectTransform,Vector2> mPositions = new Dictionary<RectTransform,Vector2>();
	Dictionary<RectTransform,Vector2> mScales = new Dictionary<RectTransform,Vector2>();

	public override void Play () {

		// mStopped is only ever set to true here, so after Stop the loop can't be restarted.
		if(mStopped) {
			return;
		}

		if(mSetScales == false) {
			SetInitialValues();
		}

		if(mCurrentComp != null) {
			mCurrentComp.Stop();
		}

		foreach (RectTransform key in mPositions.Keys) {
			key.localScale = mScales[key];
			key.anchoredPosition = mPositions[key];
		}

		// The line-clear object is hidden until AniShrinkTiles scales it back up.
		LineClear.transform.localScale = Vector3.zero;

		mCurrentComp = Tween.CreateComp("FadeOutline");
		// The outline fades in over 0.3 s, and the tile move starts after 0.4 s.
		TweenSequence fade_outline = mCurrentComp.AddSequence(this.gameObject, AniMoveTile, 0.4f);
		fade_outline.AddClip(Tween.OnUpdate(FadeInOutline, 0.3f, EaseType.Linear, 0.0f));
		mCurrentComp.Play();
	}

	public override void Stop () {
		Logger.Log("Stop Template Animation...");
		mStopped = true;
		if(mCurrentComp != null) {
			mCurrentComp.Stop();
		}
	}

	public void SetInitialValues () {
		mSetScales = true;

		mFlowerScale = LineClear.transform.localScale;

		List<RectTransform> list = new List<RectTransform> ();
		list.Add(MovingTile.GetComponent<RectTransform>());
		for(int i=0; i<NormalTiles.Count; i++) {
			list.Add(NormalTiles[i].GetComponent<RectTransform>());
		}

		for(int i=0; i<LightFlash.Count; i++) {
			list.Add(LightFlash[i].GetComponent<RectTransform>());
		}

		for (int i=0; i < list.Count; i++) { 
			mPositions.Add (list[i], list[i].anchoredPosition);
			mScales.Add (list[i], list[i].localScale);
		}

		// Makes the outline fully transparent before the first fade-in.
		FadeInOutline(0);
	}

	public void AniMoveTile () {

		mCurrentComp = Tween.CreateComp("MoveTile");

		TweenSequence move_sequence = mCurrentComp.AddSequence(MovingTile, AniShrinkTiles, 0.75f);
		// Moves the tile 75 × mScale to the right over 0.6 s, with AniShrinkTiles chained after
		// it.
		move_sequence.AddClip(Tween.MoveTo(new Vector3(75f*mScale, 0f, 0f), 0.6f, EaseType.EaseInOutQuad, 0f, true));

		mCurrentComp.Play();
	}

	public void AniShrinkTiles () {
		mCurrentComp = Tween.CreateComp("ShrinkTiles");

		for(int i=0; i<NormalTiles.Count; i++) {
			mCurrentComp.AddSequence(NormalTiles[i], null, 0f).AddClip(Tween.ScaleTo(Vector3.zero, 0.4f, EaseType.EaseInBack, 0.0f));
		}

		mCurrentComp.AddSequence(MovingTile, null, 0f).AddClip(Tween.ScaleTo(Vector3.zero, 0.4f, EaseType.EaseInBack, 0.0f));
		mCurrentComp.AddSequence(this.gameObject, null, 0f).AddClip(Tween.OnUpdate(FadeOutOutline, 0.3f, EaseType.Linear, 0.0f));

		for(int i=0; i<LightFlash.Count; i++) {
			TweenSequence ani_flashes = mCurrentComp.AddSequence(LightFlash[i], null, 0.2f);
			ani_flashes.AddClip(Tween.ScaleTo(Vector3.one, 0.1f, EaseType.EaseOutQuad, 0.0f));
			ani_flashes.AddClip(Tween.ScaleTo(Vector3.zero, 0.1f, EaseType.EaseInQuad, 0.1f));

			Vector3 rot = LightFlash[i].transform.eulerAngles;
			// The first flash turns 0 degrees, the second 180, and any later ones -90, each added
			// to its current z rotation.
			float ra = (i==0)? 0f : (i==1)? 180 : -90;

			mCurrentComp.AddSequence(LightFlash[i], null, 0.2f).AddClip(Tween.RotateTo(new Vector3(rot.x, rot.y, rot.z + ra) , 0.3f, EaseType.Linear, 0.0f));

		}

		// After 0.3 s, the line-clear object is shown at full scale and its animation restarts.
		mCurrentComp.AddSequence(LineClear, ResetFlower, 0.3f).AddClip(Tween.ScaleTo(Vector3.one, 0.0f, EaseType.Linear, 0.0f));

		// After 2.3 s, the line-clear object is hidden and Play starts the next loop.
		TweenSequence show_flower = mCurrentComp.AddSequence(LineClear, Play, 2.3f);
		show_flower.AddClip(Tween.ScaleTo(Vector3.zero, 0.0f, EaseType.Linear, 0.0f));

		mCurrentComp.Play();
	}

	public void ResetFlower () {
		SkeletonAnimation stat = LineClear.GetComponentInChildren<SkeletonAnimation>();
		// Switching to "idle" first makes the "appear" assignment a change, so the Spine animation
		// starts over on every loop.
		stat.AnimationName = "idle";
		stat.AnimationName = "appear";
	}

	public void FadeInOutline (float f) {
		Outline.color = new Color(1f, 1f, 1f, f);
	}

	public void FadeOutOutline (float f) {
		Outline.color = new Color(1f, 1f, 1f, 1f - f);
	}
}
