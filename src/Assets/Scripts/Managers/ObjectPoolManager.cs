/*
 * Singleton registry of named ObjectPools. Init creates a disabled holder that every pool uses for
 * inactive instantiation. LoadAsyncCoroutine builds pools from the inspector definitions one frame
 * at a time, and CreatePool adds or replaces pools at runtime. Requests find pools by name through
 * GetPool. Pools are removed gently, so objects in use die when disabled, or immediately.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolManager : MonoSingleton<ObjectPoolManager> {

    [Serializable]
    public class PoolDefinition {
        public string name;
        public GameObject prefab;
        public int initialSize = 5;
        public ObjectPool.GrowMode growMode = ObjectPool.GrowMode.AutoGrow;
        public Transform parent;
    }

    // The named pools (Coin, Gem, DamageNumber, ...), filled in the inspector.
    public PoolDefinition[] poolDefinitions;

    private Dictionary<string, ObjectPool> pools = new Dictionary<string, ObjectPool>();
    private Transform inactiveHolder;

    protected override void init() {
        // The isInit guard makes repeated init calls create only one holder.
        if (isInit) return;
        base.init();

        GameObject holder = new GameObject("InactivePoolHolder");
        // The holder is disabled before any instance is created under it, so those instances do
        // not run Awake or OnEnable until they are requested.
        holder.SetActive(false);
        holder.transform.SetParent(transform, false);
        inactiveHolder = holder.transform;
    }

    public IEnumerator LoadAsyncCoroutine() {
        if (poolDefinitions == null) yield break;

        foreach (PoolDefinition definition in poolDefinitions) {
            // Names that are already registered are skipped, so running the coroutine again keeps
            // the pools that exist.
            if (pools.ContainsKey(definition.name)) continue;
            if (definition.prefab == null) {
                Debug.LogError("ObjectPoolManager: pool " + definition.name + " has no prefab");
                continue;
            }

            // Each pool gets its own container, placed under the definition's parent or else under
            // the manager.
            Transform container = new GameObject(definition.name).transform;
            container.SetParent(definition.parent != null ? definition.parent : transform, false);

            ObjectPool pool = new ObjectPool(definition.name, definition.prefab, container, inactiveHolder, definition.growMode, false, null);
            pools[definition.name] = pool;
            pool.AddObjects(definition.initialSize);

            // Yielding after each pool spreads the instantiation cost over several frames.
            yield return null;
        }
    }

    public ObjectPool GetPool(string poolName) {
        ObjectPool pool;
        // An unknown name logs an error and leaves pool null, and that null is what callers
        // receive.
        if (!pools.TryGetValue(poolName, out pool)) {
            Debug.LogError("ObjectPoolManager: no pool named " + poolName);
        }
        return pool;
    }

    public GameObject RequestObject(string poolName) {
        ObjectPool pool = GetPool(poolName);
        return pool != null ? pool.RequestObject() : null;
    }

    public ObjectPool CreatePool(string poolName, GameObject prefab, Transform parent, int initialSize, ObjectPool.GrowMode growMode, bool worldPositionStays, Action<GameObject> onCreate, bool isAsync = false) {
        // An existing pool with the same name is destroyed gently first, then replaced under that
        // name.
        if (pools.ContainsKey(poolName)) {
            DestroyPool(poolName);
        }

        ObjectPool pool = new ObjectPool(poolName, prefab, parent, inactiveHolder, growMode, worldPositionStays, onCreate);
        pools[poolName] = pool;

        if (isAsync) {
            // The async fill adds one object per frame and stops early if the pool is destroyed in
            // the meantime.
            StartCoroutine(AddObjectsAsync(pool, initialSize));
        } else {
            pool.AddObjects(initialSize);
        }

        return pool;
    }

    private IEnumerator AddObjectsAsync(ObjectPool pool, int count) {
        for (int i = 0; i < count && !pool.IsDestroyed; i++) {
            pool.AddObjects(1);
            yield return null;
        }
    }

    // Free objects go now, objects in use when they are disabled.
    public void DestroyPool(string poolName) {
        ObjectPool pool;
        if (pools.TryGetValue(poolName, out pool)) {
            pools.Remove(poolName);
            pool.Destroy(false);
        }
    }

    public void DestroyPoolImmediate(string poolName) {
        ObjectPool pool;
        if (pools.TryGetValue(poolName, out pool)) {
            DestroyPoolImmediate(pool);
        }
    }

    public void DestroyPoolImmediate(ObjectPool pool) {
        if (pool == null) return;

        ObjectPool registered;
        // The pool is removed from the registry only if its name still maps to this pool, so a
        // newer pool with the same name is kept.
        if (pools.TryGetValue(pool.poolName, out registered) && registered == pool) {
            pools.Remove(pool.poolName);
        }
        pool.Destroy(true);
    }
}
