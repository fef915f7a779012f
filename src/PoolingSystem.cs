/*
 * Scene singleton that keeps one ObjectPool per PoolableObject prefab and parents each pool under
 * itself. Initialize creates pools from the inspector's prefab-to-count map. GetPooledObject
 * creates a three-instance pool on the first request for an unknown prefab, then hands out an
 * object from that pool.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class PoolingSystem : AdvStaticComponent<PoolingSystem>
{
    private Dictionary<PoolableObject, ObjectPool> prefabToPool;

    [SerializeField]
    private Dictionary<PoolableObject, int> preSpawnCounts = new Dictionary<PoolableObject, int>();

    protected override void Initialize()
    {
        prefabToPool = new Dictionary<PoolableObject, ObjectPool>();
        foreach(var prefab in preSpawnCounts.Keys ) {
            int initialAmount = preSpawnCounts[prefab];
            AddPool(prefab, initialAmount);
        }
    }

    public static T GetPooledObject<T>(T prefab) where T : PoolableObject
    {
        if( !instance.prefabToPool.ContainsKey(prefab) ) {
            AddPool(prefab, 3);
        }

        var pool = instance.prefabToPool[prefab];
        return pool.GetPooledObject<T>();
    }

    public static T GetPooledObject<T>(T prefab, Vector3 position) where T : PoolableObject
    {
        if( !instance.prefabToPool.ContainsKey(prefab) ) {
            AddPool(prefab, 3);
        }

        var pool = instance.prefabToPool[prefab];
        return pool.GetPooledObject<T>(position);
    }

    /// <summary>
    /// For a known prefab this only tops the pool up: with 2 instances and an initialAmount of 5,
    /// it spawns 3, and it never shrinks a pool. For a new prefab it generates a pool and places it
    /// under this object.
    /// </summary>
    public static void AddPool(PoolableObject prefab, int initialAmount)
    {
        if (instance.prefabToPool.ContainsKey(prefab)) {
            var pool = instance.prefabToPool[prefab];
            int poolCount = pool.poolCount;
            if (poolCount < initialAmount) {
                for (int i = 0; i < initialAmount - poolCount; i++) {
                    pool.Spawn();
                }
            }
            return;
        }

        var objectPool = ObjectPool.Generate(prefab, initialAmount);
        objectPool.transform.SetParent(instance.transform);
        instance.prefabToPool.Add(prefab, objectPool);
    }
}
