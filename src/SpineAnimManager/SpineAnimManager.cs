using UnityEngine;
using System.Collections.Generic;

/*
 * 		Manages creating and recycling spine anim objects
 * 		spine anim prefabs are loaded from Resources/spine/prefabs or from preloaded asset bundles
 * 
 * 		How it WORKS:
 * 			we create a pool of spine objects by name
 * 			when we request a spine object it checks if there are any of that type in the pool
 * 			if not it creates a new one
 * 			when we done we return it to the pool
 * 
 * 
 	TO ADD A NEW SPINE OBJECT TO THE GAME DO THIS STUFF
 	
	make your prefabs
		-prefabs need to be saved with the same name as spine.json
		-prefabs must have a child gameobject with skeleton animation attached

	code
		//call this once at startup to init the spine manager
		SpineAnimManager.Instance.Initialize();
		
		//to get a spine anim do this
		SpineAnim anim = SpineAnimManager.Instance.GetSpineAnim("TestSpine");
		anim.ParentToObject(parent transform);
		anim.Live = true;
		anim.PlayAnimation("Name", true);
		... whatever you need to do with it
		
		//to return an active spine anim to the pool do this
		SpineAnimManager.Instance.ReturnSpineAnim (anim);
 * 
 * */

public class SpineAnimManager
{
	private static SpineAnimManager s_Instance;
	
	//dictionary of spine anim lists for each type
	private Dictionary<string, List<SpineAnim>> mSpineAnims;
	
	//hold all the objects in a parent so there isnt clutter in the game
	private GameObject mParentObject;
	
	public static SpineAnimManager Instance
	{
		get
		{ 
			if (s_Instance == null) {
				s_Instance = new SpineAnimManager();
			}
			return s_Instance;
		}
	}
	
	public void Initialize()
	{
		// Must run before GetSpineAnim; calling it again discards the pool and leaves the old
		// parent object in the scene.
		mParentObject = new GameObject("SpineAnimObjects");
		mSpineAnims = new Dictionary<string, List<SpineAnim>>();
	}

	//gets a new spine anim by name
	public SpineAnim GetSpineAnim(string name, Transform parent = null,  bool fromAssets = false)
	{
		//didnt specify a name so return nothing
		if(string.IsNullOrEmpty(name))
		{
			return null;
		}
		//just return the parent object if the parent is not set
		if(parent == null)
		{
			parent = mParentObject.transform;
		}

		//if we dont have the list with names then we have to create a new list to hold the anim
		if(!mSpineAnims.ContainsKey(name))
		{
			mSpineAnims.Add (name, new List<SpineAnim>());
		}
		
		//find the list and check if there are any recycled fab for that type
		List<SpineAnim> l = mSpineAnims[name];
		if(l.Count > 0)
		{
			//await use
			SpineAnim spinAnim = l[l.Count - 1];
			l.RemoveAt(l.Count - 1);
			
			spinAnim.GameObj.SetActive(true);
			spinAnim.Live = true;
			spinAnim.GameObj.transform.SetParent(parent, false);
			// Reset restores the default animation; the caller must call PlayAnimation for
			// anything else.
			spinAnim.Reset();
			return spinAnim;
		}
		
		//there were no free fab in this list so lets make a ne w one
		GameObject fab = null;

		if(fromAssets)
		{
			// fromAssets affects only new instances; pooled ones are reused whatever their source.
			fab = AssetBundleManager.Instance.GetPreloadedAsset<GameObject>(name);
		}
		else
		{
			fab = Resources.Load<GameObject>("spine/prefabs/" + name);
		}

		if(fab != null)
		{
			GameObject newObj = GameObject.Instantiate(fab) as GameObject;
			// Naming it by the key makes SpineAnim.Name match the pool key ReturnSpineAnim uses,
			// instead of "(Clone)".
			newObj.name = name;
			SpineAnim anim = new SpineAnim(newObj);
			anim.GameObj.SetActive(true);
			anim.Live = true;
			anim.GameObj.transform.SetParent(parent, false);
			return anim;
		}
		
		//couldnt find a fab so return nothing
		return null;
	}

	//recycles a spine anim
	public void ReturnSpineAnim(SpineAnim anim)
	{
		anim.GameObj.SetActive(false);
		anim.Live = false;
		anim.ParentToObject (mParentObject.transform);
		// Each list is created by GetSpineAnim, so a SpineAnim obtained there always has a key.
		// Returning the same anim twice adds it twice.
		mSpineAnims[anim.Name].Add (anim);
	}
}
