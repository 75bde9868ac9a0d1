/*
 * Keeps the host GameObject alive across scene loads.
 */
using UnityEngine;

public class DontDestroyOnLoadObject : MonoBehaviour {
    private void Awake() {
        Object.DontDestroyOnLoad(this.gameObject);
    }
}
