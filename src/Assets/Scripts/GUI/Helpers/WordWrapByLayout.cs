/*
 * Keeps the text mesh's word-wrap width equal to the layout's bounds width, floored to a whole
 * number, at Start and after every layout reshape.
 */
using UnityEngine;
public class WordWrapByLayout : MonoBehaviour {
	public tk2dTextMesh textMesh;
	public tk2dUILayout uiLayout;
	private void Start() {
		ResetWordWrap();

		uiLayout.OnReshape += LayoutReshapeHandler;
	}
	
	private void LayoutReshapeHandler(Vector3 minDelta, Vector3 maxDelta) {
		ResetWordWrap();
	}
	
	public void ResetWordWrap() {
		textMesh.wordWrapWidth = Mathf.FloorToInt(uiLayout.GetBoundsWidth());
	}
}
