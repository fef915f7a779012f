/*
 * Holds two independent pools that reuse instances of a prefab, and in both an instance counts as
 * free while its GameObject is inactive. Returning an object to either pool therefore means
 * deactivating it. GameObjectPool<T> is a plain class that keeps clones under a holder transform.
 * It runs an optional Constructor once per new clone and OnSpawn each time a clone is handed out.
 * ObjectPool is a component that parents clones to itself and relies on PoolableObject, calling
 * Initialize when a clone is created and OnSpawn when one is handed out. Both hand out the first
 * free instance in creation order and grow by one when none is free.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 시스템에 관여되지 않은 게임오브젝트 풀은 여기에 추가
/// </summary>
public class GameObjectPool<T> where T : Component
{
    /// <summary>
    /// Parent of every clone made by the parameterless Spawn.
    /// </summary>
    public readonly Transform holder;
    List<T> objects;
    private T prefab;
    private System.Action<T> Constructor;
    private System.Action<T> OnSpawn;

    /// <summary>
    /// Creates a new root GameObject named "Holder(prefabName)" as the holder.
    /// </summary>
    public GameObjectPool(T prefab, int preSpawnCount = 0,  System.Action<T> Constructor = null, System.Action<T> OnSpawn = null)
    : this(prefab, preSpawnCount, new GameObject(string.Format("Holder({0})", prefab.name)).transform, Constructor, OnSpawn)
    {
    }

    /// <summary>
    /// Same as the constructor below with holder and count in the other order.
    /// </summary>
    public GameObjectPool(T prefab, Transform holder, int preSpawnCount, System.Action<T> Constructor = null, System.Action<T> OnSpawn = null)
    : this(prefab, preSpawnCount, holder, Constructor, OnSpawn)
    {
    }

    public GameObjectPool(T prefab, int preSpawnCount, Transform holder, System.Action<T> Constructor = null, System.Action<T> OnSpawn = null)
    {
        this.prefab = prefab;
        this.Constructor = Constructor;
        this.OnSpawn = OnSpawn;
        this.holder = holder;

        // Deactivating the prefab makes its clones start inactive, so they are created already
        // counted as free.
        prefab.gameObject.SetActive(false);
        objects = new List<T>();
        PreSpawn(preSpawnCount);
    }

    public IEnumerable<T> GetAllObjects()
    {
        return objects;
    }

    /// <summary>
    /// Yields only instances whose GameObject is active, which are the ones currently handed out.
    /// The result is evaluated lazily on each enumeration.
    /// </summary>
    public IEnumerable<T> GetPooledObjects()
    {
        return objects.Where(obj=>obj.gameObject.activeSelf == true);
    }

    /// <summary>
    /// Deactivates every instance, returning all of them to the pool at once.
    /// </summary>
    public void DisableAll()
    {
        GetAllObjects().ForEach( obj => obj.gameObject.SetActive(false));
    }

    void PreSpawn(int count)
    {
        for (int i = 0; i < count; i++) {
            Spawn();
        }
    }

    T Spawn()
    {
        T spawn = MonoBehaviour.Instantiate(prefab);
        // Passing false keeps the prefab's local pose relative to the holder.
        spawn.transform.SetParent(holder, false);
        spawn.gameObject.SetActive(false);
        if( Constructor != null) {
           Constructor(spawn);
        }
        objects.Add(spawn);
        return spawn;
    }

    T Spawn(Vector3 position)
    {
        // Instantiated at the requested world position, and SetParent without a flag keeps that
        // position.
        T spawn = MonoBehaviour.Instantiate(prefab, position, Quaternion.identity);
        spawn.transform.SetParent(holder);
        spawn.gameObject.SetActive(false);
        if( Constructor != null ) {
           Constructor(spawn);
        }
        objects.Add(spawn);
        return spawn;
    }

    /// <summary>
    /// Reuses the first inactive instance, or creates one at the position when all are in use. The
    /// position is applied while the object is inactive, so it is already in place when it is
    /// enabled, and OnSpawn then runs on the active object.
    /// </summary>
    public T GetPooledObject(Vector3 position)
    {
        T pooled = null;
        foreach (var obj in objects) {
            if( obj.gameObject.activeSelf ) {
                continue;
            }
            pooled = obj;
            break;
        }

        if( pooled == null ) {
            pooled = Spawn(position);
        }

        pooled.gameObject.SetActive(false);
        pooled.transform.position = position;
        pooled.gameObject.SetActive(true);
        if( OnSpawn != null ) {
           OnSpawn(pooled);
        }
        return pooled;
    }

    /// <summary>
    /// Same search and growth as above, but the object keeps its previous position.
    /// </summary>
    public T GetPooledObject()
    {
        T pooled = null;
        foreach (var obj in objects) {
            if( obj.gameObject.activeSelf ) {
                continue;
            }
            pooled = obj;
            break;
        }

        if( pooled == null ) {
            pooled = Spawn();
        }

        pooled.gameObject.SetActive(false);
        pooled.gameObject.SetActive(true);
        if( OnSpawn != null ) {
           OnSpawn(pooled);
        }
        return pooled;
    }
}


/// <summary>
/// Base for objects handed out by ObjectPool. Initialize runs once when the pool creates the
/// instance, and OnSpawn runs each time the instance is handed out. Overrides of OnSpawn that skip
/// the base call leave the activation to the pool.
/// </summary>
[System.Serializable]
public class PoolableObject : Sirenix.OdinInspector.SerializedMonoBehaviour
{
    public virtual void Initialize()
    {
    }

    public virtual void OnSpawn()
    {
        gameObject.SetActive(true);
    }

    public bool isActive { get { return gameObject.activeSelf; } }
}

/// <summary>
/// A pool that lives in the scene as its own GameObject and holds every clone as a child.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    PoolableObject prefab;
    List<PoolableObject> pooledObjects = new List<PoolableObject>();

    /// <summary>
    /// Builds a new GameObject with this component, pre-spawns the clones and names the object
    /// "ObjectPool(prefabName)".
    /// </summary>
    public static ObjectPool Generate(PoolableObject prefab, int preSpawnCount)
    {
        var result = new GameObject().AddComponent<ObjectPool>();
        result.prefab = prefab;
        result.PreSpawn(preSpawnCount);
        result.name = string.Format("ObjectPool({0})", prefab.name);
        return result;
    }

    public int poolCount {
        get { return pooledObjects.Count; }
    }
    void PreSpawn(int preSpawnCount)
    {
        for (int i = 0; i < preSpawnCount; i++) {
            Spawn();
        }
    }

    public PoolableObject Spawn()
    {
        var spawn = Instantiate(prefab);
        spawn.Initialize();
        // Initialize has already run on the clone before it is parented and deactivated.
        spawn.transform.SetParent(transform);
        spawn.gameObject.SetActive(false);
        pooledObjects.Add(spawn);
        return spawn;
    }

    public PoolableObject GetPooledObject()
    {
        return GetPooledObject(Vector3.zero);
    }

    /// <summary>
    /// Takes the first inactive clone, or spawns one. The clone is placed at the position and
    /// activated, moved to the front of the pool's children, and then has OnSpawn called.
    /// </summary>
    public PoolableObject GetPooledObject(Vector3 position)
    {
        PoolableObject result = null;
        foreach(var pooled in pooledObjects) {
            if( pooled.isActive ) {
                continue;
            }

            result = pooled;
            break;
        }
        result = result ?? Spawn();
        result.gameObject.transform.position = position;
        result.gameObject.SetActive(true);
        result.transform.SetAsFirstSibling();
        result.OnSpawn();
        return result;
    }

    public T GetPooledObject<T>()
    {
        return GetPooledObject<T>(Vector3.zero);
    }

    /// <summary>
    /// Returns the handed-out object's T component, which is null if the object has none.
    /// </summary>
    public T GetPooledObject<T>(Vector3 position)
    {
        return GetPooledObject(position).GetComponent<T>();
    }
}
