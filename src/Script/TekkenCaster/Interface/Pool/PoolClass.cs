/*
 * Creates a named spawn pool at Start and registers each configured prefab once, with staggered
 * preloading. Its spawn and despawn calls look the pool up by name and do nothing when it is not
 * registered.
 */
using UnityEngine;
using PathologicalGames;
using System;
using System.Linq;

public class PoolClass:MonoBehaviour
{
    protected static bool _quitting = false;
	public SpawnPool pool;
	public string poolName = string.Empty;

    [SerializeField]
    GameObject[] _poolPrefabs;
    [SerializeField]
	int _preloadAmount =3;
    [SerializeField]
    float _preloadInterval = 0.033203125f;

    public GameObject[] PoolPrefabs
    {
        get { return _poolPrefabs; }
    }

	void Start()
	{
        PoolSetup();
	}

	void PoolSetup()
	{
        _quitting = false;
        pool = PoolManager.Pools.Create(poolName);
        pool.dontDestroyOnLoad = true;
		for(int i = 0; i < _poolPrefabs.Length; i++)
		{
			PrefabPool prefabPool = new PrefabPool(_poolPrefabs[i].transform);
			// A prefab whose transform is already registered is skipped, so duplicates in the
			// array do not create a second prefab pool.
			if(pool.GetPrefabPool(prefabPool.prefab.transform)==null)
			{
				prefabPool.preloadAmount = _preloadAmount;
                // Preloads are staggered by array order: with the default interval the first
                // prefab starts at about 0.033 s and the third at about 0.0996 s.
                prefabPool.preloadDelay = (i + 1) * _preloadInterval;
				pool.CreatePrefabPool(prefabPool);
			}
		}
	}

	/// <summary>
	/// Uses the enum member's name as the prefab name.
	/// </summary>
	public Transform Spawn(Enum prefab)
	{
        if (!PoolManager.Pools.ContainsKey(poolName))
            return null;
        return PoolManager.Pools[poolName].Spawn(prefab.ToString());
    }
    public Transform Spawn(string prefab)
    {
        if (!PoolManager.Pools.ContainsKey(poolName))
            return null;
        return PoolManager.Pools[poolName].Spawn(prefab);
    }

    public void Despawn(ref GameObject _current)
	{
        if (!PoolManager.Pools.ContainsKey(poolName))
            return;
        if (_current != null && PoolManager.Pools[poolName].IsSpawned(_current.transform))
        {
			PoolManager.Pools[poolName].Despawn(_current.transform, pool.transform);
			// Clears the caller's reference so it cannot be despawned twice or used after
			// returning to the pool.
			_current = null;
		}       
	}

    public void Despawn(ref Transform _current)
    {
        if (!PoolManager.Pools.ContainsKey(poolName))
            return;
        if (_current != null && PoolManager.Pools[poolName].IsSpawned(_current))
        {
            _current.SetParent(pool.transform);
            PoolManager.Pools[poolName].Despawn(_current, pool.transform);
			_current = null;
		}
	}

	public void DespawnAll()
	{
        if (!PoolManager.Pools.ContainsKey(poolName))
            return;

        // The query is evaluated in the loop below, before DespawnAll, and reparents every spawned
        // item not already under the pool.
        var items = PoolManager.Pools[poolName]._spawned
            .Where(item => item.parent != pool.transform &&
                PoolManager.Pools[poolName].IsSpawned(item));

        foreach (var item in items)
        {
            item.SetParent(pool.transform);
        }

        PoolManager.Pools[poolName].DespawnAll();
	}
}
