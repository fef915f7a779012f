/*
 * Static registry that maps each prefab GameObject to the PoolableComponent instances cloned from
 * it. TryAddPrefab registers a prefab and tops its list up to a count. GetPooledObject hands out
 * the first inactive instance, spawning one if needed, and activates it through Pooled. A prefab
 * must be registered before GetPooledObject or Spawn, because both index the dictionary directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPoolingSystem
{
    private static Dictionary<GameObject, List<PoolableComponent>> prefabToObjects = new Dictionary<GameObject, List<PoolableComponent>>();

    /// <summary>
    /// Empties the lists and the map but does not destroy the instances already in the scene.
    /// </summary>
    public static void Clear()
    {
        foreach (var objects in prefabToObjects.Values) {
            objects.Clear();
        }
        prefabToObjects.Clear();
    }

    /// <summary>
    /// Registers the prefab if it is new, then spawns until the list reaches preSpawnCount. A list
    /// of 3 with a count of 5 gains 2, and a list already at 5 gains none.
    /// </summary>
    public static void TryAddPrefab(GameObject prefab, int preSpawnCount)
    {
        if( !prefabToObjects.ContainsKey(prefab) )
            AddPrefab(prefab, preSpawnCount);
        
        for (int i = prefabToObjects[prefab].Count; i < preSpawnCount; i++) {
            Spawn(prefab);
        }
    }
    public static void TryAddPrefab<T>(T prefab, int preSpawnCount) where T : MonoBehaviour
    {
        TryAddPrefab(prefab.gameObject, preSpawnCount);
    }

    private static void AddPrefab(GameObject prefab, int preSpawnCount)
    {
        var poolableComponent = prefab.GetComponent<PoolableComponent>();

        if (poolableComponent == null) {
            Debug.LogError(prefab.name + " hasn't PoolableComponent");
            return;
        }

        if (prefabToObjects.ContainsKey(prefab)) {
            Debug.LogError("ObjectPool already contains " + prefab.name);
            return;
        }

        var objects = new List<PoolableComponent>();
        prefabToObjects.Add(prefab, objects);
        // Only these pre-spawned instances go under the holder; later Spawn calls leave clones at
        // the scene root.
        var holder = new GameObject(string.Format("Holder({0})", prefab.name)).transform;
        for (int i = 0; i < preSpawnCount; i++) {
            Spawn(prefab).transform.SetParent(holder);
        }
    }

    /// <summary>
    /// Initialize deactivates the clone and fires OnInitialize before it joins the prefab's list.
    /// </summary>
    public static PoolableComponent Spawn(GameObject prefab)
    {
        PoolableComponent spawn = GameObject.Instantiate(prefab).GetComponent<PoolableComponent>();
        spawn.Initialize();
        prefabToObjects[prefab].Add(spawn);
        return spawn;
    }

    public static T GetPooledObject<T>(T prefab) where T : MonoBehaviour
    {
        var objects = prefabToObjects[prefab.gameObject];
        PoolableComponent result = null;
        for (int i = 0; i < objects.Count; i++) {
            if (objects[i].isActive) {
                continue;
            }
            result = objects[i];
            break;
        }

        if (result == null) {
            result = Spawn(prefab.gameObject);
        }
        // Activates the instance and fires OnPooled.
        result.Pooled();
        return result.GetComponent<T>();
    }
}

/// <summary>
/// Lets other scripts on a pooled object react through OnInitialize, fired once at creation, and
/// OnPooled, fired each time the object is handed out.
/// </summary>
public class PoolableComponent : Sirenix.OdinInspector.SerializedMonoBehaviour
{
    public event System.Action OnInitialize;
    public event System.Action OnPooled;

    public bool isActive
    {
        get { return gameObject.activeSelf; }
    }

    public void Initialize()
    {
        gameObject.SetActive(false);
        if( OnInitialize != null ) {
            OnInitialize();
        }
    }

    public void Pooled()
    {
        gameObject.SetActive(true);        
        if( OnPooled != null ) {
            OnPooled();
        }
    }
}
