/*
 * Each frame, and in the editor too, writes the rect's center offset and inverse size into the
 * Image material's _TransformPos, and copies the default material's render queue.
 */
using UnityEngine;

using UnityEngine.UI;

[ExecuteInEditMode]
public class RadialGradient9Slice : MonoBehaviour
{
	Material mMat;
	Material mDefaultMat;
	RectTransform mTransform;


	// Use this for initialization
	void Start()
	{
        Image img = GetComponent<Image>();
		if(img != null)
		{
			mMat = img.material;
			mDefaultMat = img.defaultMaterial;
		}

		mTransform = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update()
	{
		if(mTransform != null && mMat != null)
		{
			// x and y negate the worldToLocal translation plus the pivot's offset from center,
			// which is zero at pivot 0.5. z and w are 1 over width and height, so a 200-wide rect
			// gives 0.005.
			mMat.SetVector("_TransformPos", new Vector4(
				-1 * (mTransform.worldToLocalMatrix.m03 + (mTransform.pivot.x - 0.5f) * mTransform.sizeDelta.x),
				-1 * (mTransform.worldToLocalMatrix.m13 + (mTransform.pivot.y - 0.5f) * mTransform.sizeDelta.y),
				1 / mTransform.sizeDelta.x, 
				1 / mTransform.sizeDelta.y));
			

			mMat.renderQueue = mDefaultMat.renderQueue;
		}
	}
}
