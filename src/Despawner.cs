/*
 * Returns its object to a named PathologicalGames pool after lifeTime seconds of scaled game time.
 * The timer restarts each time the pooled object is re-enabled.
 */
using System;
using System.Collections;
using PathologicalGames;
using UnityEngine;

public class Despawner : MonoBehaviour
{
    public string poolName;
    public float lifeTime;

    private float SAFETY_QUIT_TIME = 10.0f;
    private bool started;

    /// <summary>
    /// Unity calls OnEnable before the first Start, so the started flag stops the first enable from
    /// starting a second timer. Later re-enables from the pool restart the timer.
    /// </summary>
    void OnEnable()
    {
        if (started) Start();
    }

    void Start()
    {
        started = true;
        if (lifeTime > 0)
        {
            StartCoroutine(timer(lifeTime, () =>
            {
                Despawn();
            }));
        }
    }

    private void Despawn()
    {
        // Without a pool name, nothing happens when the timer ends.
        if (!String.IsNullOrEmpty(poolName))
        {
            PoolManager.Pools[poolName].Despawn(transform);
        }
    }

    private IEnumerator timer(float time, Action OnFinish)
    {
        float elapsedTime = 0;
        while (true)
        {
            if (elapsedTime >= time) break;
            // Caps the wait at 10 seconds: with a lifeTime of 15, the object still despawns at
            // about 10 seconds, after an error is logged.
            if (elapsedTime >= SAFETY_QUIT_TIME)
            {
                Debug.LogError("[Despawner] SAFE QUIT " + gameObject.name);
                break;
            }
            yield return null;
            elapsedTime += Time.deltaTime;
        }
        if (OnFinish != null) OnFinish();
    }
}
