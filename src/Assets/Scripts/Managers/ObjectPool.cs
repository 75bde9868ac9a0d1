/*
 * Keeps reusable instances of one prefab. Instances are created inactive, tagged with a
 * PooledObject component and handed out by RequestObject. An instance is free again once it is
 * inactive and not requested, so callers give objects back by disabling them. Destroy marks the
 * pool dead and removes the free instances; active ones destroy themselves when they are next
 * disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool {

    public enum GrowMode {
        AutoGrow,
        Fixed
    }

    // Marks a pooled instance: it is free again once it has been enabled and then disabled.
    public class PooledObject : MonoBehaviour {
        /// <summary>
        /// This back-reference lets OnDisable see whether the pool has been destroyed.
        /// </summary>
        [NonSerialized] public ObjectPool pool;
        /// <summary>
        /// The flag covers the gap between RequestObject and the caller's activation, so the same
        /// inactive object is not handed out twice.
        /// </summary>
        [NonSerialized] public bool isRequested;

        private void OnEnable() {
            // Activation clears the request flag, so the object counts as free again after its
            // next disable.
            isRequested = false;
        }

        private void OnDisable() {
            // Objects that were still in use when the pool was destroyed remove themselves here.
            if (pool != null && pool.isDestroyed) {
                Destroy(gameObject);
            }
        }
    }

    public string poolName;

    private readonly GameObject prefab;
    private readonly Transform parent;
    private readonly Transform inactiveHolder;
    private readonly GrowMode growMode;
    private readonly bool worldPositionStays;
    private readonly Action<GameObject> onCreate;
    private readonly List<PooledObject> objects = new List<PooledObject>();
    private bool isDestroyed;

    public ObjectPool(string poolName, GameObject prefab, Transform parent, Transform inactiveHolder, GrowMode growMode, bool worldPositionStays, Action<GameObject> onCreate) {
        this.poolName = poolName;
        this.prefab = prefab;
        this.parent = parent;
        this.inactiveHolder = inactiveHolder;
        this.growMode = growMode;
        this.worldPositionStays = worldPositionStays;
        this.onCreate = onCreate;
    }

    public bool IsDestroyed { get { return isDestroyed; } }

    // Hands out an inactive instance; the caller sets it up and activates it.
    public GameObject RequestObject() {
        if (isDestroyed) return null;

        for (int i = 0; i < objects.Count; i++) {
            PooledObject member = objects[i];
            // Destroyed instances compare equal to null in Unity. They are dropped, and i is
            // stepped back so the next element is not skipped.
            if (member == null) {
                objects.RemoveAt(i--);
                continue;
            }
            if (member.gameObject.activeSelf) {
                // An active object is in use, so its request has been taken up and the flag is
                // cleared.
                member.isRequested = false;
                continue;
            }
            if (!member.isRequested) {
                member.isRequested = true;
                return member.gameObject;
            }
        }

        // A Fixed pool returns null when every instance is taken; an AutoGrow pool creates a new
        // one.
        if (growMode == GrowMode.Fixed) return null;

        PooledObject created = CreateObject();
        created.isRequested = true;
        return created.gameObject;
    }

    public void AddObjects(int count) {
        for (int i = 0; i < count && !isDestroyed; i++) {
            CreateObject();
        }
    }

    // Instantiated under an inactive holder so that no Awake/OnEnable runs before the first request.
    private PooledObject CreateObject() {
        GameObject instance = UnityEngine.Object.Instantiate(prefab, inactiveHolder);
        instance.name = prefab.name;
        instance.SetActive(false);
        // The instance is moved to the real parent only after SetActive(false), so an active
        // parent does not enable it.
        instance.transform.SetParent(parent, worldPositionStays);

        PooledObject member = instance.AddComponent<PooledObject>();
        member.pool = this;
        objects.Add(member);

        if (onCreate != null) onCreate(instance);

        return member;
    }

    // immediate: destroy the objects in use too; otherwise they are destroyed when disabled.
    public void Destroy(bool immediate) {
        isDestroyed = true;
        foreach (PooledObject member in objects) {
            if (member == null) continue;
            // Without immediate, only the inactive, unrequested objects are destroyed now; active
            // ones are left for OnDisable.
            if (immediate || (!member.gameObject.activeSelf && !member.isRequested)) {
                UnityEngine.Object.Destroy(member.gameObject);
            }
        }
        // Clearing the list means later requests find no members, and RequestObject already
        // returns null once isDestroyed is set.
        objects.Clear();
    }
}
