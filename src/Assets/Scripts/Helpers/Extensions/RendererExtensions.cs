/*
 * Stretches a renderer to cover a camera's view, and tests whether a renderer overlaps that view.
 * Both compare the renderer's world bounds with the world-space corners of the viewport.
 */
using UnityEngine;

public static class RendererExtensions {
	public enum CameraFitMode {
		None,
		StretchHorizontal,
		StretchVertical,
		StretchBoth,
	}

	// Scales the renderer so that its bounds cover the camera's view along the chosen axes.
	public static void FitToCamera(this Renderer renderer, Camera camera, CameraFitMode fitMode) {
		// The viewport corners (0,0) and (1,1) are converted at depth 0, and their x and y span
		// the visible world rectangle.
		Vector3 cameraMin = camera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
		Vector3 cameraMax = camera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
		Vector3 size = renderer.bounds.size;
		Vector3 scale = renderer.transform.localScale;

		bool horizontal = fitMode == CameraFitMode.StretchHorizontal || fitMode == CameraFitMode.StretchBoth;
		bool vertical = fitMode == CameraFitMode.StretchVertical || fitMode == CameraFitMode.StretchBoth;
		// A zero-size axis is skipped so there is no division by zero. Example: bounds 2 wide,
		// scale x 1 and a view 10 wide give scale x 5.
		if (horizontal && size.x > 0f) {
			scale.x *= (cameraMax.x - cameraMin.x) / size.x;
		}
		if (vertical && size.y > 0f) {
			scale.y *= (cameraMax.y - cameraMin.y) / size.y;
		}
		renderer.transform.localScale = scale;
	}

	// Whether the renderer's bounds overlap the (orthographic) camera's view.
	public static bool IsVisibleFrom(this Renderer renderer, Camera camera) {
		Vector3 cameraMin = camera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
		Vector3 cameraMax = camera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
		Bounds bounds = renderer.bounds;
		// The comparisons are inclusive, so bounds that only touch a view edge count as visible.
		return bounds.max.x >= cameraMin.x && bounds.min.x <= cameraMax.x
			&& bounds.max.y >= cameraMin.y && bounds.min.y <= cameraMax.y;
	}
}
