// Replacement for Cartoon FX's CFX_SpawnSystem (JMO): a singleton pool that reuses inactive clones of a prefab.
using System.Collections.Generic;
using UnityEngine;

public class CFX_SpawnSystem : MonoBehaviour
{
    private static CFX_SpawnSystem instance;

    private readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    private static CFX_SpawnSystem Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<CFX_SpawnSystem>();
                if (instance == null)
                {
                    GameObject go = new GameObject("CFX_SpawnSystem");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<CFX_SpawnSystem>();
                }
            }
            return instance;
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public static GameObject GetNextObject(GameObject sourceObj, bool activateObject = true)
    {
        if (sourceObj == null)
        {
            Debug.LogError("CFX_SpawnSystem: no prefab given");
            return null;
        }
        return Instance.NextObject(sourceObj, activateObject);
    }

    private GameObject NextObject(GameObject prefab, bool activate)
    {
        List<GameObject> pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new List<GameObject>();
            pools[prefab] = pool;
        }
        pool.RemoveAll(clone => clone == null);

        GameObject result = pool.Find(clone => !clone.activeSelf);
        if (result == null)
        {
            result = Instantiate(prefab);
            result.transform.SetParent(transform, false);
            pool.Add(result);
        }
        result.SetActive(activate);
        return result;
    }
}
