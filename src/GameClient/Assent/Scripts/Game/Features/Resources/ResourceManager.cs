/*
 * Caches prefabs, sprites and materials by name, loading them with Resources.Load from
 * Game/Objects, Game/Sprites and Game/Materials. Parse reads the ResourcesData table, loads the
 * default fallbacks and loads area 0. LoadArea keeps each listed prefab and sprite only while the
 * area falls within its FromArea–ToArea range; materials are only ever added. Prefabs flagged for
 * pooling get a Pool under the same name, and Create and Destroy route through that pool when one
 * exists. Otherwise they instantiate or destroy directly, with name-based loads or defaults as
 * fallbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceManager
{
    private static ResourceManager _instance;
    /// <summary>
    /// Created on first access. The static Create, Destroy, GetMaterial and PrintLoadedResources
    /// read _instance directly, so Instance must be touched before they are called.
    /// </summary>
    public static ResourceManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new ResourceManager();

            return _instance;
        }
    }

    public GameObject ResourcePool;
    public bool initialized = false;

    /// <summary>
    /// These fallbacks stay null until LoadDefaults runs from Parse.
    /// </summary>
    private GameObject mDefaultObject = null;
    private Sprite mDefaultSprite = null;
    private Material mDefaultMaterial = null;

    // Dictionaries
    private Dictionary<string, GameObject> mPrefabs = new Dictionary<string, GameObject>();
    private Dictionary<string, Sprite> mSprites = new Dictionary<string, Sprite>();
	private Dictionary<string, Material> mMaterials = new Dictionary<string, Material>();
	/// <summary>
	/// Keyed by the same resource names as mPrefabs; a pool exists only for a prefab that is
	/// cached.
	/// </summary>
	private Dictionary<string, Pool> mPools = new Dictionary<string, Pool>();

	private ResourcesData mData = null;

    public void Initialize()
    {
        ResourcePool = new GameObject("ResourcePool");
        SceneManager.Instance.MoveToScene(ResourcePool, "Game");

        initialized = true;
    }

    public void Parse()
    {
       	// If mData is null, the area loaders return early and only the defaults and name-based
       	// loads work.
       	mData = DataManager.Instance.GetFromResources<ResourcesData>(DataType.GameResources);

        LoadDefaults();
        LoadArea(0);
    }

    public List<GameObject> GetAllPooledObjects(string name)
    {
        // Throws when no pool exists under the name.
        return mPools[name].PooledObjects;
    }

    /// <summary>
    /// Loads in the resources for a designated area if they were designated to be loaded in the area pak.
    /// </summary>
    /// <param name="area">The area for which to load in the resources.</param>
    public bool LoadArea(int area)
    {
		Logger.Log("Loading Resources for Area " + area, LogLevel.Info, LogTag.Default);

		LoadObjectsInArea(area);
		LoadSpritesInArea(area);
		LoadMaterialsInArea(area);

        return true;
    }

	private bool LoadMaterialsInArea(int area)
	{
		if (mData == null)
			return true;

		// Materials in range are added, but out-of-range materials are never removed.
		foreach (ResourceData d in mData.mMaterials.Values)
		{
			if (area >= d.FromArea && area <= d.ToArea)
			{
				if (!mMaterials.ContainsKey(d.Name))
				{
					LoadResource(ResourceType.MaterialResource, d);
				}
			}
		}

		return true;
	}

	private bool LoadSpritesInArea(int area)
    {
        if (mData == null)
            return true;

		// The first pass drops cached sprites outside the area and the second loads missing ones.
		// For example, a sprite with FromArea 1 and ToArea 3 is loaded for area 2 and dropped for
		// area 4. Dropping only removes the cached reference.
		List<string> UnloadList = new List<string>();
		foreach (ResourceData d in mData.mSprites.Values)
		{
			if (mSprites.ContainsKey(d.Name))
			{
				if (area < d.FromArea || area > d.ToArea)
				{
					UnloadList.Add(d.Name);
				}
			}
		}

		for (int i = 0; i < UnloadList.Count; ++i)
		{
			mSprites.Remove(UnloadList[i]);
		}

		foreach (ResourceData d in mData.mSprites.Values)
        {
			if (area >= d.FromArea && area <= d.ToArea)
			{
				if (!mSprites.ContainsKey(d.Name))
				{
					LoadResource(ResourceType.SpriteResource, d);
				}
			}
        }

        return true;
    }

    private bool LoadObjectsInArea(int area)
    {
        if (mData == null)
            return true;

		List<string> unloadList = new List<string>();
		foreach (ResourceData d in mData.mObjects.Values)
		{
			if (mPrefabs.ContainsKey(d.Name))
			{
				if (area < d.FromArea || area > d.ToArea)
				{
					unloadList.Add(d.Name);
				}
			}
		}

		for (int i = 0; i < unloadList.Count; ++i)
		{
			// The pool is cleared and removed along with the prefab, so Create stops handing out
			// pooled instances of a prefab that is no longer loaded.
			mPrefabs.Remove(unloadList[i]);
			if (mPools.ContainsKey(unloadList[i]))
			{
				mPools[unloadList[i]].ClearPool();
			}

			mPools.Remove(unloadList[i]);
		}

		foreach (ResourceData d in mData.mObjects.Values)
		{
			if (area >= d.FromArea && area <= d.ToArea)
			{
				if (!mPrefabs.ContainsKey(d.Name))
				{
					LoadResource(ResourceType.PrefabResource, d);
				}
			}
		}



        return true;
    }

    /// <summary>
    /// Loads in all of the resources (overrides the pak load).
    /// </summary>
    public bool LoadAll()
    {
		// Ignores the area ranges and requires Parse to have set mData, because it is used here
		// without a null check.
		foreach (ResourceData d in mData.mObjects.Values)
		{
			if (!mPrefabs.ContainsKey(d.Name))
			{
				LoadResource(ResourceType.PrefabResource, d);
			}
		}

		foreach (ResourceData d in mData.mSprites.Values)
		{
			if (!mSprites.ContainsKey(d.Name))
			{
				LoadResource(ResourceType.SpriteResource, d);
			}
		}

		foreach (ResourceData d in mData.mMaterials.Values)
		{
			if (!mMaterials.ContainsKey(d.Name))
			{
				LoadResource(ResourceType.MaterialResource, d);
			}
		}

        return true;
    }

	private void LoadResource(ResourceType type, ResourceData resource)
	{
		// Every caller checks ContainsKey first, because Dictionary.Add throws on a name that is
		// already present. An asset that is missing is cached as null.
		switch (type)
		{
			case ResourceType.PrefabResource:
				mPrefabs.Add(resource.Name, Resources.Load("Game/Objects/" + resource.FileName) as GameObject);
				
				// Pooling runs after the Add because PoolResource only builds a pool for a prefab
				// already in mPrefabs.
				if (resource.Pool)
				{
					PoolResource(resource);
				}
				break;
			case ResourceType.SpriteResource:
				mSprites.Add(resource.Name, Resources.Load<Sprite>("Game/Sprites/" + resource.FileName));
				break;
			case ResourceType.MaterialResource:
				mMaterials.Add(resource.Name, Resources.Load<Material>("Game/Materials/" + resource.FileName));
				break;
		}
	}

    private void LoadDefaults()
    {
        mDefaultObject = Resources.Load("Game/Objects/Default") as GameObject;
        mDefaultSprite = Resources.Load("Game/Sprites/Default") as Sprite;
        mDefaultMaterial = Resources.Load("Game/Materials/Default") as Material;
    }

    /// <summary>
    /// Unloads all the resources (forces a reload of all resources for the scene).
    /// </summary>
    public void UnlaodAll()
    {
        mPrefabs.Clear();
        mMaterials.Clear();
        mSprites.Clear();

		// Pools are cleared before the map is emptied, so their pooled objects are handled before
		// the references are dropped.
		foreach (Pool p in mPools.Values)
		{
			p.ClearPool();
		}

		mPools.Clear();
    }

    /// <summary>
    /// Loads a sprite based off of its name
    /// </summary>
    /// <param name="name">The name of the sprite asset.</param>
    public static Sprite GetSprite(string name)
	{
		return Instance.GetSpriteInternal(name);
	}

    private Sprite GetSpriteInternal(string name)
    {
        // A name that is not cached is loaded from Resources on every call and never cached. If it
        // is not found, the default sprite is returned.
        if (mSprites.ContainsKey(name) == false)
        {
            Sprite preLoad = Resources.Load<Sprite>("Game/Sprites/" + name);
            if (preLoad == null)
            {
                return mDefaultSprite;
            }

            return preLoad;
        }

        return mSprites[name];
    }

    /// <summary>
    /// Loads the material.
    /// </summary>
    /// <returns>The material.</returns>
    /// <param name="name">Name.</param>
    public static Material GetMaterial(string name)
	{
		return _instance.GetMaterialInternal(name);
	}

	private Material GetMaterialInternal(string name)
	{
		// No Resources fallback here: any material not in the cache returns the default.
		if (mMaterials.ContainsKey(name) == false)
		{
			return mDefaultMaterial;
		}

		return mMaterials[name];
	}

    /// <summary>
    /// Loads a prefab based off of its name.
    /// </summary>
    /// <returns>The prefab.</returns>
    /// <param name="name">The name of the prefab asset.</param>
    public GameObject GetPrefab(string name)
    {
        if (mPrefabs.ContainsKey(name))
        {
            return mPrefabs[name];
        }
        else
        {
			// The result is not cached, so repeated misses reload it each time. It may be null,
			// and only a warning is logged.
			GameObject ret = Resources.Load("Game/Objects/" + name) as GameObject;
			if (ret == null)
			{
				Logger.Log("Warning: Prefab returned null: " + name, LogLevel.Warn, LogTag.Default);
			}

			return ret;

       }
    }

    /// <summary>
    /// Loads a prefab based off of its name and create a new instance of it to the scene
    /// </summary>
    /// <param name="name">The name of the Prefab asset.</param>
    /// <param name="pos">The position where to instantiate the prefab.</param>
    public static GameObject Create(string name, Vector3 pos)
    {
        return _instance.CreateInternal(name, pos);
	}

    public static GameObject Create(string name)
	{
		return _instance.CreateInternal(name, Vector3.zero);
	}

	private GameObject CreateInternal(string name, Vector3 pos)
	{
		// A pool takes priority. If it yields null, null is returned without being positioned.
		if (mPools.ContainsKey(name))
		{
			GameObject pooled = mPools[name].GetItem();
			if (pooled != null)
				pooled.transform.position = pos;

			return pooled;
		}
		else
		{
			if (mPrefabs.ContainsKey(name))
			{
				GameObject go = GameObject.Instantiate(mPrefabs[name], pos, Quaternion.identity) as GameObject;
				// Renaming drops Unity's "(Clone)" suffix, so Destroy(go), which looks up go.name,
				// finds the same key.
				go.name = name;
				Game.Instance.AddRemoveableObject(go);

				return go;
			}
			else
			{
				GameObject go = Resources.Load("Game/Objects/" + name) as GameObject;
				{
					if (go != null)
					{
						GameObject obj = GameObject.Instantiate(go, pos, Quaternion.identity) as GameObject;
						obj.name = name;
						Game.Instance.AddRemoveableObject(obj);

						return obj;
					}
					else
					{
						// Missing prefabs fall back to an instance of the default object, which is
						// not renamed.
						Logger.Log("Error - The game object: " + name + " could not be found.", LogLevel.Exception, LogTag.Default);

						// create and return a default object
						GameObject retObj = GameObject.Instantiate(mDefaultObject, pos, Quaternion.identity) as GameObject;
						Game.Instance.AddRemoveableObject(retObj);

						return retObj;
					}
				}
			}
		}
	}

    /// <summary>
    /// The interface for destroying a gameobject (we should route pooled objects correctly or let normal nonpooled objects fall through)
    /// </summary>
    public static void Destroy(GameObject go)
    {
        // Uses go.name as the key. Renamed instances should use the overload that takes a name, or
        // they will be destroyed instead of returned to their pool.
        _instance.DestroyInternal(go, go.name);
    }

    public static void Destroy(GameObject go, string name)
    {
        _instance.DestroyInternal(go, name);
    }

    public void DestroyInternal(GameObject go, string name)
    {
        // Objects from a pooled name go back to the pool; everything else is destroyed.
        if (mPools.ContainsKey(name))
        {
            mPools[name].FreeItem(go);
        }
        else
        {
            GameObject.Destroy(go);
        }
    }

    public void PoolResource(ResourceData resource)
    {
        // Without a cached prefab there is nothing to pool. mPools.Add throws if a pool already
        // exists under this name.
        if (!mPrefabs.ContainsKey(resource.Name))
        {
            return;
        }

		GameObject go = mPrefabs[resource.Name];
        Pool p = new Pool(go, resource.Name, resource.PoolCount);
        mPools.Add(resource.Name, p);
    }

    /// <summary>
    /// Loads in a prefab already from a resource folder within Assets
    /// </summary>
    /// <param name="folder">The path of the resource.</param>
    /// <param name="name">The name of the file.</param>
    public void Load(string folder, string name)
    {
        // Only caches the prefab without creating an instance. A name already cached is left
        // unchanged and only logged.
        if (mPrefabs.ContainsKey(name))
        {
            Logger.Log("The Resource " + name + " is already loaded.", LogLevel.Warn, LogTag.Default);
            return;
        }

        GameObject go = Resources.Load(folder + name) as GameObject;
        if (go == null)
        {
            Logger.Log("Could not find the requested Resource: " + folder + name, LogLevel.Exception, LogTag.Default);
            return;
        }

        mPrefabs.Add(name, go);
    }

    /// <summary>
    /// Loads in a prefab from a location in the project assets.
    /// </summary>
    /// <returns>The GameObject representing the prefab.</returns>
    /// <param name="folder">The path of the resource.</param>
    /// <param name="name">The name of the file.</param>
    public GameObject LoadCreate(string folder, string name)
    {
        // The prefab is cached on first use, so later calls skip the folder path and instantiate
        // from the cache.
        if (mPrefabs.ContainsKey(name))
        {
            GameObject d = GameObject.Instantiate(mPrefabs[name]) as GameObject;
            d.name = name;
            return d;
        }
        GameObject go = Resources.Load(folder + name) as GameObject;
        if (go == null)
        {
            Logger.Log("Could not find the requested Resource: " + folder + name, LogLevel.Exception, LogTag.Default);
            return null;
        }

        mPrefabs.Add(name, go);
        GameObject obj = GameObject.Instantiate(mPrefabs[name]) as GameObject;
        obj.name = name;
        return obj;
    }

    public static void PrintLoadedResources()
    {
        string ret = " --------------- Loaded Prefabs ------------------- \n";
        foreach (GameObject o in _instance.mPrefabs.Values)
        {
            ret += "     " + o.name + "\n";
        }

        ret += " --------------- Loaded Sprites ------------------- \n";
        foreach (Sprite s in _instance.mSprites.Values)
        {
            ret += "     " + s.name + "\n";
        }

		ret += " --------------- Loaded Materials ------------------- \n";
		foreach (Material m in _instance.mMaterials.Values)
		{
			ret += "     " + m.name + "\n";
		}


        ret += "\n\n ----------------- Pools -------------------------\n";
        foreach (Pool p in _instance.mPools.Values)
        {
            ret += "     Pool Name: " + p.Name + "\n";
            // Lists the availability of each slot for every pool.
            for (int i = 0; i < p.PoolSize; ++i)
            {
                ret += "          " + (p.IsAvailable(i) ? "Available" : "Unavailable") + "\n";
            }
        }


        Logger.Log(ret, LogLevel.Info, LogTag.Default);
    }
}
