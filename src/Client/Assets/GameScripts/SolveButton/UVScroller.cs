using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls the texture of its object's material (an Image's or a renderer's) at a steady speed, for the moving sheen of
/// the solve button. Reset puts the texture back at its start.
/// </summary>
public class UVScroller : MonoBehaviour
{
	public Vector2 Speed;							// Texture widths scrolled a second.

	private Vector2 mOffset;
	private Material mMaterial;

	void Awake()
	{
		Image image = GetComponent<Image>();
		if (image != null)
		{
			mMaterial = image.material;
		}
		else
		{
			Renderer rend = GetComponent<Renderer>();
			if (rend != null)
			{
				mMaterial = rend.material;
			}
		}
	}

	void Update()
	{
		mOffset += Speed * Time.deltaTime;
		mOffset = new Vector2(Mathf.Repeat(mOffset.x, 1f), Mathf.Repeat(mOffset.y, 1f));
		Apply();
	}

	/// <summary>
	/// Puts the texture back at its start.
	/// </summary>
	public void Reset()
	{
		mOffset = Vector2.zero;
		Apply();
	}

	private void Apply()
	{
		if (mMaterial != null)
		{
			mMaterial.SetVector("_MainTex_ST", new Vector4(1f, 1f, mOffset.x, mOffset.y));
		}
	}
}
