using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of a prefab, made up front under the ResourceManager's pool object.  GetItem hands out a free copy
/// (making another when all are in use) and FreeItem takes it back; a free copy is inactive.  Every copy carries the
/// pool's name, by which the ResourceManager finds the pool again when the copy is destroyed.
/// </summary>
public class Pool
{
	private GameObject mPrefab;									// The prefab the copies are made from.
	private string mName;										// The name of the pool and of its copies.
	private List<GameObject> mPooledObjects = new List<GameObject>();	// Every copy.
	private List<bool> mAvailable = new List<bool>();			// Whether each copy is free.

	/// <summary>
	/// The name of the pool.
	/// </summary>
	public string Name
	{
		get { return mName; }
	}

	/// <summary>
	/// Every copy, in use or free.
	/// </summary>
	public List<GameObject> PooledObjects
	{
		get { return mPooledObjects; }
	}

	/// <summary>
	/// How many copies the pool holds.
	/// </summary>
	public int PoolSize
	{
		get { return mPooledObjects.Count; }
	}

	/// <summary>
	/// Makes a pool of copies of a prefab.
	/// </summary>
	/// <param name="prefab">The prefab.</param>
	/// <param name="name">The name of the pool and of its copies.</param>
	/// <param name="size">How many copies to make.</param>
	public Pool(GameObject prefab, string name, int size)
	{
		mPrefab = prefab;
		mName = name;

		for (int i = 0; i < size; ++i)
		{
			AddItem();
		}
	}

	/// <summary>
	/// Hands out a free copy, active; makes another if every copy is in use.
	/// </summary>
	public GameObject GetItem()
	{
		int index = mAvailable.IndexOf(true);
		if (index < 0)
		{
			index = AddItem();
		}

		mAvailable[index] = false;
		mPooledObjects[index].SetActive(true);
		return mPooledObjects[index];
	}

	/// <summary>
	/// Takes a copy back: it goes inactive under the pool object.
	/// </summary>
	public void FreeItem(GameObject go)
	{
		int index = mPooledObjects.IndexOf(go);
		if (index < 0)
		{
			return;
		}

		go.SetActive(false);
		go.transform.SetParent(ResourceManager.Instance.ResourcePool == null ? null : ResourceManager.Instance.ResourcePool.transform, false);
		mAvailable[index] = true;
	}

	/// <summary>
	/// Whether the copy at an index is free.
	/// </summary>
	public bool IsAvailable(int index)
	{
		return mAvailable[index];
	}

	/// <summary>
	/// Destroys every copy.
	/// </summary>
	public void ClearPool()
	{
		for (int i = 0; i < mPooledObjects.Count; ++i)
		{
			if (mPooledObjects[i] != null)
			{
				Object.Destroy(mPooledObjects[i]);
			}
		}
		mPooledObjects.Clear();
		mAvailable.Clear();
	}

	private int AddItem()
	{
		GameObject go = Object.Instantiate(mPrefab) as GameObject;
		go.name = mName;
		if (ResourceManager.Instance.ResourcePool != null)
		{
			go.transform.SetParent(ResourceManager.Instance.ResourcePool.transform, false);
		}
		go.SetActive(false);

		mPooledObjects.Add(go);
		mAvailable.Add(true);
		return mPooledObjects.Count - 1;
	}
}
