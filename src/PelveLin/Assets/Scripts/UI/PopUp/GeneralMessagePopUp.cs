/*
 * Plain message popup whose title, message text and icon sprite are set by callers through these
 * three setters.
 */
using UnityEngine;

public class GeneralMessagePopUp : PopUp {
	public tk2dBaseSprite icon;
	public tk2dTextMesh messageText;

	public tk2dTextMesh titleText;
	public tk2dTextMesh closeButtonText;

	public void SetTitle(string title) {
		titleText.SetText(title);
	}

	public void SetMessage(string message) {
		messageText.SetText(message);
	}
	
	public void SetIcon(tk2dSpriteData sprite) {
		icon.SetSprite(sprite);
	}
}
