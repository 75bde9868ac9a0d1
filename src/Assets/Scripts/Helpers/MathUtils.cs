using UnityEngine;

public static class MathUtils {
	// The point of the line origin + t * direction whose y is the given y.
	public static Vector3 CalculateLinearPositionAtY(Vector3 origin, Vector3 direction, float y) {
		if (Mathf.Approximately(direction.y, 0f)) {
			return new Vector3(origin.x, y, origin.z);
		}

		float t = (y - origin.y) / direction.y;
		return origin + direction * t;
	}
}
