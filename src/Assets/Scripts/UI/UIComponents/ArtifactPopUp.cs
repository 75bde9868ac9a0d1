/*
 * Shows one artifact's icon, name, level and current and next-level stats, and lets the player
 * upgrade it with relics or sell it for a gem cost in exchange for relics. SetArtifact stores the
 * artifact. Showing the popup runs PrepareBeforeShowPopUp, which resets the sell button and fills
 * every field through UpdateDisplay, and HidePopUp clears the artifact again. Init subscribes the
 * button handlers, which check balances against FormulaCalculations costs, update PlayerSystem and
 * ArtifactManager, then redraw or play effects.
 */
using UnityEngine;

public class ArtifactPopUp : PopUp
{
	public Transform content;

	public tk2dBaseSprite artifactIcon;

	public tk2dBaseSprite frameSprite;

	public tk2dTextMesh artifactNameText;

	public tk2dTextMesh descriptionText;

	public tk2dTextMesh levelNumberText;

	public IconText relicsUsed;

	public BuyButton upgradeButton;

	public ConfirmBuyButton sellButton;

	public tk2dTextMesh[] statsTextList;

	public tk2dTextMesh[] nextLevelStatsTextList;

	public SellArtifactEffect sellArtifactEffect;

	public GameObject levelMaxedPanel;

	/// <summary>
	/// Every handler acts on this artifact. SetArtifact sets it, HidePopUp resets it to null, and
	/// UpdateDisplay draws nothing while it is null.
	/// </summary>
	private Artifact currentDisplayedArtifact;

	/// <summary>
	/// Each call adds another subscription to the three button events, so this is meant to run once
	/// per instance. The sell effect is given the same icon the UI manager uses for the player
	/// relic counter.
	/// </summary>
	public override void Init()
	{
		base.Init();
		sellArtifactEffect.relicIcon = MonoSingleton<UIManager>.Instance.playerRelicText.icon;
		upgradeButton.OnClickUIItem += UpgradeButtonClickHandler;
		sellButton.OnClickUIItem += SellButtonClickHandler;
		sellButton.OnButtonModeChanged += SellButtonModeChangedHandler;
	}

	/// <summary>
	/// Only Enabled and AlternateEnabled relabel the sell button; any other mode keeps the label it
	/// last had.
	/// </summary>
	private void SellButtonModeChangedHandler(ThreeModeSprite.Mode mode)
	{
		switch (mode)
		{

			case ThreeModeSprite.Mode.Enabled:
				sellButton.buttonText1.SetText(Language.Get("ui_popup_artifact_buttontext_sell"));
				break;

			case ThreeModeSprite.Mode.AlternateEnabled:
				sellButton.buttonText1.SetText(Language.Get("ui_buttontext_confirm"));
				break;
		}
	}

