// Stand-in for PathologicalGames PoolManager (PoolManager.Pools, SpawnPool, PrefabsDict), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>
    /// The pools by name. A pool that no scene holds is made on first use: a scene object named after it
    /// (gone with its scene, made again when next asked for).
    /// </summary>
    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> m_Pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string key]
        {
            get
            {
                if (m_Pools.TryGetValue(key, out SpawnPool pool) && pool != null) return pool;
                var go = new GameObject(key);
                pool = go.AddComponent<SpawnPool>();
                pool.poolName = key;
                m_Pools[key] = pool;
                return pool;
            }
        }

        // A SpawnPool put in a scene registers itself when it wakes (the first one of a name stays).
        internal void Register(SpawnPool pool)
        {
            if (m_Pools.TryGetValue(pool.poolName, out SpawnPool old) && old != null && old != pool) return;
            m_Pools[pool.poolName] = pool;
        }
    }

    /// <summary>
    /// The prefabs a pool knows by name. A name is known once spawned, or when Resources.PrefabFactory (the
    /// start's table) makes a prefab for it.
    /// </summary>
    public class PrefabsDict
    {
        readonly Dictionary<string, Transform> m_Prefabs = new Dictionary<string, Transform>();

        public bool ContainsKey(string prefabName)
        {
            return prefabName != null && Find(prefabName, true) != null;
        }

        public Transform this[string key]
        {
            get
            {
                Transform prefab = Find(key, true);
                if (prefab == null) throw new KeyNotFoundException("No prefab named " + key);
                return prefab;
            }
        }

        internal void Keep(string prefabName, Transform prefab)
        {
            if (!m_Prefabs.TryGetValue(prefabName, out Transform old) || old == null) m_Prefabs[prefabName] = prefab;
        }

        /// <summary>The prefab of that name; `knownOnly` false: a blank placeholder when the table has none.</summary>
        internal Transform Find(string prefabName, bool knownOnly)
        {
            if (m_Prefabs.TryGetValue(prefabName, out Transform prefab) && prefab != null) return prefab;
            GameObject go = Load(prefabName, out bool known);
            if (go == null || (knownOnly && !known)) return null;
            m_Prefabs[prefabName] = go.transform;
            return go.transform;
        }

        // Resources.Load keeps the prefab out of the scene (an asset); the wrapper tells whether the start's table made it.
        static GameObject Load(string prefabName, out bool known)
        {
            Func<string, GameObject> factory = Resources.PrefabFactory;
            bool called = false, made = false;
            if (factory != null)
            {
                Resources.PrefabFactory = path =>
                {
                    called = true;
                    GameObject made1 = factory(path);
                    made = made1 != null;
                    return made1;
                };
            }
            GameObject go;
            try { go = Resources.Load<GameObject>(prefabName); }
            finally { Resources.PrefabFactory = factory; }
            // Not called: it came from the Resources cache, loaded before by name.
            known = go != null && (called ? made : factory != null);
            return go;
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public readonly PrefabsDict prefabs = new PrefabsDict();

        readonly List<Transform> m_Spawned = new List<Transform>();
        readonly Dictionary<string, List<Transform>> m_Despawned = new Dictionary<string, List<Transform>>();
        readonly Dictionary<Transform, string> m_PrefabOf = new Dictionary<Transform, string>();
        readonly Dictionary<string, int> m_Made = new Dictionary<string, int>();

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = name;
            PoolManager.Pools.Register(this);
        }

        /// <summary>
        /// An instance of the named prefab under this pool at the world origin: a despawned one made active again,
        /// or a new copy. Components get OnSpawned(SpawnPool) if they have it.
        /// </summary>
        public Transform Spawn(string prefabName)
        {
            return Spawn(prefabName, null);
        }

        /// <summary>As Spawn(name), for a prefab object: it becomes the pool's prefab of its name.</summary>
        public Transform Spawn(Transform prefab)
        {
            if (prefab == null)
            {
                Debug.LogError(string.Format("SpawnPool {0}: the prefab to spawn is null", poolName));
                return null;
            }
            return Spawn(prefab.name, prefab);
        }

        Transform Spawn(string prefabName, Transform prefab)
        {
            Transform inst = TakeDespawned(prefabName);
            if (inst != null)
            {
                inst.SetParent(transform, true);
                inst.position = Vector3.zero;
                inst.rotation = Quaternion.identity;
                inst.gameObject.SetActive(true);
            }
            else
            {
                if (prefab == null) prefab = prefabs.Find(prefabName, false);
                else prefabs.Keep(prefabName, prefab);
                inst = prefab != null ? UnityEngine.Object.Instantiate(prefab) : new GameObject(prefabName).transform;
                m_Made.TryGetValue(prefabName, out int made);
                m_Made[prefabName] = ++made;
                inst.name += made.ToString("000");
                inst.SetParent(transform, true);
                inst.position = Vector3.zero;
                inst.rotation = Quaternion.identity;
                if (!inst.gameObject.activeSelf) inst.gameObject.SetActive(true);
                m_PrefabOf[inst] = prefabName;
            }
            m_Spawned.Add(inst);
            Send(inst, "OnSpawned");
            return inst;
        }

        public void Despawn(Transform instance)
        {
            Despawn(instance, transform);
        }

        /// <summary>Puts the instance back: OnDespawned(SpawnPool), made inactive, moved under `parent`.</summary>
        public void Despawn(Transform instance, Transform parent)
        {
            if (instance == null) return;
            if (!m_Spawned.Remove(instance))
            {
                Debug.LogError(string.Format("SpawnPool {0}: {1} has not been spawned by this pool", poolName, instance.name));
                return;
            }
            Send(instance, "OnDespawned");
            instance.gameObject.SetActive(false);
            instance.SetParent(parent != null ? parent : transform, true);
            string prefabName = m_PrefabOf[instance];
            if (!m_Despawned.TryGetValue(prefabName, out List<Transform> list))
                m_Despawned[prefabName] = list = new List<Transform>();
            list.Add(instance);
        }

        public bool IsSpawned(Transform instance)
        {
            return instance != null && m_Spawned.Contains(instance);
        }

        Transform TakeDespawned(string prefabName)
        {
            if (!m_Despawned.TryGetValue(prefabName, out List<Transform> list)) return null;
            while (list.Count > 0)
            {
                Transform inst = list[0];
                list.RemoveAt(0);
                if (inst != null) return inst;
                m_PrefabOf.Remove(inst);
            }
            return null;
        }

        void Send(Transform instance, string message)
        {
            foreach (var behaviour in instance.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (behaviour == null) continue;
                MethodInfo method = FindMessage(behaviour.GetType(), message);
                if (method == null) continue;
                try { method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new object[] { this }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        static MethodInfo FindMessage(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.ReturnType != typeof(void)) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(typeof(SpawnPool)))) return m;
                }
            }
            return null;
        }
    }
}
