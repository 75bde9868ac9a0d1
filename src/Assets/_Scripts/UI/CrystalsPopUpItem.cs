/*
 * Drives one crystal entry in a pop-up. It dims or restores the icon, shows a count, and hands its
 * alert icon to the menu pop-up's crystal button.
 */
using UnityEngine;
public class CrystalsPopUpItem : MonoBehaviour
{
	public tk2dBaseSprite iconSprite;
	public ToggleSprite iconToggleSprite;
	public tk2dTextMesh amountText;
	public Color disabledSolidColor;
	public AlertIcon alertIcon;
	
	public void Init()
	{
		var popup = (MenuPopUp)MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
		// The menu pop-up is fetched from the pop-up manager on every call.
		popup.crystalButtonAlertIcon.AddChild(alertIcon);
	}
	
	public void SetActive(bool active)
	{
		iconToggleSprite.IsEnabled = active;
		if (active) {
			iconSprite.color = Color.white;
		} else {
			// When inactive, the icon takes the inspector-set solid colour instead of white.
			iconSprite.color = disabledSolidColor;
		}
	}
	
	public void SetAmount(int amount)
	{
		amountText.SetText(amount.ToString());
	}
	
	public void SetAlertIconActive(bool active)
	{
		alertIcon.SetActive(active);
	}
}