	private void SellButtonClickHandler(tk2dUIItem uiItem)
	{
		// The gem cost comes from the total artifact count and this artifact's level, and both the
		// displayed and the actual gem balance must cover it.
		int sellCost = FormulaCalculations.CalculateSellArtifactCost(MonoSingleton<ArtifactManager>.Instance.ArtifactsCount, currentDisplayedArtifact.Level);
		if (sellCost <= PlayerSystem.Instance.DisplayedGems && sellCost <= PlayerSystem.Instance.Gems)
		{
			// SellArtifact returns the relics given back, and that amount goes to both the
			// player's relics and the sell effect.
			sellArtifactEffect.relicAmount = MonoSingleton<ArtifactManager>.Instance.SellArtifact(currentDisplayedArtifact);
			sellArtifactEffect.relicCount = 20;
			PlayerSystem.Instance.AddRelics(sellArtifactEffect.relicAmount);
			PlayerSystem.Instance.AddGems(-sellCost);
			PlayerSystem.Instance.AddDisplayedGems(-sellCost);
			AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", sellCost, "SellArtifact", currentDisplayedArtifact.data.analyticsName);
			sellArtifactEffect.gameObject.SetActive(true);
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ARTIFACT_SOLD);
		}
		else
		{
			MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(sellCost);
		}
	}

	private void UpgradeButtonClickHandler(tk2dUIItem uiItem)
	{
		if (upgradeButton.IsEnabled)
		{
			int upgradeCost = FormulaCalculations.CalculateUpgradeArtifactCost(currentDisplayedArtifact);
			// Both relic balances and the level cap are checked again at click time. A MaxLevel of
			// 0 passes as uncapped; with MaxLevel 5, Level 4 passes and Level 5 fails.
			if (upgradeCost <= PlayerSystem.Instance.DisplayedRelics && upgradeCost <= PlayerSystem.Instance.Relics && (currentDisplayedArtifact.MaxLevel == 0 || currentDisplayedArtifact.MaxLevel > currentDisplayedArtifact.Level))
			{
				PlayerSystem.Instance.AddRelics(-upgradeCost);
				PlayerSystem.Instance.AddDisplayedRelics(-upgradeCost);
				MonoSingleton<ArtifactManager>.Instance.UpgradeArtifact(currentDisplayedArtifact, upgradeCost);
				// Redrawn straight after the upgrade so the level, stats, costs and maxed panel
				// show the new level.
				UpdateDisplay();
				// The effect is placed 103.5 units below the frame sprite's world position and
				// parented to this popup.
				Vector3 position = frameSprite.transform.position + new Vector3(0f, -103.5f, 0f);
				MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Artifact_LevelUp, position, null, null, base.transform);
			}
		}
	}

	public override void HidePopUp()
	{
		base.HidePopUp();
		currentDisplayedArtifact = null;
	}

	public void SetArtifact(Artifact artifact)
	{
		currentDisplayedArtifact = artifact;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		// Reset to Enabled so the sell button starts with its sell label each time the popup
		// opens.
		sellButton.ButtonMode = ThreeModeSprite.Mode.Enabled;
		content.localScale = Vector3.one;
		UpdateDisplay();
	}

	public void UpdateDisplay()
	{
		if (currentDisplayedArtifact != null)
		{
			artifactIcon.SetSprite(currentDisplayedArtifact.Icon);
			frameSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetArtifactItemBackgroundSprite(currentDisplayedArtifact.parentSet.data.family));
			artifactNameText.SetText(currentDisplayedArtifact.Name);
			descriptionText.SetText(currentDisplayedArtifact.Description);
			string levelString;
			if (currentDisplayedArtifact.IsLevelMaxed)
			{
				// The format arguments are the level, the highlight color code and then white, so
				// the localized string can color the number.
				levelString = string.Format(Language.Get("ui_textformat_level_max_colored"), currentDisplayedArtifact.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
			}
			else
			{
				levelString = string.Format(Language.Get("ui_textformat_level_colored"), currentDisplayedArtifact.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
			}
			levelNumberText.SetText(levelString);
			relicsUsed.SetText(string.Format(Language.Get("ui_popup_artifact_textformat_relicgained"), MonoSingleton<ArtifactManager>.Instance.CalculateSellArtifactRelicRegained(currentDisplayedArtifact).ToString()));
			Stat[] stats = currentDisplayedArtifact.GetStats();
			// Rows beyond the artifact's stat count are blanked. With three rows and two stats,
			// rows 0 and 1 get descriptions and row 2 is empty.
			for (int i = 0; i < statsTextList.Length; i++)
			{
				if (stats.Length > i)
				{
					statsTextList[i].SetText(stats[i].GetDescription());
				}
				else
				{
					statsTextList[i].SetText("");
				}
			}
			if (currentDisplayedArtifact.IsLevelMaxed)
			{
				// A maxed artifact has no next level, so every next-level row shows a dash.
				for (int j = 0; j < nextLevelStatsTextList.Length; j++)
				{
					nextLevelStatsTextList[j].SetText("-");
				}
			}
			else
			{
				Stat[] nextLevelStats = currentDisplayedArtifact.GetNextLevelStats();
				for (int k = 0; k < nextLevelStatsTextList.Length; k++)
				{
					if (nextLevelStats.Length > k)
					{
						nextLevelStatsTextList[k].SetText(nextLevelStats[k].GetDescription());
					}
					else
					{
						nextLevelStatsTextList[k].SetText("");
					}
				}
			}
			if (currentDisplayedArtifact.IsLevelMaxed)
			{
				levelMaxedPanel.SetActive(true);
				upgradeButton.gameObject.SetActive(false);
			}
			else
			{
				levelMaxedPanel.SetActive(false);
				upgradeButton.gameObject.SetActive(true);
				int upgradeCost = FormulaCalculations.CalculateUpgradeArtifactCost(currentDisplayedArtifact);
				upgradeButton.UpdateCostText(upgradeCost);
				// Enabling uses only the displayed relic count; the click handler also checks the
				// real count.
				if (upgradeCost <= PlayerSystem.Instance.DisplayedRelics && (currentDisplayedArtifact.MaxLevel == 0 || currentDisplayedArtifact.MaxLevel > currentDisplayedArtifact.Level))
				{
					upgradeButton.IsEnabled = true;
				}
				else
				{
					upgradeButton.IsEnabled = false;
				}
			}
			int sellCost = FormulaCalculations.CalculateSellArtifactCost(MonoSingleton<ArtifactManager>.Instance.ArtifactsCount, currentDisplayedArtifact.Level);
			sellButton.UpdateCostText(sellCost);
			sellButton.IsEnabled = true;
		}
	}
}
