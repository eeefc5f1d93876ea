using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;

/// <summary>
/// This class takes a prefab with a skeleton animation and holds data needed for the manager to return it to the pool - gameObject, skeleton, anim name, loop
/// </summary>
public class SpineAnim
{
	#region Private Vars
	
	private GameObject mGameObject;
	private SkeletonAnimation mSkeletonAnimation;
	private string mName;
	
	private string mDefaultAnimation;
	private System.Action mEndAction;
	private Dictionary<string, System.Action> mEventActions = new Dictionary<string, System.Action>();
	
	private float mOriginalScale = 1.0f;
	#endregion
	
	public SpineAnim(GameObject obj)
	{
		//grab stuff
		mGameObject = obj;
		
		// GetComponentInChildren also checks obj itself.
		mSkeletonAnimation = obj.GetComponentInChildren<SkeletonAnimation>();
		if(mSkeletonAnimation == null)
		{
			Logger.Log ("Error - problem creating new Spine Anim", 3, LogTag.Default);
			// On this path mName, the default animation and the event hook all stay unset.
			return;
		}
		
		mName = obj.name;
		
		mDefaultAnimation = mSkeletonAnimation.AnimationName;
		
		mOriginalScale = obj.transform.localScale.x;
		
		// Subscribed once per object and kept across pool reuse.
		mSkeletonAnimation.state.Event += new Spine.AnimationState.EventDelegate (AnimationActionEvent);
	}
	
	#region Public Getters
	
	public bool Live
	{
		get;
		set;
	}
	
	public string Name
	{
		get { return mName; }
	}
	
	public GameObject GameObj
	{
		get { return mGameObject; }
	}
	#endregion
	
	//sets the parent object for this spine anim
	public void ParentToObject(Transform parent)
	{
		mGameObject.transform.SetParent (parent, false);
		mGameObject.transform.localPosition = Vector3.zero;
	}
	
	//plays an animation by name and calls the end action when its finished
	public void PlayAnimation(string name, bool loop = false, System.Action endAction = null)
	{
		mEndAction = endAction;
		// Removed first so repeated PlayAnimation calls never stack completion handlers.
		mSkeletonAnimation.state.Complete -= AnimationEndEvent;
		
		mSkeletonAnimation.loop = loop;
		mSkeletonAnimation.timeScale = 1.0f;
		mSkeletonAnimation.AnimationName = name;
		
		if(mEndAction != null)
		{
			mSkeletonAnimation.state.Complete += new Spine.AnimationState.CompleteDelegate(AnimationEndEvent);
		}
	}

	public void SetAnimationTime(float time)
	{
		mSkeletonAnimation.SetTime (time);
	}
	
	//sets the animation update speed
	public void SetSpeed(float f)
	{
		mSkeletonAnimation.timeScale = f;
	}

	//sets an action to happen when the event is fired in the animation state
	public void ActionOnEvent(string eventName, System.Action action)
	{
		// Only one action is kept per event name; a later call replaces it.
		if(mEventActions.ContainsKey(eventName))
			mEventActions[eventName] = action;
		else
			mEventActions.Add (eventName, action);
	}

	//event called when the animation state event is called
	public void AnimationActionEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// Events without a registered action are ignored. Registered actions are not cleared by
		// Reset, so they survive pooling.
		if(mEventActions.ContainsKey(e.Data.name))
		{
			mEventActions[e.Data.name].Invoke();
		}
	}
	
	//called when the current animation finishes
	public void AnimationEndEvent(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		Logger.Log ("Animation Ended", 0, LogTag.Default);
		// The handler removes itself, so for a looping animation endAction fires only on the first
		// completion.
		mSkeletonAnimation.state.Complete -= AnimationEndEvent;
		if(mEndAction != null)
		{
			mEndAction();
		}
	}
	
	//sets if the animation loops
	public void Loop(bool b)
	{
		mSkeletonAnimation.loop = b;
	}
	
	//resets the animation back to the first animation
	public void Reset()
	{
		// Only the skeleton and animation name are restored; end and event actions are kept.
		mSkeletonAnimation.Reset();
		mSkeletonAnimation.AnimationName = mDefaultAnimation;
	}
	
	//sets the depth of the animation
	public void SetDepth(int depth)
	{
		// Only the first Renderer found is changed.
		Renderer r = mGameObject.GetComponentInChildren<Renderer>();
		r.sortingOrder = depth;
	}
	
	//sets a layer for the animation object - must be called if you want cameras to render the object
	public void SetLayer(int layer)
	{
		SetLayerRecursively (GameObj,layer);
	}
	public void SetLayerRecursively(GameObject obj, int layer)
	{
		obj.layer = layer;
		foreach(Transform child in obj.transform)
		{
			SetLayerRecursively (child.gameObject, layer);
		}
	}
	
	//gets the depth of the animation
	public int  GetDepth ()
	{
		Renderer r = mGameObject.GetComponentInChildren<Renderer>();
		return r.sortingOrder;
	}
	
	//enables a set of slots only
	public void EnableSlots(List<string> slotNames)
	{
		for(int i = 0; i < mSkeletonAnimation.Skeleton.Slots.Count; i++)
		{
			// Slots are matched by their string form against slotNames; unmatched slots get both
			// visible off and alpha 0.
			string s = mSkeletonAnimation.Skeleton.Slots[i].ToString();
			if(slotNames.Contains(s))
			{
				mSkeletonAnimation.Skeleton.Slots[i].visible = true;
				mSkeletonAnimation.Skeleton.Slots[i].a = 1.0f;
			}
			else
			{
				mSkeletonAnimation.Skeleton.Slots[i].visible = false;
				mSkeletonAnimation.Skeleton.Slots[i].a = 0.0f;
			}
		}
	}
}
