/*
 * Sends a collected-objective effect from where it spawned to the objective's indicator position
 * from the level goals, then records the collection. Activate either tweens the object itself, as
 * a dip-and-rise flight or a random firefly wobble, or, when UseParticles is set, only marks it
 * active so LateUpdate steers each particle of an attached ParticleSystem toward the target.
 * ActivateSpine plays a Spine animation first and starts the sprite flight when that finishes.
 * Every path ends in ArrivalComplete, which destroys the object, tells the level goals and runs
 * the caller's callback.
 */
using UnityEngine;
using System;

public class ObjectiveCollectionHandler : MonoBehaviour {

	public enum Type{
		MatchEffect,
		GemReward
	}

	System.Action mEndFunc;
	System.Action mEndSpine;

	//spine
	public string Animation;
	public SkeletonAnimation Spine;


	public bool UseParticles;
	bool mInitialized;
	bool mActivated;
	bool mStarted;
	ParticleSystem mPartSystem;
	ParticleSystem.Particle[] mParticles;
	Vector3[] mCurrentParticleTarget;
	float[] mDelay;
	float[] mTargetSpeed;
	float[] mStartTime;
	Vector3 mFinalDest;
	float mKillTolerance = 0.02f;
	float mTargetAccel = 1.5f;
	float mRunningExtensionTotal;
	int mParticlesAlive;
	GameHudController mGHC;
	InventoryPillController mIPC;
	float mEffectStart;
	float mEffectDelay;
	int mTileSwellInterval;
	float mExtendTime;
	float mEffectLength;
	ObjectiveType mObjectiveType;
	Easing.Function mEasingFunc;

	// Use this for initialization
	void Start () {
		// Scales by the grid's x dimension; the sprite and firefly paths later replace this with
		// InnerGridScale.
		gameObject.transform.localScale = Vector3.one * Game.Instance.InnerGridDimensions.x;
	}

	public void Activate(ObjectiveType objType, System.Action endFunc=null){
		mEndFunc = endFunc;
		mObjectiveType = objType;
		// Under autoplay the collection is recorded at once, with no animation.
		if(Game.Instance.AutoPlayEngaged){
			ArrivalComplete();
			return;
		}
		mActivated = true;
		mFinalDest = Globals.Level.Goals.GetObjectiveIndicatorPosition (objType);
		// With particles nothing more happens here; LateUpdate takes over once mActivated is set.
		if(!UseParticles){
			if(mObjectiveType == ObjectiveType.FireFly){
				AnimateFireFly();
			}else{
				AnimateSprite();
			}
			return;
		}
	}

	public void ActivateSpine (ObjectiveType objType, System.Action endSpine = null, System.Action endCollect = null) {
		mActivated = true;
		mFinalDest = Globals.Level.Goals.GetObjectiveIndicatorPosition (objType);
		mEndFunc = endCollect;
		mObjectiveType = objType;
		mEndSpine = endSpine;

		AnimateSpine ();
	}


	/// <summary>
	/// Runs two sequences on the same object. The first drops 1.5 units over 0.25 s, then rises to
	/// the target's y and z while keeping the starting x. The second carries the horizontal change
	/// xDiff linearly over 1 s. Both sequences last 1 s. E.g. going from (2, 0) to (5, 8), the
	/// object dips to y -1.5 while it slides 3 units right.
	/// </summary>
	void AnimateSprite(){
		gameObject.transform.localScale = Game.Instance.InnerGridScale * Vector3.one;
		Vector3 origin = gameObject.transform.position + new Vector3(0f, -1.5f, 0f);
		Vector3 stepNum = new Vector3(gameObject.transform.position.x, mFinalDest.y, mFinalDest.z);
		TweenComp tweenNum = Tween.CreateComp("ObjectiveCollect");
		TweenSequence seqNum = tweenNum.AddSequence(gameObject);
		seqNum.AddClip(Tween.MoveTo(origin, 0.25f, EaseType.EaseOutQuad));
		seqNum.AddClip(Tween.MoveTo(stepNum, 0.75f, EaseType.EaseInQuad));
		float xDiff = mFinalDest.x - gameObject.transform.position.x;
		TweenSequence shiftSeq = tweenNum.AddSequence(gameObject);
		shiftSeq.AddClip (Tween.MoveTo (new Vector3 (xDiff, 0f, 0f), 1f, EaseType.Linear, 0f, true));
		tweenNum.OnComplete = ArrivalComplete;
		tweenNum.Play();
	}

