/*
 * Sets one component of a transform's world or local position, and empties a transform of its
 * children.
 */
using UnityEngine;

public static class TransformExtensions {
	public static void SetPositionX(this Transform transform, float x) {
		// Transform.position returns a struct copy, so the component is changed on the copy and
		// written back. Assigning to transform.position.x directly does not compile.
		Vector3 position = transform.position;
		position.x = x;
		transform.position = position;
	}

	public static void SetPositionY(this Transform transform, float y) {
		Vector3 position = transform.position;
		position.y = y;
		transform.position = position;
	}

	public static void SetPositionZ(this Transform transform, float z) {
		Vector3 position = transform.position;
		position.z = z;
		transform.position = position;
	}

	public static void SetLocalPositionX(this Transform transform, float x) {
		Vector3 position = transform.localPosition;
		position.x = x;
		transform.localPosition = position;
	}

	public static void SetLocalPositionY(this Transform transform, float y) {
		Vector3 position = transform.localPosition;
		position.y = y;
		transform.localPosition = position;
	}

	public static void SetLocalPositionZ(this Transform transform, float z) {
		Vector3 position = transform.localPosition;
		position.z = z;
		transform.localPosition = position;
	}

	// Detaches and destroys every child, so the transform is empty at once.
	public static void ClearChildren(this Transform transform) {
		// The loop runs backwards because SetParent(null) removes the child from this transform at
		// once, which shifts the later indices down.
		for (int i = transform.childCount - 1; i >= 0; i--) {
			Transform child = transform.GetChild(i);
			// Detaching matters because Object.Destroy only takes effect at the end of the frame,
			// and childCount would otherwise still count these children.
			child.SetParent(null);
			Object.Destroy(child.gameObject);
		}
	}
}
