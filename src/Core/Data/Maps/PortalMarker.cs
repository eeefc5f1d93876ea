/*
 * A portal marker on the map that jumps to a neighbouring chapter. Initialize picks the target
 * chapter from the parity of the point's id. It then preloads that chapter's thumbnail and puts it
 * on the sphere's material, falling back to the BlueBeam sprite if validation fails. Each frame
 * the container faces the map camera, and the sphere turns with its horizontal offset from the
 * camera. FocusSelect shows a coming-soon dialog when the target is past the last chapter, and
 * otherwise transitions the map to that chapter.
 */
using UnityEngine;

public class PortalMarker : BaseMapMarker
{
	public GameObject LookAtContainer;
	public GameObject Sphere;

	public PowerButtonHighlight Effects; 
	private int mJumpChapter;

	void Start ()
	{
		
	}

	void Update ()
	{
		if (Game.Instance.CurrentMapManager != null) {
			var camera = Game.Instance.CurrentMapManager.MapCamera.gameObject.transform.position;
			LookAtContainer.transform.LookAt (camera);

			// World-space x offset from the camera, turned into yaw at 30 degrees per unit; an
			// offset of 2 gives 60 degrees, so the sphere appears to rotate as the camera pans.
			var xDelta = gameObject.transform.position.x - camera.x;

			Sphere.transform.localEulerAngles = new Vector3 (0f, xDelta * 30f, 0f);
		}		
	}

	public override void Initialize (ProgressPoint data, int areaOrder, float percent)
	{
		base.Initialize (data, areaOrder, percent);
		MarkerType = MapMarkerType.Portal;
		var mesh = Sphere.GetComponent<MeshRenderer> ();

		int area = Game.Instance.CurrentArea;

		// Even ids lead back one chapter and odd ids lead forward one; with CurrentArea 3, id 4
		// targets 2 and id 5 targets 4.
		if (data.Id % 2 == 0) {
			mJumpChapter = area - 1;
		} else {
			mJumpChapter = area + 1;
		}

		// The file number is one above mJumpChapter, so a target of chapter 2 loads
		// AreaThumb_3.png.
		string imageName = "AreaThumb_" + (mJumpChapter + 1) + ".png";
		// The lambda captures imageName so that OnLoad reads the same key back from the preloaded
		// cache.
		AssetBundleManager.Instance.PreLoadAsset (imageName, () => {
			OnLoad (imageName);
		}, OnFailValidate);	

        mVisible = true;

	    // Scale is relative to a base of 0.4, so a marker at local x scale 0.4 passes 1 and one at
	    // 0.8 passes 2.
	    var scale = gameObject.transform.localScale.x / 0.4f;
        Effects.UpdateScale(scale);

        SetInitialized();
	}

	public void OnFailValidate ()
	{
		// The callbacks run after the asynchronous preload, and Unity's overloaded null check also
		// treats a destroyed sphere as null.
		if (Sphere == null) {
			return;
		}
		
		var sprite = ResourceManager.GetSprite ("BlueBeam");
		var mesh = Sphere.GetComponent<MeshRenderer> ();
		if (sprite != null && mesh != null && mesh.material != null) {
			mesh.material.mainTexture = sprite.texture;
		}			
	}

	public void OnLoad (string imageName)
	{
		if (Sphere == null) {
			return;
		}		
		
		// The sprite comes from the cache that PreLoadAsset filled under the same name.
		var sprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite> (imageName);
		var mesh = Sphere.GetComponent<MeshRenderer> ();
		if (sprite != null && mesh != null && mesh.material != null) {
			mesh.material.mainTexture = sprite.texture;
		}
	}

	/************ State Machine *************/

	public override void EnterLocked ()
	{
            
	}

	public override void EnterLockedThemed ()
	{
            
	}


	public override void EnterActive ()
	{
		
	}

	public override void EnterCompleted ()
	{
            
	}

	public override void EnterInitialized ()
	{
            
	}

	public override void LeaveLocked ()
	{
            
	}

	public override void LeaveLockedThemed ()
	{
            
	}
	
	public override void LeaveActive ()
	{
            
	}

	public override void LeaveCompleted ()
	{
            
	}

	public override void LeaveInitialized ()
	{
            
	}

	public override void HideShowcase (float delay)
	{
	}
	
	public override void ShowShowcase (float delay)
	{
	}


    public override void FocusSelect ()
    {
        // Only targets above LastChapter get the dialog; every other value transitions the map.
        if (mJumpChapter > Game.Instance.LastChapter) {
            var dialog = (GenericDialogController)DialogManager.Instance.Show("GenericDialog");
            dialog.SetData("More Levels Coming Soon!", null);
        } else {
            Game.Instance.TransitionToMap(true, mJumpChapter);
        }	
    }
}
