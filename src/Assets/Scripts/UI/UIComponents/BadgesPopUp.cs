/*
 * Prepares a badges pop-up just before it is shown. Two lines are filled from localized format
 * strings coloured with the stat highlight colour and white, and all six stat toggle buttons are
 * disabled.
 */
using UnityEngine;

public class BadgesPopUp : PopUp
{
	public IconText totalBadgesEarnedText;

	public IconText nextLevelBadgesText;

	public tk2dTextMesh nextUpgradePointText;

	public tk2dTextMesh totalUpgradePointsText;

	public ToggleSpriteButton allDamageSpriteButton;

	public ToggleSpriteButton allCritRateSpriteButton;

	public ToggleSpriteButton allCritDamageSpriteButton;

	public ToggleSpriteButton allBossDamageSpriteButton;

	public ToggleSpriteButton allSpeedSpriteButton;

	public ToggleSpriteButton goldDroppedSpriteButton;

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		nextUpgradePointText.SetText(string.Format(Language.Get("ui_popup_badges_textformat_nextpoint"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		// The point total is always passed as 0, so the format string's first slot is the count
		// and the two colour codes follow it.
		totalUpgradePointsText.SetText(string.Format(Language.Get("ui_popup_badges_textformat_points"), 0, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		allDamageSpriteButton.IsEnabled = false;
		allCritRateSpriteButton.IsEnabled = false;
		allCritDamageSpriteButton.IsEnabled = false;
		allBossDamageSpriteButton.IsEnabled = false;
		allSpeedSpriteButton.IsEnabled = false;
		goldDroppedSpriteButton.IsEnabled = false;
	}
}
