/*
 * Spawns pooled prefab instances from the pool named "poolmanager" on button presses and returns
 * them all to that pool on request. Each of the six public button methods spawns one fixed prefab,
 * places it at a random whole-number position and records its Transform in its own list. allRemove
 * walks all six lists and despawns each recorded transform the pool still reports as spawned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using PathologicalGames;

public class mainTest : MonoBehaviour
{
    /// <summary>
    /// Each list holds the transforms spawned by the matching button method, trans1 for button1
    /// through trans6 for button6; entries are only ever added.
    /// </summary>
    List<Transform> trans1;
    List<Transform> trans2;
    List<Transform> trans3;
    List<Transform> trans4;
    List<Transform> trans5;
    List<Transform> trans6;

    // Use this for initialization
    void Start ()
    {
        // The lists exist only after Start runs, so a button or allRemove call before then would
        // find them null.
        trans1 = new List<Transform>();
        trans2 = new List<Transform>();
        trans3 = new List<Transform>();
        trans4 = new List<Transform>();
        trans5 = new List<Transform>();
        trans6 = new List<Transform>();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void button1()
    {
        // Spawn looks up the pool registered as "poolmanager" and takes an instance of the named
        // prefab from it.
        Transform t = PoolManager.Pools["poolmanager"].Spawn("test100");
        // Random.Range with int arguments excludes the maximum, so x is a whole number from -3 to
        // 2 and y from -4 to 3; Range(-3, 3) can return -3 but never 3, and z stays at 2.
        t.localPosition = new Vector3(Random.Range(-3, 3), Random.Range(-4, 4), 2);
        trans1.Add(t);
    }

    public void button2()
    {
        Transform t = PoolManager.Pools["poolmanager"].Spawn("test150");
        t.localPosition = new Vector3(Random.Range(-3, 3), Random.Range(-4, 4), 2);
        trans2.Add(t);
    }

    public void button3()
    {
        Transform t = PoolManager.Pools["poolmanager"].Spawn("test200");
        t.localPosition = new Vector3(Random.Range(-3, 3), Random.Range(-4, 4), 2);
        trans3.Add(t);
    }

    public void button4()
    {
        Transform t = PoolManager.Pools["poolmanager"].Spawn("test300");
        t.localPosition = new Vector3(Random.Range(-3, 3), Random.Range(-4, 4), 2);
        trans4.Add(t);
    }

    public void button5()
    {
        Transform t = PoolManager.Pools["poolmanager"].Spawn("test400");
        t.localPosition = new Vector3(Random.Range(-3, 3), Random.Range(-4, 4), 2);
        trans5.Add(t);
    }

    public void button6()
    {
        Transform t = PoolManager.Pools["poolmanager"].Spawn("test600");
        t.localPosition = new Vector3(Random.Range(-3, 3), Random.Range(-4, 4), 2);
        trans6.Add(t);
    }

    /// <summary>
    /// Returns every recorded transform that is still active to the pool but leaves all six lists
    /// filled.
    /// </summary>
    public void allRemove()
    {
        for (int i = 0; i < trans1.Count; i++)
        {
            // The lists are never cleared, so an entry may refer to an instance already returned
            // to the pool, and a reused instance can be listed more than once; the IsSpawned check
            // despawns it only while it is still active.
            if (PoolManager.Pools["poolmanager"].IsSpawned(trans1[i]) == true)
            {
                PoolManager.Pools["poolmanager"].Despawn(trans1[i]);
            }
        }
        for (int i = 0; i < trans2.Count; i++)
        {
            if (PoolManager.Pools["poolmanager"].IsSpawned(trans2[i]) == true)
            {
                PoolManager.Pools["poolmanager"].Despawn(trans2[i]);
            }
        }
        for (int i = 0; i < trans3.Count; i++)
        {
            if (PoolManager.Pools["poolmanager"].IsSpawned(trans3[i]) == true)
            {
                PoolManager.Pools["poolmanager"].Despawn(trans3[i]);
            }
        }
        for (int i = 0; i < trans4.Count; i++)
        {
            if (PoolManager.Pools["poolmanager"].IsSpawned(trans4[i]) == true)
            {
                PoolManager.Pools["poolmanager"].Despawn(trans4[i]);
            }
        }
        for (int i = 0; i < trans5.Count; i++)
        {
            if (PoolManager.Pools["poolmanager"].IsSpawned(trans5[i]) == true)
            {
                PoolManager.Pools["poolmanager"].Despawn(trans5[i]);
            }
        }
        for (int i = 0; i < trans6.Count; i++)
        {
            if (PoolManager.Pools["poolmanager"].IsSpawned(trans6[i]) == true)
            {
                PoolManager.Pools["poolmanager"].Despawn(trans6[i]);
            }
        }
    }
}
