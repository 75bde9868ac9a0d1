/*
 * Draws a circle as 32 gizmo line segments in the plane that is perpendicular to the given normal.
 */
using UnityEngine;

public static class GizmosEx {
	private const int SEGMENTS = 32;

	public static void DrawWireCircle(Vector3 center, float radius, Vector3 normal) {
		// Crossing with up, or with right when the normal is nearly vertical, avoids the zero
		// vector that parallel axes would give.
		Vector3 axisA = Vector3.Cross(normal, Mathf.Abs(normal.y) < 0.99f ? Vector3.up : Vector3.right).normalized * radius;
		Vector3 axisB = Vector3.Cross(normal.normalized, axisA);
		Vector3 previousPoint = center + axisA;
		for (int i = 1; i <= SEGMENTS; i++) {
			float angle = i * 2f * Mathf.PI / SEGMENTS;
			Vector3 point = center + axisA * Mathf.Cos(angle) + axisB * Mathf.Sin(angle);
			Gizmos.DrawLine(previousPoint, point);
			previousPoint = point;
		}
	}
}
