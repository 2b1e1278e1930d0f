// Working replacement of the PoolManager plug-in (PoolManager.Pools, SpawnPool, PrefabPool) for running the game's scripts outside Unity: instances are made with Object.Instantiate and reused.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>The pools by name; a SpawnPool adds itself when it wakes and removes itself when destroyed.</summary>
    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        /// <summary>A new GameObject "NamePool" with a SpawnPool; the pool takes the object's name without "Pool" as its name, as the plug-in does.</summary>
        public SpawnPool Create(string poolName)
        {
            var owner = new GameObject(poolName + "Pool");
            return owner.AddComponent<SpawnPool>();
        }

        /// <summary>Destroys the pool's GameObject (the pool leaves the dictionary when it is destroyed).</summary>
        public bool Destroy(string poolName)
        {
            if (!_pools.TryGetValue(poolName, out SpawnPool pool))
            {
                Debug.LogError(string.Format("PoolManager: Unable to destroy '{0}'. Not in PoolManager", poolName));
                return false;
            }
            Object.Destroy(pool.gameObject);
            return true;
        }

        internal void Add(SpawnPool pool)
        {
            if (_pools.ContainsKey(pool.poolName))
            {
                Debug.LogError(string.Format("A pool with the name '{0}' already exists. This should only happen if a SpawnPool with the same name is added to a scene more than once.", pool.poolName));
                return;
            }
            _pools.Add(pool.poolName, pool);
        }

        internal void Remove(SpawnPool pool)
        {
            if (_pools.TryGetValue(pool.poolName, out SpawnPool found) && found == pool)
                _pools.Remove(pool.poolName);
        }

        public bool ContainsKey(string poolName)
        {
            return _pools.ContainsKey(poolName);
        }

        public SpawnPool this[string poolName]
        {
            get
            {
                if (!_pools.TryGetValue(poolName, out SpawnPool pool))
                    throw new KeyNotFoundException(string.Format("A Pool with the name '{0}' not found. \nPools={1}", poolName, string.Join(", ", _pools.Keys)));
                return pool;
            }
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        bool _dontDestroyOnLoad;
        readonly List<PrefabPool> _prefabPools = new List<PrefabPool>();

        public string poolName = string.Empty;
        public Transform group;
        /// <summary>The spawned instances of every prefab pool.</summary>
        public List<Transform> _spawned = new List<Transform>();
        /// <summary>The prefabs by name (what Spawn(string) finds).</summary>
        public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

        /// <summary>Setting it keeps the pool (and its instances under it) over scene loads.</summary>
        public bool dontDestroyOnLoad
        {
            get { return _dontDestroyOnLoad; }
            set
            {
                _dontDestroyOnLoad = value;
                if (value && group != null)
                    DontDestroyOnLoad(group.gameObject);
            }
        }

        void Awake()
        {
            if (_dontDestroyOnLoad)
                DontDestroyOnLoad(gameObject);
            group = transform;
            if (poolName == string.Empty)
                poolName = group.name.Replace("Pool", string.Empty).Replace("(Clone)", string.Empty);
            PoolManager.Pools.Add(this);
        }

        /// <summary>
        /// This stub only clears the lists. PoolManager instead destroys every instance of its
        /// prefab pools. Here, only instances that are still children of the pool's GameObject go
        /// with that object when it is destroyed.
        /// </summary>
        void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
            _spawned.Clear();
            _prefabPools.Clear();
            prefabs.Clear();
        }

        public PrefabPool GetPrefabPool(Transform prefab)
        {
            return prefab == null ? null : GetPrefabPool(prefab.gameObject);
        }

        public PrefabPool GetPrefabPool(GameObject prefab)
        {
            foreach (PrefabPool p in _prefabPools)
            {
                if (p.prefabGO == prefab)
                    return p;
            }
            return null;
        }

        /// <summary>Adds a prefab's pool (spawnable by the prefab's name) and preloads its instances.</summary>
        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            if (GetPrefabPool(prefabPool.prefab) != null)
            {
                Debug.LogError(string.Format("Prefab '{0}' is already in  SpawnPool '{1}'. Prefabs can be in more than 1 SpawnPool but cannot be in the same SpawnPool twice.", prefabPool.prefab.name, poolName));
                return;
            }
            prefabPool.spawnPool = this;
            _prefabPools.Add(prefabPool);
            prefabs[prefabPool.prefab.name] = prefabPool.prefab;
            if (prefabPool.preloadTime)
                StartCoroutine(PreloadLater(prefabPool));
            else
                prefabPool.Preload();
        }

        /// <summary>
        /// After preloadDelay, this stub makes all the preloaded instances in one frame, where
        /// PoolManager spreads them over preloadFrames frames.
        /// </summary>
        IEnumerator PreloadLater(PrefabPool prefabPool)
        {
            yield return new WaitForSeconds(prefabPool.preloadDelay);
            prefabPool.Preload();
        }

        public Transform Spawn(string prefabName)
        {
            if (!prefabs.TryGetValue(prefabName, out Transform prefab))
            {
                Debug.LogError(string.Format("SpawnPool {0}: No prefab named '{1}'", poolName, prefabName));
                return null;
            }
            return Spawn(prefab);
        }

        public Transform Spawn(Transform prefab)
        {
            return Spawn(prefab, Vector3.zero, Quaternion.identity, null);
        }

        /// <summary>A despawned instance made active again (or a new one), at pos and rot, under parent or the pool's group.</summary>
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            // This stub sends no OnSpawned message to the instance, unlike PoolManager, which
            // broadcasts one on each spawn.
            PrefabPool prefabPool = GetPrefabPool(prefab);
            if (prefabPool == null)
            {
                prefabPool = new PrefabPool(prefab);
                CreatePrefabPool(prefabPool);
            }
            Transform instance = prefabPool.SpawnInstance(pos, rot);
            if (instance == null)
                return null;
            instance.SetParent(parent != null ? parent : group, !(instance is RectTransform));
            _spawned.Add(instance);
            return instance;
        }

        public bool IsSpawned(Transform instance)
        {
            return instance != null && _spawned.Contains(instance);
        }

        /// <summary>Makes the instance inactive and keeps it for the next Spawn.</summary>
        public void Despawn(Transform instance)
        {
            // This stub sends no OnDespawned message either, unlike PoolManager.
            foreach (PrefabPool p in _prefabPools)
            {
                if (p.spawned.Contains(instance))
                {
                    p.DespawnInstance(instance);
                    _spawned.Remove(instance);
                    return;
                }
                if (p.despawned.Contains(instance))
                {
                    Debug.LogError(string.Format("SpawnPool {0}: {1} has already been despawned. You cannot despawn something more than once!", poolName, instance.name));
                    return;
                }
            }
            Debug.LogError(string.Format("SpawnPool {0}: {1} not found in SpawnPool", poolName, instance != null ? instance.name : "null"));
        }

        public void Despawn(Transform instance, Transform parent)
        {
            instance.SetParent(parent);
            Despawn(instance);
        }

        public void DespawnAll()
        {
            foreach (Transform instance in new List<Transform>(_spawned))
                Despawn(instance);
        }
    }

    /// <summary>
    /// This stub has no limitInstances or culling settings, unlike PoolManager's PrefabPool. So a
    /// pool grows by one instance with every spawn that finds no despawned instance, and it never
    /// shrinks.
    /// </summary>
    public class PrefabPool
    {
        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();

        public Transform prefab;
        public GameObject prefabGO;
        /// <summary>Instances made inactive as soon as the pool is created.</summary>
        public int preloadAmount = 1;
        /// <summary>When set, the preloading waits preloadDelay seconds.</summary>
        public bool preloadTime;
        public float preloadDelay;
        public SpawnPool spawnPool;

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
            prefabGO = prefab.gameObject;
        }

        public bool preloaded { get; private set; }

        public int totalCount
        {
            get { return spawned.Count + despawned.Count; }
        }

        internal void Preload()
        {
            if (preloaded)
                return;
            preloaded = true;
            while (totalCount < preloadAmount)
            {
                Transform instance = SpawnNew(Vector3.zero, Quaternion.identity);
                instance.SetParent(spawnPool.group, !(instance is RectTransform));
                DespawnInstance(instance);
            }
        }

        internal Transform SpawnInstance(Vector3 pos, Quaternion rot)
        {
            despawned.RemoveAll(t => t == null);
            if (despawned.Count == 0)
                return SpawnNew(pos, rot);
            Transform instance = despawned[0];
            despawned.RemoveAt(0);
            spawned.Add(instance);
            instance.position = pos;
            instance.rotation = rot;
            instance.gameObject.SetActive(true);
            return instance;
        }

        Transform SpawnNew(Vector3 pos, Quaternion rot)
        {
            GameObject go = Object.Instantiate(prefabGO, pos, rot);
            Transform instance = go.transform;
            instance.name += (totalCount + 1).ToString("#000");
            spawned.Add(instance);
            return instance;
        }

        internal void DespawnInstance(Transform instance)
        {
            spawned.Remove(instance);
            despawned.Add(instance);
            instance.gameObject.SetActive(false);
        }
    }
}
