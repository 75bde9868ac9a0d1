/*
 * Calls SetActive only when the requested state differs from the object's own activeSelf flag.
 */
using UnityEngine;

public static class GameObjectExtensions {
    public static void SetActiveWithCheck(this GameObject gameObject, bool value) {
        if(gameObject.activeSelf != value) {
            gameObject.SetActive(value);
        }
    }
}
