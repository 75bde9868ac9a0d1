using System;
using UnityEngine;

/// <summary>
/// Section for automatically laying out a list.
/// </summary>
[System.Serializable]
public abstract class AutoLayoutSection {
    public float marginLeft;
    public float marginRight;
    public float marginTop;
    public float marginBottom;

    /// <summary>
    ///  Width excluding margins
    /// </summary>
    /// <value>The width.</value>
    public abstract float Width { get; }

    /// <summary>
    ///  Height excluding margins
    /// </summary>
    /// <value>The height.</value>
    public abstract float Height { get; }

    /// <summary>
    ///  Depth excluding margins
    /// </summary>
    /// <value>The depth.</value>
    public abstract float Depth { get; }

    /// <summary>
    /// Creates the section.
    /// </summary>
    /// <param name="parent">Parent.</param>
    /// <param name="bounds">Bounds that only excludes parent margins</param>
    public abstract void CreateSection(AutoVerticalLayout parent, Bounds bounds);
}

/// <summary>
/// An empty space used in an automatic vertical list layout.
/// </summary>

[System.Serializable]
public class EmptyLayoutSection : AutoLayoutSection {
    public float width;
    public float height;

    public override float Width {
        get {
            return width;
        }
    }

    public override float Height {
        get {
            return height;
        }
    }

    public override float Depth {
        get {
            return 0f;
        }
    }

    public override void CreateSection(AutoVerticalLayout parent, Bounds bounds) {
        // empty section does not need to do anything
    }
}

/// <summary>
/// An item for an automatic vertical list layout.
/// Contains a gameobject prefab and a fixed width and height.
/// </summary>
[System.Serializable]
public class GameObjectLayoutSection : AutoLayoutSection {
    public GameObject gameObjectPrefab;

    public float width;
    public float height;

    public override float Width {
        get {
            return width;
        }
    }

    public override float Height {
        get {
            return height;
        }
    }

    public override float Depth {
        get {
            return 0f;
        }
    }

    public override void CreateSection(AutoVerticalLayout parent, Bounds bounds) {
        GameObject instance = GameObject.Instantiate(gameObjectPrefab) as GameObject;
        instance.transform.SetParent(parent.transform);
        instance.transform.localPosition = bounds.center;
    }
}
