/*
 * Spawns a pooled creature at a random point of an area each time the slot's interval passes,
 * while auto-spawn is enabled and a monster is active.
 */
using UnityEngine;

public class AutoSpawnCreature : MonoBehaviour {

    public IAutoSpawnCreatureSlot slot;
    public Area autoSpawnArea;
    public ObjectPool objectPool;

    private float previousSpawnTime;

    private void Update() {
        if (slot == null || !slot.IsAutoSpawnEnabled || slot.AutoSpawnInterval <= 0f) return;
        if (Time.time - previousSpawnTime < slot.AutoSpawnInterval) return;
        if (MonsterSystem.Instance.ActiveMonster == null) return;

        // The timestamp is reset only when a spawn happens, so time spent with no active monster
        // still counts toward the next spawn.
        previousSpawnTime = Time.time;
        CreatureSpawnManager.Instance.SpawnAutoCreature(autoSpawnArea.GetRandomPosition(), objectPool);
    }

    public void RandomizeStartTime() {
        float interval = slot != null ? slot.AutoSpawnInterval : 0f;
        // Backdating by a random part of the interval staggers spawners that start together.
        previousSpawnTime = Time.time - Random.Range(0f, interval);
    }

    public void ResetPreviousSpawnTime() {
        previousSpawnTime = Time.time;
    }
}
