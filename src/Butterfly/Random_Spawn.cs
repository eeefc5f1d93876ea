/*
 * Keeps a pool of MaxObjects inactive copies of Cho, created at Start under this object. Every
 * spawnTime seconds it takes the next pooled copy, moves it to a random spawn point with a random
 * yaw and activates it. OnDestroy destroys the pool.
 */
using UnityEngine;

public class Random_Spawn : MonoBehaviour
{

    public Transform[] spawnPoints;

    public float spawnTime;

    public int MaxObjects;

    public GameObject Cho;


    /// <summary>
    /// Pool filled once in Start and reused, so spawning never creates new objects after startup.
    /// </summary>
    private GameObject[] mSpawns;

    private int mCurrent;

    // Use this for initialization
    void Start()
    {
        mCurrent = 0;

        if (mSpawns == null)
        {
            mSpawns = new GameObject[MaxObjects];
        }

        for (int i = 0; i < MaxObjects; ++i)
        {
            GameObject go = Instantiate(Cho, Vector3.zero, Quaternion.identity) as GameObject;
            go.name = "Butterfly" + i.ToString();

            go.transform.SetParent(transform);
            go.SetActive(false);
            mSpawns[i] = go;
        }

        // The first spawn comes after spawnTime seconds and then repeats every spawnTime seconds.
        // The method is looked up by its name string.
        InvokeRepeating("spawnCho", spawnTime, spawnTime);
    }

    void OnDestroy()
    {
        if (mSpawns != null)
        {
            for (int i = 0; i < mSpawns.Length; ++i)
            {
                Destroy(mSpawns[i]);
            }
        }

        mSpawns = null;
    }

    void spawnCho()
    {
        GameObject go = mSpawns[mCurrent];

        go.transform.position = spawnPoints[Random.Range(0, spawnPoints.Length)].position;
        // Pile on a random rotation
        go.transform.rotation = Quaternion.Euler(new Vector3(0f, Random.Range(0f, 360f), 0f));

        if (go.activeInHierarchy == false)
        {
            go.SetActive(true);
        }

        // Wraps to 0, so with MaxObjects 3 the order is 0,1,2,0,… and an already active copy is
        // moved again.
        ++mCurrent;
        if (mCurrent >= MaxObjects)
        {
            mCurrent = 0;
        }
    }
}
