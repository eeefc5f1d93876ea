/*
 * Each frame, and also in the editor outside play mode, writes the RectTransform's aspect ratio
 * into the Image material's _ScaleRatio and copies the default material's render queue. Without an
 * Image or RectTransform, Update does nothing.
 */
using UnityEngine;

using UnityEngine.UI;

[ExecuteInEditMode]
public class CircleMask : MonoBehaviour
{
	Vector2 mRatio;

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

		mRatio = new Vector2();
	}
	
	// Update is called once per frame
	void Update()
	{
		// The shorter side is 1 and the longer side is its ratio to it, so 200 by 100 gives (2, 1)
		// and 100 by 200 gives (1, 2).
		if(mTransform != null && mMat != null)
		{
			// Update ratio
			if (mTransform.sizeDelta.y > mTransform.sizeDelta.x)
			{
				mRatio.x = 1;
				mRatio.y = mTransform.sizeDelta.y / mTransform.sizeDelta.x;
			}
			else
			{
				mRatio.x = mTransform.sizeDelta.x / mTransform.sizeDelta.y;
				mRatio.y = 1;
			}

			mMat.SetVector("_ScaleRatio", mRatio);
			mMat.renderQueue = mDefaultMat.renderQueue;
		}
	}
}
