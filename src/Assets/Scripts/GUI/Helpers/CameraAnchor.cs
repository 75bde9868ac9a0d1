/*
 * Places this object at one of nine anchor points on the screen of an orthographic camera. It does
 * this once at Start and again on every ResetAnchor call. ResetAnchor first picks a camera: the
 * assigned targetCamera, or else Camera.main if that camera is orthographic. It then turns pixels
 * into world units using the camera's ortho size and offsets the result from the camera's
 * position.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

[ExecuteInEditMode]
public class CameraAnchor : MonoBehaviour {
	
	private float screenY;
	private float screenX;
	public Camera targetCamera;
	/// <summary>
	/// World units per screen pixel, recomputed on each reset from orthoSize and the screen height.
	/// </summary>
	private float pixelFactor = 1f;
	public Transform mainCamera;
	public ScreenAnchor anchor = ScreenAnchor.Center;
	
	public float pixelInsetX=0;
	public float pixelInsetY=0;
	private float privInsetX=0;
	private float privInsetY=0;
	
	public float xTransform=0;
	public float yTransform=0;
	/// <summary>
	/// Half the visible world height. If no usable camera is found, it keeps its previous value,
	/// which defaults to 1.
	/// </summary>
	public float orthoSize=1;
	
	public bool viewOnUpdate=true;
	
	public enum ScreenAnchor {
		TopLeft,
		TopCenter,
		TopRight,
		CenterLeft,
		Center,
		CenterRight,
		BottomLeft,
		BottomCenter,
		BottomRight,
	};
	
	#region MonoBehaviour Event
	void Start() {
		ResetAnchor();
	}
	#endregion
	
	public void ResetAnchor(){
		screenY = Screen.height;
		screenX = Screen.width;
		
		// With no targetCamera and Camera.main missing or perspective, mainCamera and orthoSize
		// keep their previous values.
		if(targetCamera==null) {
			if(Camera.main==null) {
				Debug.Log("Main Camera not found. \n Camera must be TAGGED as \"MainCamera\" unless you want to set the ortho size manually or you prefer to use the default orthoSize as 1");
				Debug.Log("If you do not want to use the camera, check the script comments for more info.");
			}
			if(Camera.main!=null) {
				if(Camera.main.orthographic) {
					mainCamera = Camera.main.transform;
					orthoSize = Camera.main.orthographicSize;
				} else {
					Debug.Log("Camera is not set to orthographic!");
				}
			}
		} else {
			mainCamera = targetCamera.transform;
			orthoSize = targetCamera.orthographicSize;
		}
		// Example: orthoSize 5 on a 1080-pixel-tall screen gives 5/540 ≈ 0.00926 units per pixel,
		// so a 1920-pixel-wide screen spans orthoX ≈ 8.89 units either side of the camera.
		pixelFactor = orthoSize / (screenY / 2f); 
		Transform transform = this.gameObject.transform;
		float x = transform.position.x;
		float y  = transform.position.y;
		float orthoX = (screenX / 2f) * pixelFactor;
		float orthoY = (screenY / 2f) * pixelFactor;
		float camX = this.mainCamera != null ? this.mainCamera.position.x : 0f;
		float camY = this.mainCamera != null ? this.mainCamera.position.y : 0f;
		
		// Insets are given in pixels and scaled to world units. Right and top edges subtract them,
		// so positive insets move inward there. Left, bottom and centre positions add them.
		privInsetX = pixelInsetX*pixelFactor;
		privInsetY = pixelInsetY*pixelFactor;
		switch(anchor) {
		case ScreenAnchor.TopLeft:
			x = -orthoX + privInsetX;
			y = orthoY - privInsetY;
			break;
			case ScreenAnchor.CenterLeft:
			x = -orthoX + privInsetX;
			y = 0 + privInsetY;
			break;
			case ScreenAnchor.BottomLeft:
			x = -orthoX + privInsetX;
			y = -orthoY + privInsetY;
			break; 
			case ScreenAnchor.TopCenter:
			x = 0 + privInsetX;
			y = orthoY - privInsetY;
			break;
			case ScreenAnchor.Center:
			x = 0 + privInsetX;
			y = 0 + privInsetY;
			break;
			case ScreenAnchor.BottomCenter:
			x = 0 + privInsetX;
			y = -orthoY + privInsetY;
			break;
			case ScreenAnchor.TopRight:
			x = orthoX - privInsetX;
			y = orthoY - privInsetY;
			break;
			case ScreenAnchor.CenterRight:
			x = orthoX - privInsetX;
			y = 0 + privInsetY;
			break;
			case ScreenAnchor.BottomRight:
			x = orthoX - privInsetX;
			y = -orthoY + privInsetY;
			break;
		}
		// The anchor is relative to the camera position, plus the extra xTransform/yTransform
		// world offsets. Assigning a Vector2 sets z to 0.
		transform.position = new Vector2((x + camX + xTransform), (y + camY + yTransform));
	}
}
