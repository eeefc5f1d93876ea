/*
 * Loops a tutorial showing a hand dragging across a row of tiles. The first Play records each
 * tile's starting position and scale and the hand's start. Each Play restores those and then
 * chains stages through tween callbacks: Play, then Press, then StartDrag, then Release, then Play
 * again. Each stage stores its new comp in mCurrentComp, so Stop halts whichever stage is running.
 * As each tile is reached, it brightens from grey to white, and Release shrinks every tile to zero
 * before the loop restarts.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class TIA_DragTutorialController : TutorialImageModuleController {

	public List<GameObject> Tiles;
	public GameObject LetterCollected;
	public GameObject Hand;

	SkeletonAnimation mHandAnim;
	bool mSetScales = false;
	TweenComp mCurrentComp;
	Dictionary<RectTransform,Vector2> mPositions = new Dictionary<RectTransform,Vector2>();
	Dictionary<RectTransform,Vector2> mScales = new Dictionary<RectTransform,Vector2>();


	List<UnityEngine.UI.Image> mTileSR = new List<UnityEngine.UI.Image>();


	Vector3 mHandStart;

	public override void Play () {

		// Starting values are captured only on the first Play.
		if(mSetScales == false) {
			SetInitialValues();
		}

		if(mCurrentComp != null) {
			mCurrentComp.Stop();
		}

		// Undoes Release, which scaled every tile to zero, and any moves made by the last loop.
		foreach (RectTransform key in mPositions.Keys) {
			key.localScale = mScales[key];
			key.anchoredPosition = mPositions[key];
		}

		for(int i=0; i<mTileSR.Count; i++) {
			// 0.8 grey is the dim state that the Light methods brighten from.
			mTileSR[i].color = new Color(0.8f, 0.8f, 0.8f);

		}

		Hand.SetActive(false);
		Hand.transform.position = mHandStart;


		// The zero-length clip only serves to call Press after the 0.5 s delay.
		mCurrentComp = Tween.CreateComp("PlayHand");
		TweenSequence hand_sequence = mCurrentComp.AddSequence(this.gameObject, Press, 0.5f);
		hand_sequence.AddClip(Tween.ScaleTo(Vector3.one, 0.0f, EaseType.Linear, 0.0f));
		mCurrentComp.Play();
	}

	public override void Stop () {
		Logger.Log("Stop Template Animation...");
		if(mCurrentComp != null) {
			mCurrentComp.Stop();
		}
	}

	/// <summary>
	/// Tiles must hold at least five distinct objects. Light5 and StartDrag index up to 4, and
	/// Dictionary.Add throws if a tile appears twice.
	/// </summary>
	public void SetInitialValues () {
		// The hand's start is stored in world space, while the tiles keep anchored UI positions.
		mHandStart = Hand.transform.position;

		mHandAnim = Hand.GetComponentInChildren<SkeletonAnimation>();

		mSetScales = true;

		List<RectTransform> list = new List<RectTransform> ();
		for(int i=0; i<Tiles.Count; i++) {
			list.Add(Tiles[i].GetComponent<RectTransform>());
			mTileSR.Add(Tiles[i].GetComponent<UnityEngine.UI.Image>());
		}

		for (int i=0; i < list.Count; i++) { 
			mPositions.Add (list[i], list[i].anchoredPosition);
			mScales.Add (list[i], list[i].localScale);
		}
	}

	public void Press () {
		Hand.SetActive(true);

		mCurrentComp = Tween.CreateComp("HandPress");
		// Starts the hand's "press" animation after 0.5 s, begins the drag after 1 s and lights
		// the first tile.
		TweenSequence hand_click = mCurrentComp.AddSequence(this.gameObject, delegate () { mHandAnim.AnimationName = "press"; }, 0.5f);
		hand_click.AddClip(Tween.ScaleTo(Vector3.one, 0.0f, EaseType.Linear, 0.0f));

		TweenSequence start_drag = mCurrentComp.AddSequence(this.gameObject, StartDrag, 1f);
		start_drag.AddClip(Tween.ScaleTo(Vector3.one, 0.0f, EaseType.Linear, 0.0f));

		TweenSequence ani_tile1 = mCurrentComp.AddSequence(Tiles[0], null, 0f);
		ani_tile1.AddClip(Tween.ScaleTo(Vector3.one, 0.2f, EaseType.EaseInOutQuad, 0.5f));
		mCurrentComp.AddSequence(Tiles[0], null, 0f).AddClip(Tween.OnUpdate(Light1, 0.2f, EaseType.Linear, 0.5f));

		mCurrentComp.Play();
	}

	/// <summary>
	/// The hand is handed Release as the callback of its three relative moves, each scaled by
	/// mScale: 160 right, 80 down, then 80 right.
	/// </summary>
	public void StartDrag () {
		mCurrentComp = Tween.CreateComp("MoveHand");
		TweenSequence hand_down = mCurrentComp.AddSequence(Hand, Release, 0f);
		hand_down.AddClip(Tween.MoveTo(new Vector3(160f, 0f, 0f)*mScale, 0.75f, EaseType.EaseInOutQuad, 0f, true));
		hand_down.AddClip(Tween.MoveTo(new Vector3(0f, -80f, 0f)*mScale, 0.75f, EaseType.EaseInOutQuad, 0f, true));
		hand_down.AddClip(Tween.MoveTo(new Vector3(80f, 0f, 0f)*mScale, 0.75f, EaseType.EaseInOutQuad, 0f, true));

		TweenSequence ani_tile2 = mCurrentComp.AddSequence(Tiles[1], null, 0f);
		// Each tile's delay (0.3, 0.55, 1.2 and 2 s) sets when the hand appears to reach it.
		ani_tile2.AddClip(Tween.ScaleTo(Vector3.one, 0.2f, EaseType.EaseInOutQuad, 0.3f));
		mCurrentComp.AddSequence(Tiles[1], null, 0f).AddClip(Tween.OnUpdate(Light2, 0.2f, EaseType.Linear, 0.3f));

		TweenSequence ani_tile3 = mCurrentComp.AddSequence(Tiles[2], null, 0f);
		ani_tile3.AddClip(Tween.ScaleTo(Vector3.one, 0.2f, EaseType.EaseInOutQuad, 0.55f));
		mCurrentComp.AddSequence(Tiles[2], null, 0f).AddClip(Tween.OnUpdate(Light3, 0.2f, EaseType.Linear, 0.55f));

		TweenSequence ani_tile4 = mCurrentComp.AddSequence(Tiles[3], null, 0f);
		ani_tile4.AddClip(Tween.ScaleTo(Vector3.one, 0.2f, EaseType.EaseInOutQuad, 1.2f));
		mCurrentComp.AddSequence(Tiles[3], null, 0f).AddClip(Tween.OnUpdate(Light4, 0.2f, EaseType.Linear, 1.2f));

		TweenSequence ani_tile5 = mCurrentComp.AddSequence(Tiles[4], null, 0f);
		ani_tile5.AddClip(Tween.ScaleTo(Vector3.one, 0.2f, EaseType.EaseInOutQuad, 2f));
		mCurrentComp.AddSequence(Tiles[4], null, 0f).AddClip(Tween.OnUpdate(Light5, 0.2f, EaseType.Linear, 2f));
		
		mCurrentComp.Play();
	}

	public void Release () {

		mHandAnim.AnimationName = "release";

		mCurrentComp = Tween.CreateComp("HandRelease");
		for(int i=0; i<Tiles.Count; i++) {
			TweenSequence ani_tilez = mCurrentComp.AddSequence(Tiles[i], null, 0f);
			// Every tile shrinks to zero with an overshooting ease, which Play later undoes.
			ani_tilez.AddClip(Tween.ScaleTo(Vector3.zero, 0.5f, EaseType.EaseInBack, 0.1f));
		}

		TweenSequence hand_done = mCurrentComp.AddSequence(this.gameObject, delegate () {Hand.SetActive(false); }, 1.5f);
		hand_done.AddClip(Tween.ScaleTo(Vector3.one, 0.0f, EaseType.Linear, 0.0f));

		// Hides the hand and calls Play after 1.5 s, which restarts the loop.
		TweenSequence restart = mCurrentComp.AddSequence(this.gameObject, Play, 1.5f);
		restart.AddClip(Tween.ScaleTo(Vector3.one, 0.0f, EaseType.Linear, 0.0f));

		mCurrentComp.Play();
	}

	/// <summary>
	/// For example, f = 0 gives (4 + 0) × 0.2 = 0.8, the grey that Play sets, and f = 1 gives 1.0,
	/// full white.
	/// </summary>
	public void Light1(float f) {
		float new_Color = (4f+f) * 0.2f;
		mTileSR[0].color = new Color(new_Color,new_Color,new_Color);
	}

	public void Light2(float f) {
		float new_Color = (4f+f) * 0.2f;
		mTileSR[1].color = new Color(new_Color,new_Color,new_Color);
	}

	public void Light3(float f) {
		float new_Color = (4f+f) * 0.2f;
		mTileSR[2].color = new Color(new_Color,new_Color,new_Color);
	}

	public void Light4(float f) {
		float new_Color = (4f+f) * 0.2f;
		mTileSR[3].color = new Color(new_Color,new_Color,new_Color);
	}

	public void Light5(float f) {
		float new_Color = (4f+f) * 0.2f;
		mTileSR[4].color = new Color(new_Color,new_Color,new_Color);
	}
}
