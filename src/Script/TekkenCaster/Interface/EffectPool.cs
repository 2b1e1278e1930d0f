/*
 * Keeps one effect pool that survives scene loads. The Instanse getter creates a host object on
 * first use, and Awake either registers the first copy or removes a later duplicate. When a
 * duplicate is removed, Awake also removes other spawn pools named like the kept instance's pool.
 */
using UnityEngine;

public class EffectPool : PoolClass
{
	public enum Prefabs
	{
		WaterFX,
        LittleStoneFX,
        SoccerFireFX,
        SoccerWaterFX,
        SoccerStonFX,
        SoccerFreezeFX
	}
	

	private static EffectPool _instanse;
	public static EffectPool Instanse
	{
		get
		{
            if(_quitting)
            {
                return new EffectPool();
            }

			if(_instanse == null)
			{
				GameObject go = new GameObject(typeof(EffectPool).Name);
				_instanse = go.AddComponent<EffectPool>();
			}
			return _instanse;
		}
	}
	

	void Awake()
	{
		if(_instanse != null)
		{
			bool needDestroy = false;
			
			// A duplicate on another object loses its whole object; one on the same object loses
			// only this component.
			if(_instanse.gameObject != this.gameObject)
			{
				needDestroy = true;
				Destroy(this.gameObject);
			}
			
			else if(_instanse != this)
			{
				needDestroy = true;
				Destroy(this);
			}
			
			if(needDestroy)
			{
				var SpawnPools = FindObjectsOfType<PathologicalGames.SpawnPool>();
				var removeList = new System.Collections.Generic.List<PathologicalGames.SpawnPool>(SpawnPools.Length);
				for(int i = 0; i < SpawnPools.Length; i++)
				{
					// Skips the kept instance's own pool, so only same-named extras are removed.
					if(SpawnPools[i] != _instanse.pool && SpawnPools[i].poolName == _instanse.pool.poolName)
					{
						removeList.Add(SpawnPools[i]);
					}
				}
				
				for(int i = 0; i < removeList.Count; i++)
				{
					PathologicalGames.PoolManager.Pools.Destroy(removeList[i].poolName);
				}
			}
		}
		else
		{
			_instanse = this;
			// Persisting lets a later scene's copy find this instance in Awake and remove itself.
			DontDestroyOnLoad(this.gameObject);
		}
	}
}
