/*
 * Shows the artifact damage bonus for three creature families, each line adding that family's
 * bonus to the all-creature bonus. The text is drawn on enable and again on each ArtifactManager
 * update while enabled. The subscription is skipped when the ArtifactManager instance is not
 * ready.
 */
using UnityEngine;

public class ArtifactDamageListItem : MonoBehaviour {

	public tk2dTextMesh artifactDamageText1;
	public tk2dTextMesh artifactDamageText2;
	public tk2dTextMesh artifactDamageText3;

	private void OnEnable() {
		// The text is drawn before subscribing, so it is current even when the manager is not
		// ready.
		UpdateArtifactDamageText();
		if (MonoSingleton<ArtifactManager>.isInstanceReady) {
			MonoSingleton<ArtifactManager>.Instance.OnArtifactsUpdated += UpdateArtifactDamageText;
		}
	}

	private void OnDisable() {
		if (MonoSingleton<ArtifactManager>.isInstanceReady) {
			MonoSingleton<ArtifactManager>.Instance.OnArtifactsUpdated -= UpdateArtifactDamageText;
		}
	}

	private void UpdateArtifactDamageText() {
		// Placeholders: 0 is the family name, 1 the percentage, 2 the family colour, 3 the
		// highlight colour and 4 white. A family bonus of 5 plus an all-creature bonus of 10 shows
		// as the name, then " : +15%", with the name and value coloured.
		string text = "{2}{0}{4} : {3}+{1}%{4}";

		// Family 1 pairs with the krill bonus, family 2 with crab and family 3 with lobster, each
		// added to the all-creature bonus.
		int damagePercentage = MonoSingleton<GlobalStatSystem>.Instance.AllKrillArtifactDamageIncrease + MonoSingleton<GlobalStatSystem>.Instance.AllCreatureArtifactDamageIncrease;
		artifactDamageText1.SetText(
			string.Format(text,
			              Language.Get("ui_text_family1"),
			              damagePercentage,
			              MonoSingleton<ColorSettingManager>.Instance.uiTextCrabFamily1Color.ToTk2dTextColorCode(),
			              MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(),
			              Color.white.ToTk2dTextColorCode()));

		damagePercentage = MonoSingleton<GlobalStatSystem>.Instance.AllCrabArtifactDamageIncrease + MonoSingleton<GlobalStatSystem>.Instance.AllCreatureArtifactDamageIncrease;
		artifactDamageText2.SetText(
			string.Format(text,
			              Language.Get("ui_text_family2"),
			              damagePercentage,
			              MonoSingleton<ColorSettingManager>.Instance.uiTextCrabFamily2Color.ToTk2dTextColorCode(),
			              MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(),
			              Color.white.ToTk2dTextColorCode()));

		damagePercentage = MonoSingleton<GlobalStatSystem>.Instance.AllLobsterArtifactDamageIncrease + MonoSingleton<GlobalStatSystem>.Instance.AllCreatureArtifactDamageIncrease;
		artifactDamageText3.SetText(
			string.Format(text,
			              Language.Get("ui_text_family3"),
			              damagePercentage,
			              MonoSingleton<ColorSettingManager>.Instance.uiTextCrabFamily3Color.ToTk2dTextColorCode(),
			              MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(),
			              Color.white.ToTk2dTextColorCode()));
	}
}
