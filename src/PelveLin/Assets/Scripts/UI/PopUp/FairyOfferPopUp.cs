/*
 * Popup for a paid fairy offer. SetFairyOffer must come before showing, PrepareBeforeShowPopUp
 * fills text, icon and shop prices from the offer's data, and the yes button buys the offer. While
 * shown, it keeps an optional gems label in step with the player's displayed gems through an event
 * subscribed on show and removed on hide.
 */
using UnityEngine;

public class FairyOfferPopUp : OptionPopUp {
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dBaseSprite iconSprite;
	public tk2dBaseSprite iconSpriteTop;
	public tk2dTextMesh costText;
	public tk2dTextMesh extraText;
	public IconText currentGemsText;

	protected OfferFairy.Offer currentFairyOffer;
	
	public void SetFairyOffer(OfferFairy.Offer offer) {
		currentFairyOffer = offer;
	}

	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();
		
		titleText.SetText(MonoSingleton<FairyManager>.Instance.GetFairyOfferTitle(currentFairyOffer));
		descriptionText.SetText(MonoSingleton<FairyManager>.Instance.GetFairyOfferDescription(currentFairyOffer));

		FairyOfferData fairyOfferData = MonoSingleton<FairyManager>.Instance.GetFairyOfferData(currentFairyOffer);
		ShopItem fairyShopItem = MonoSingleton<ShopManager>.Instance.FindItem(fairyOfferData.shopItemIdentifier);
		// If the shop item is not found, costText keeps whatever it showed before.
		if (fairyShopItem != null) {
			costText.SetText(fairyShopItem.FormattedPrice);
		}
		
		iconSprite.SetSprite(fairyOfferData.iconSprite);

		// extraText is optional. It shows the related item's price only when the offer names one
		// and the shop finds it.
		if (extraText != null && !string.IsNullOrEmpty(fairyOfferData.relatedShopItemIdentifier)) {
			ShopItem otherShopItem = MonoSingleton<ShopManager>.Instance.FindItem(fairyOfferData.relatedShopItemIdentifier);
			if (otherShopItem != null) {
				extraText.SetText(otherShopItem.FormattedPrice);
			}
		}

		UpdateCurrentGems();
	}
	
	protected override void YesButtonClickHandler() {
		base.YesButtonClickHandler();
		
		// The purchase is requested after the base yes handling has run.
		MonoSingleton<FairyManager>.Instance.BuyFairyOffer(currentFairyOffer);
	}

	public override void ShowPopUp() {
		base.ShowPopUp();

		if(currentGemsText != null) {
			PlayerSystem.Instance.OnDisplayedGemsUpdated += UpdateCurrentGems;
		}
	}

	public override void HidePopUp() {
		base.HidePopUp();

		if (currentGemsText != null) {
			PlayerSystem.Instance.OnDisplayedGemsUpdated -= UpdateCurrentGems;
		}
	}

	void UpdateCurrentGems() {
		if (currentGemsText != null) {
			currentGemsText.SetText(PlayerSystem.Instance.DisplayedGems.ToString(), false);
		}
	}
}
