/*
 * Shows a lock marker over the GameTile on this object while the tile is locked or trapped,
 * toggling it every frame.
 */
using UnityEngine;

public class TileLockIndicator : MonoBehaviour
{
	#region Members
	public GameObject mLock = null;
	public GameTile tile = null;
	#endregion Members

	#region Methods
	// Use this for initialization
	void Start ()
	{
		tile = gameObject.GetComponent<GameTile>();

		if ( tile == null )
		{
			return;
		}

		mLock = ResourceManager.Create("TileLock");
		// The parent is set while keeping world position, then local position and scale are
		// overwritten, so the marker sits centered on the tile at half its scale.
		mLock.transform.SetParent(tile.gameObject.transform, true);
		mLock.transform.localPosition = Vector3.zero;
		mLock.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		mLock.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		if ( tile.Locked || tile.Trapped )
		{
			mLock.SetActive(true);
		}
		else
		{
			mLock.SetActive(false);
		}
	}
	#endregion Methods
}
