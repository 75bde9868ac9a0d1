/*
 * Returns the combined world bounds of all Renderers on the object and its children. With none, it
 * returns zero-size bounds at the origin.
 */
using UnityEngine;
public static class MonoBehaviourExtensions {
    public static Bounds GetBoundsIncludingChildren(this MonoBehaviour mono) {
		Bounds bound = new Bounds();
		foreach (Renderer renderer in mono.GetComponentsInChildren<Renderer>()) {
			// The first non-empty renderer replaces the default bounds instead of stretching them
			// from the origin.
			if (bound.size != Vector3.zero) {
				bound.Encapsulate(renderer.bounds);
			} else {
				bound = renderer.bounds;
			}
		}

        return bound;
    }
}
