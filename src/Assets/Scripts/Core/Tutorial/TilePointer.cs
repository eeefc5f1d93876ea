using UnityEngine;

/// <summary>
/// The tutorial's pointing hand: it taps a point (from below when the point is near the top of the screen) or swipes
/// from one board square to another, over and over.
/// </summary>
public class TilePointer : MonoBehaviour
{
	public SpriteRenderer Hand;

	private const float kSwipeTime = 1.0f;

	private bool mSwipe;
	private Vector3 mFrom;
	private Vector3 mTo;
	private float mTime;

	/// <summary>
	/// Points at a world position; flipped, the hand comes from below.
	/// </summary>
	public void Initialize(Vector3 pos, bool flip)
	{
		mSwipe = false;
		mTime = 0f;
		gameObject.transform.position = pos;
		Hand.flipY = flip;
	}

	/// <summary>
	/// Swipes from one board index to another.
	/// </summary>
	public void Initialize(int from, int to)
	{
		mSwipe = true;
		mTime = 0f;
		mFrom = Globals.Grid.GetPositionOf(from);
		mTo = Globals.Grid.GetPositionOf(to);
		gameObject.transform.position = mFrom;
		Hand.flipY = false;
	}

	/// <summary>
	/// Puts the pointer and everything under it on a layer (the camera that draws it).
	/// </summary>
	public void SetLayer(int layer)
	{
		Transform[] all = GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < all.Length; i++)
		{
			all[i].gameObject.layer = layer;
		}
	}

	void Update()
	{
		if (!mSwipe)
		{
			return;
		}
		mTime += Time.deltaTime;
		float t = Mathf.Repeat(mTime, kSwipeTime) / kSwipeTime;
		gameObject.transform.position = Vector3.Lerp(mFrom, mTo, t);
	}
}
