/*
 * Adds a cost panel and several text meshes to a toggle sprite button. Callers push the gold
 * amount into the cost label and switch which labels are visible. The enabled state is also
 * mirrored onto the cost background.
 */
using UnityEngine;

public class UpgradeButton : ToggleSpriteButton {

	public ToggleSprite costBackgroundSprite;
	public tk2dTextMesh goldText;
	[UnityEngine.Serialization.FormerlySerializedAsAttribute("damageText")]
	public tk2dTextMesh buttonText2;
	public IconText goldIconText;
	public tk2dTextMesh upgradeText;
	public tk2dTextMesh unlockText;
	
	public int upgradeLevels;
	
	/// <summary>
	/// Setting the state also sets it on costBackgroundSprite when one is assigned, so the cost
	/// panel always matches the button.
	/// </summary>
	public override bool IsEnabled {
		get {
			return base.IsEnabled;
		}
		set {
			base.IsEnabled = value;
			if(costBackgroundSprite != null) {
				costBackgroundSprite.IsEnabled = value;
			}
		}
	}

	public void UpdateGoldText( double gold ) {
		if(goldIconText != null) {
			goldIconText.SetText(gold.ToGameDisplayString(), false);
		}
	}

	public void UpdateButtonText2(string text) {
		if(buttonText2 != null) {
			buttonText2.SetText(text);
		}
	}
	
	/// <summary>
	/// upgradeText and unlockText take turns: each Show method turns one on and the other off. Both
	/// fields must be assigned for these calls.
	/// </summary>
	public void ShowUpgradeText() {
		upgradeText.gameObject.SetActive(true);
		unlockText.gameObject.SetActive(false);
	}
	
	public void ShowUnlockText() {
		upgradeText.gameObject.SetActive(false);
		unlockText.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// These toggles act on the whole GameObject, so the text keeps its value while hidden.
	/// </summary>
	public void HideButtonText2() {
		buttonText2.gameObject.SetActive(false);
	}
	
	public void ShowButtonText2() {
		buttonText2.gameObject.SetActive(true);
	}
	
	public void HideCostText() {
		goldText.gameObject.SetActive(false);
	}
	
	public void ShowCostText() {
		goldText.gameObject.SetActive(true);
	}
}
