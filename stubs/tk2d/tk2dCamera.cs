// Replacement for 2D Toolkit: tk2dCamera, reporting the world area its Camera shows.
using UnityEngine;

public class tk2dCamera : MonoBehaviour {
	public Rect ScreenExtents {
		get {
			Camera cam = GetComponent<Camera>();
			if (cam == null) {
				Vector3 p = transform.position;
				return new Rect(p.x - Screen.width / 2f, p.y - Screen.height / 2f, Screen.width, Screen.height);
			}
			Vector3 min = cam.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
			Vector3 max = cam.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
			return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
		}
	}
}
