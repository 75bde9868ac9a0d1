/*
 * Gift popup set by SetGift with a gem amount and a message type. The type picks the localized
 * title and message keys, so 2 gives ui_popup_gift_title_2, and closing plays a gem effect for the
 * amount.
 */
using UnityEngine;

public class GiftPopUp : PopUp {
	public tk2dTextMesh titleText;
	public tk2dTextMesh messageText;
	public IconText gemText;

	public SpriteButton claimButton;

	private int claimGemAmount;
	private int messageType = 1;

	public override void Init () {
		base.Init ();
	}

	protected override void CloseButtonClickHandler () {
		base.CloseButtonClickHandler ();
		// The second argument scales with the amount: 0 gives 10, 6000 gives 30, and 12000 or more
		// gives 50 because Lerp clamps.
		MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(claimGemAmount, Mathf.FloorToInt(Mathf.Lerp(10, 50, claimGemAmount / 12000f)), null, -40f);
	}
	
	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();

		titleText.SetText(Language.Get("ui_popup_gift_title_" + messageType, "Game"));
		messageText.SetText(Language.Get("ui_popup_gift_message_" + messageType, "Game"));

		gemText.SetText(claimGemAmount.ToString(), false);
	}

	public void SetGift(int gemAmount, int messageType) {
		claimGemAmount = gemAmount;
		this.messageType = messageType;
	}
}
