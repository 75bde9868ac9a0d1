using System.Collections.Generic;
using UnityEngine;

public abstract class Area : MonoBehaviour
{
    private string thisAreaName = string.Empty;
    private GameObject thisGameObject;

    //  Name of the area
    public string AreaName
    {
        get
        {
            // The name is cached only once Awake has stored the GameObject. Before that, each read
            // falls back to gameObject.name.
            if (thisAreaName != string.Empty)
                return thisAreaName;

            if (thisGameObject != null)
            {
                thisAreaName = thisGameObject.name;
                return thisAreaName;
            }

            return gameObject.name;
        }
    }

    //  A list of all the areas currently on this scene
    static Dictionary<string, Area> areas = null;

    public static Area GetArea(string areaName)
    {
        // Returns null for an unknown name, and also before any area has run Awake.
        if (areas != null && areas.ContainsKey(areaName)) return areas[areaName];
        return null;
    }

    //  Count how many areas we have on this scene
    public static int Count { get { return areas.Count; } }

    //  Initializing the areas on the scene, save it on another static list to avoid collision during gameplay
    protected virtual void Awake()
    {
        thisGameObject = gameObject;
        if (areas == null) areas = new Dictionary<string, Area>();
        // With a duplicate name, the first area keeps the slot. Later ones are deactivated and
        // never registered.
        if (areas.ContainsKey(AreaName))
        {
            Debug.Log("Area name [" + AreaName + "] already exists! Disabling this area!");
            gameObject.SetActive(false);
            return;
        }
        areas.Add(AreaName, this);
    }

    public void SetPosition(Transform t)
    {
        t.position = transform.position;
    }

    public void SetRandomPosition(Transform t)
    {
        t.position = GetRandomPosition();
    }

    //  Return a random position on this area
    public abstract Vector3 GetRandomPosition();

    //  Check if this point is inside the area or not
    public abstract bool IsPointInsideArea(Vector3 point);

    //  Remove from the scene-local static list upon destruction
    void OnDestroy()
    {
        Area registered;
        // Removes the entry only if it is this instance, so destroying a rejected duplicate leaves
        // the original registered.
        if (areas.TryGetValue(AreaName, out registered) && registered == this)
            areas.Remove(AreaName);
    }
}