	/// <summary>
	/// AnimationEndEvent is attached to the Spine state's Complete event, so the sprite flight
	/// starts when the animation finishes.
	/// </summary>
	void AnimateSpine(){
		Spine.AnimationName = Animation;
		Spine.state.Complete += AnimationEndEvent;
	}

	/// <summary>
	/// The vertical and horizontal sequences each add up to 2 × timeRand seconds, so they finish
	/// together after 1 to 3 s. The horizontal sways of +1, -2 and +1 times xRand cancel out and
	/// leave xDiff, and xSign makes the first sway head toward the target.
	/// </summary>
	void AnimateFireFly(){
		float xDiff = mFinalDest.x - gameObject.transform.position.x;
		float yDiff = mFinalDest.y - gameObject.transform.position.y;
		float xSign = xDiff > 0f ? 1f : -1f;
		float yRand = UnityEngine.Random.Range (0.3f, 1.5f);
		float xRand = UnityEngine.Random.Range (0.3f, 1.5f) * xSign;
		float timeRand = UnityEngine.Random.Range (0.5f, 1.5f);
		gameObject.transform.localScale = Game.Instance.InnerGridScale * Vector3.one;
		Vector3 stepNum = new Vector3(gameObject.transform.position.x, mFinalDest.y, mFinalDest.z);
		TweenComp tweenNum = Tween.CreateComp("FireFlyCollect");
		TweenSequence vUp = tweenNum.AddSequence(gameObject);
		vUp.AddClip(Tween.MoveTo(new Vector3(0f, 1f * yRand, 0f), 0.2f * timeRand, EaseType.EaseOutQuad, 0f, true));
		vUp.AddClip(Tween.MoveTo(new Vector3(0f, -2f * yRand, 0f), 0.4f * timeRand, EaseType.EaseInOutQuad, 0f, true));
		vUp.AddClip(Tween.MoveTo(new Vector3(0f, 2f * yRand, 0f), 0.4f * timeRand, EaseType.EaseInOutQuad, 0f, true));
		vUp.AddClip(Tween.MoveTo(new Vector3(0f, -2f * yRand, 0f), 0.4f * timeRand, EaseType.EaseInOutQuad, 0f, true));
		vUp.AddClip(Tween.MoveTo(new Vector3(0f, yDiff, 0f), 0.6f * timeRand, EaseType.EaseInQuad, 0f, true));
		TweenSequence hShift = tweenNum.AddSequence(gameObject);
		hShift.AddClip(Tween.MoveTo(new Vector3(1f * xRand, 0f, 0f), 0.4f * timeRand, EaseType.EaseInOutQuad, 0f, true));
		hShift.AddClip(Tween.MoveTo(new Vector3(-2f * xRand, 0f, 0f), 0.8f * timeRand, EaseType.EaseInOutQuad, 0f, true));
		hShift.AddClip(Tween.MoveTo(new Vector3(1f * xRand, 0f, 0f), 0.2f * timeRand, EaseType.EaseInQuad, 0f, true));
		hShift.AddClip(Tween.MoveTo(new Vector3(xDiff, 0f, 0f), 0.6f * timeRand, EaseType.EaseOutQuad, 0f, true));
		tweenNum.OnComplete = ArrivalComplete;
		tweenNum.Play();
	}

