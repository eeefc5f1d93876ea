using UnityEngine;

/// <summary>
/// The chapter portal shown over a chapter segment of the menu map: its sphere shows the thumbnail of the chapter it
/// leads to ("AreaThumb_N.png" from the asset bundles, else the blue beam), as the map's PortalMarker does.
/// </summary>
public class UIPortalPrefab : MonoBehaviour
{
	public GameObject Sphere;

	public void Initialize(int chapter)
	{
		string imageName = "AreaThumb_" + (chapter + 1) + ".png";
		AssetBundleManager.Instance.PreLoadAsset(imageName, () => {
			SetTexture(AssetBundleManager.Instance.GetPreloadedAsset<Sprite>(imageName));
		}, () => {
			SetTexture(ResourceManager.GetSprite("BlueBeam"));
		});
	}

	private void SetTexture(Sprite sprite)
	{
		if (Sphere == null)
		{
			return;
		}

		MeshRenderer mesh = Sphere.GetComponent<MeshRenderer>();
		if (sprite != null && mesh != null && mesh.material != null)
		{
			mesh.material.mainTexture = sprite.texture;
		}
	}
}
