/*
 * Maps 2D vectors to and from 3D for a View2D plane, and gives that plane's normal. Any view other
 * than XZ or YZ is treated as XY.
 */
using UnityEngine;

public static class View2DExtensions {
	public static Vector3 ToVector3(this Vector2 vector, View2D view) {
		switch (view) {
			// The 2D y goes to world z, and the left-out axis is set to 0.
			case View2D.XZ: return new Vector3(vector.x, 0f, vector.y);
			case View2D.YZ: return new Vector3(0f, vector.x, vector.y);
			default: return new Vector3(vector.x, vector.y, 0f);
		}
	}

	public static Vector2 ToVector2(this Vector3 vector, View2D view) {
		switch (view) {
			case View2D.XZ: return new Vector2(vector.x, vector.z);
			case View2D.YZ: return new Vector2(vector.y, vector.z);
			default: return new Vector2(vector.x, vector.y);
		}
	}

	public static Vector3 View2DToVector3Normal(this View2D view) {
		switch (view) {
			case View2D.XZ: return Vector3.up;
			case View2D.YZ: return Vector3.right;
			default: return Vector3.forward;
		}
	}
}
