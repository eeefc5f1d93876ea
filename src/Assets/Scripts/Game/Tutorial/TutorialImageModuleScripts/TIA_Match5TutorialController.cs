/*
 * A looping tutorial animation for a match-five move that ends in a butterfly. On the first Play,
 * positions and scales are snapshotted and the butterfly scale is saved separately. Every Play
 * restores them and fades the outline in, which chains to AniMoveTile and then to AniShrinkTiles.
 * AniShrinkTiles shrinks all tiles, including the moved one. It also flashes and rotates the
 * lights, fades the outline, scales the butterfly up and restarts its Spine animation, and finally
 * calls Play again through a 2.3 sequence. Unlike the other tutorial controllers, Play has no stop
 * flag, and Stop only stops the current stage.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TIA_Match5TutorialController : TutorialImageModuleController {

    public GameObject MovingTile;
    public List<GameObject> NormalTiles;
    public List<GameObject> LightFlash;
    public GameObject Butterfly;
    public Image Outline;
    
    Dictionary<RectTransform, Vector2> mPositions = new Dictionary<RectTransform, Vector2>();
    Dictionary<RectTransform, Vector2> mScales = new Dictionary<RectTransform, Vector2>();
    bool mSetScales;
    TweenComp mCurrentComp;

    /// <summary>
    /// The butterfly is not in the dictionaries, so its scale is kept here and restored on each
    /// Play.
    /// </summary>
    Vector3 mButterflyScale;
	
	public override void Play(){
		if(!mSetScales) {
			SetInitialValues();
		}
		
        if(mCurrentComp != null) {
			mCurrentComp.Stop();
		}

		foreach(RectTransform key in mPositions.Keys) {
			key.localScale = mScales[key];
			key.anchoredPosition = mPositions[key];
		}

        // Returns the butterfly to its saved scale after the previous loop set it to 60.
        Butterfly.transform.localScale = mButterflyScale;

		mCurrentComp = Tween.CreateComp("FadeOutline");
		mCurrentComp
			.AddSequence(this.gameObject, AniMoveTile, 0.4f)
			.AddClip(Tween.OnUpdate(FadeIn, 0.3f, EaseType.EaseInOutQuad));
		mCurrentComp.Play();
	}
	
	public override void Stop(){
		Logger.Log("Stop Template Animation...", 1, LogTag.Default);
		if(mCurrentComp != null) {
			mCurrentComp.Stop();
		}
	}
	
	public void SetInitialValues() {
		mSetScales = true;
        // Captured before any tween runs, so this is the butterfly's scale as authored.
        mButterflyScale = Butterfly.transform.localScale;
		
		List<RectTransform> transforms = new List<RectTransform>();
		transforms.Add(MovingTile.GetComponent<RectTransform>());
		
		for(int i = 0; i < NormalTiles.Count; i++){
			transforms.Add(NormalTiles[i].GetComponent<RectTransform>());
		}
		
		for(int i = 0; i < LightFlash.Count; i++){
			transforms.Add(LightFlash[i].GetComponent<RectTransform>());
		}
		
		// Dictionary.Add throws on a second call, so this method must run only once, as Play
		// ensures through mSetScales.
		for(int i = 0; i < transforms.Count; i++) {
			mPositions.Add(transforms[i], transforms[i].anchoredPosition);
			mScales.Add(transforms[i], transforms[i].localScale);
		}

		// The outline starts fully transparent, so the first fade-in begins from nothing.
		Outline.color = new Color(1, 1, 1, 0);
	}
	
	public void AniMoveTile(){
		mCurrentComp = Tween.CreateComp("MoveTile");
		TweenSequence seq = mCurrentComp.AddSequence(MovingTile, AniShrinkTiles, 0.3f);
		seq.AddClip(Tween.MoveTo(new Vector3(0, -75 * mScale, 0), 0.6f, EaseType.EaseInOutQuad));
		mCurrentComp.Play();
	}

	public void FadeIn(float f) {
		Outline.color = new Color(1, 1, 1, f);
	}
	
	public void FadeOut(float f) {
		Outline.color = new Color(1, 1, 1, 1-f);
	}
	
	public void AniShrinkTiles(){
		mCurrentComp = Tween.CreateComp("ShrinkTiles");
		
		for(int i = 0; i < NormalTiles.Count; i++){
			mCurrentComp.AddSequence(NormalTiles[i], null, 0).AddClip(Tween.ScaleTo(Vector3.zero, 0.4f, EaseType.EaseInBack));
		}

		// Here the moved tile shrinks along with the others.
		mCurrentComp.AddSequence(MovingTile, null, 0).AddClip(Tween.ScaleTo(Vector3.zero, 0.4f, EaseType.EaseInBack));
        
        for(int i = 0; i < LightFlash.Count; i++){
	        TweenSequence seq = mCurrentComp.AddSequence(LightFlash[i], null, 0.2f);
	        seq.AddClip(Tween.ScaleTo(Vector3.one, 0.1f, EaseType.EaseOutQuad));
            seq.AddClip(Tween.ScaleTo(Vector3.zero, 0.1f, EaseType.EaseInQuad, 0.1f));

	        Vector3 rotation = LightFlash[i].transform.eulerAngles;
            // Index 0 turns 0 degrees, index 1 turns 180, and every later flash turns -90 from its
            // current z angle.
            float angle = (i == 0) ? 0 : (i == 1) ? 180 : -90;
	        mCurrentComp.AddSequence(LightFlash[i], null, 0.2f).AddClip(Tween.RotateTo(new Vector3(rotation.x, rotation.y, rotation.z + angle), 0.3f, EaseType.Linear));
	    }

		mCurrentComp.AddSequence(this.gameObject, null, 0).AddClip(Tween.OnUpdate(FadeOut, 0.3f, EaseType.EaseInOutQuad));

		TweenSequence seq2 = mCurrentComp.AddSequence(Butterfly, ResetButterfly, 0.3f);
		// Sets the butterfly to a uniform scale of 60 in zero time. ResetButterfly is this
		// sequence's callback.
		seq2.AddClip(Tween.ScaleTo(Vector3.one * 60, 0, EaseType.Linear));

		// A zero-length clip on this object whose 2.3 sequence leads to Play. This is what loops
		// the animation.
		mCurrentComp.AddSequence(this.gameObject, Play, 2.3f).AddClip(Tween.ScaleTo(Vector3.one, 0, EaseType.Linear));
		
		mCurrentComp.Play();
	}

	public void ResetButterfly() {
		var Anim = Butterfly.GetComponentInChildren<SkeletonAnimation>();
		Anim.AnimationName = "fly";
		// The name is set to a different value before "idle", so the final assignment always
		// differs from the one before it.
		Anim.AnimationName = "idle";
	}
}