	/// <summary>
	/// Starts the sprite flight before calling mEndSpine; the collect callback runs later, from
	/// ArrivalComplete.
	/// </summary>
	public void AnimationEndEvent(Spine.AnimationState state, int trackIndex, int loopCount){
	

		AnimateSprite ();
		if (mEndSpine != null) {
			mEndSpine ();
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so the goal update and the callback after it
	/// still run.
	/// </summary>
	void ArrivalComplete(){
		Destroy(gameObject);
		Game.Instance.CurrentLevel.Goals.ObjectiveCollected(mObjectiveType);
		if(mEndFunc != null){
			mEndFunc();
		}
	}

	/// <summary>
	/// Runs after the particle system's own update each frame. Particle positions are treated as
	/// offsets from this object, which is why its position is added before the comparison with
	/// mFinalDest.
	/// </summary>
	void LateUpdate () {
		if(!UseParticles){
			return;
		}
       if (!mActivated) {
            return;
        }

		if(!mInitialized){
			InitializeIfNeeded();
		}

		mParticlesAlive = mPartSystem.GetParticles(mParticles);

		// mStarted is set only once a particle has been seen, so a system that has not emitted yet
		// does not finish early.
		if(mParticlesAlive == 0 && mStarted){
			ArrivalComplete();
			return;
		}

		mRunningExtensionTotal += Time.deltaTime;
		Vector3 dir = (mFinalDest - gameObject.transform.position).normalized;
		float mag = (mFinalDest - gameObject.transform.position).magnitude;
		for (int i = 0; i < mParticlesAlive; ++i)
		{
			mStarted = true;
			// Adding deltaTime to lifetime each frame keeps a particle from expiring for
			// mExtendTime + its delay + 0.45 s, e.g. 1.55 s with a 0.1 delay.
			if (mRunningExtensionTotal < mExtendTime + mDelay[i] + 0.45f) {
				mParticles[i].lifetime += Time.deltaTime;
			}
			// Each target starts at the zero vector and starts moving toward the destination 0.1 s
			// before its particle is pulled. Its per-frame step grows by mTargetAccel × deltaTime
			// every frame.
			if (Time.time > (mEffectStart - 0.1f) + mDelay [i]) {
				mTargetSpeed [i] += mTargetAccel * Time.deltaTime;
				
				mCurrentParticleTarget [i] += dir * mTargetSpeed[i];
			}
			// Velocity is pulled toward the target by the gap times 30 × deltaTime.
			if (Time.time > mEffectStart + mDelay [i]) {
				mParticles [i].velocity += (mCurrentParticleTarget [i] - mParticles [i].position) * 30 * Time.deltaTime;
			}
			// Below a speed of 0.2 / mKillTolerance (20 with 0.01) the arrival radius is a flat
			// 0.2; faster particles get speed × mKillTolerance, e.g. 0.5 at speed 50.
			float killTolerance = mParticles [i].velocity.magnitude < 0.2f / mKillTolerance ? 0.2f : mParticles [i].velocity.magnitude * mKillTolerance;
			// A particle also dies once its offset is longer than this object's distance to the
			// target, which removes particles that overshoot.
			if (((mParticles[i].position + gameObject.transform.position) -  mFinalDest).magnitude < killTolerance || mParticles[i].position.magnitude > mag) {

				// A negative lifetime makes the system drop the particle. Every sixth removal
				// reports ObjectiveParticleArrived and resets the counter.
				mParticles[i].lifetime = -1f;
				mTileSwellInterval ++;
				if (mTileSwellInterval > 5) {
					Game.Instance.CurrentLevel.Goals.ObjectiveParticleArrived (mObjectiveType);
					mTileSwellInterval = 0;
				}
				continue;
			}
		}

		// Writes back only the first mParticlesAlive entries that GetParticles filled.
		mPartSystem.SetParticles(mParticles, mParticlesAlive);

	}

/// <summary>
/// mInitialized is set first, so LateUpdate calls this only once. The arrays are sized to
/// maxParticles when missing or smaller than the current particle count, and they are indexed by
/// particle slot.
/// </summary>
void InitializeIfNeeded() {
		mInitialized = true;
		if (mPartSystem == null) {
			mPartSystem = GetComponent<ParticleSystem>();
		}
		
		if (mPartSystem == null) {
			return;
		}
		
		if (mParticles == null || mParticles.Length < mPartSystem.particleCount) {
			mParticles = new ParticleSystem.Particle[mPartSystem.maxParticles];
			mCurrentParticleTarget  = new Vector3[mPartSystem.maxParticles];
			mDelay = new float[mPartSystem.maxParticles];
			mTargetSpeed = new float[mPartSystem.maxParticles];
			mStartTime = new float[mPartSystem.maxParticles];
		}
		InitializeMatchEffect ();
	}

	/// <summary>
	/// Overrides the field defaults for kill tolerance and acceleration and starts the effect 0.35
	/// s from now. Each slot gets a random delay of 0 to 0.25 s, which staggers when particles
	/// start moving.
	/// </summary>
	void InitializeMatchEffect () {
		mEffectDelay = 0.35f;
		mEffectStart = Time.time + mEffectDelay;
		mKillTolerance = 0.01f;
		mTargetAccel = 1f;
		mExtendTime = 1f;
		for(int i = 0; i < mDelay.Length; i++){
			mDelay[i] = UnityEngine.Random.Range(0f, 0.25f);
		}
	}

}
