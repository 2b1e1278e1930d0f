/*
 * A lazily created singleton pool built on PoolClass that persists across scenes. Instanse creates
 * a GameObject carrying the component on first access, but while quitting it returns a new
 * instance that is never stored. Awake keeps only the first registered instance. A later instance
 * destroys its GameObject, or only itself when it shares the singleton's object, and then removes
 * other spawn pools that use the singleton's pool name.
 */
using System.Collections.Generic;

using UnityEngine;

public class CoinPool : PoolClass
{

    private static CoinPool _instanse = null;
    public static CoinPool Instanse
    {
        get
        {
            //when app quitting. not auto create pool.
            if (_quitting){
                return new CoinPool();
            }

            if (_instanse == null)
            {
                GameObject go = new GameObject(typeof(CoinPool).Name);
                _instanse = go.AddComponent<CoinPool>();
            }

            return _instanse;
        }
    }

    public enum Prefabs
    {
        Coin
    }

    void Awake()
    {
        if (_instanse != null)
        {
            bool delete = false;

            // A duplicate on another GameObject removes that whole object, while one on the
            // singleton's own object removes only the component.
            if (_instanse.gameObject != gameObject)
            {
                delete = true;

                Destroy(gameObject);
            }
            else if (_instanse != this)
            {
                delete = true;
                Destroy(this);
            }

            if (delete)
            {
                PathologicalGames.SpawnPool[] pools = FindObjectsOfType<PathologicalGames.SpawnPool>();

                List<PathologicalGames.SpawnPool> tobeDelete = new List<PathologicalGames.SpawnPool>(pools.Length);

                foreach (PathologicalGames.SpawnPool p in pools)
                {
                    //Destory Prefab pools.
                    if (p.poolName == _instanse.pool.poolName && p != _instanse.pool)
                    {
                        tobeDelete.Add(p);
                    }
                }

                for (int i = 0; i < tobeDelete.Count; i++)
                {
                    PathologicalGames.PoolManager.Pools.Destroy(tobeDelete[i].poolName);
                }

            }

        }
        else
        {
            // The first instance becomes the singleton and survives scene loads.
            _instanse = this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
