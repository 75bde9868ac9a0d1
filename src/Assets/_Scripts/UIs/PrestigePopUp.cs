/*
 * Shows how many relics a prestige would award, split into queen levels, distance progress and a
 * mutation bonus, and offers two actions. A normal prestige calls GameManager.Prestige with a
 * reset, and a 500-gem prestige calls it without one. Init hooks up the three buttons, and each
 * showing recomputes every figure from the current game state.
 */
using GameAnalyticsSDK;
using UnityEngine.Serialization;

public class PrestigePopUp : PopUp
{
	[FormerlySerializedAs("queenSkillsText")]
	public IconText queenLevelsText;

	public IconText distanceReachedText;

	public IconText mutationBonusText;

	public IconText totalDnaText;

	public tk2dTextMesh titleText;

	public SpriteButton prestigeButton;

	public SpriteButton cancelButton;

	public BuyButton premiumPrestigeButton;

	public override void Init()
	{
		base.Init();
		prestigeButton.OnClick += PrestigeButtonClickHandler;
		cancelButton.OnClick += CancelButtonClickHandler;
		premiumPrestigeButton.OnClick += PrestigeNoResetButtonClickHandler;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		int queenLevelsRelics = FormulaCalculations.CalculateRelicsForTotalQueenLevels(AutoCreatureSystem.Instance.GetTotalLevels());
		int progressRelics = FormulaCalculations.CalculateRelicsForProgress(PlayerSystem.Instance.Progress);
		// The mutation bonus is computed from the sum of the first two parts. The total comes from
		// a separate formula on the same inputs, not from adding the displayed parts.
		int mutationBonusRelics = FormulaCalculations.CalculateRelicsForMutationBonus(queenLevelsRelics + progressRelics);
		int totalRelics = FormulaCalculations.CalculateTotalRelicsAmount(AutoCreatureSystem.Instance.GetTotalLevels(), PlayerSystem.Instance.Progress);
		queenLevelsText.SetText(queenLevelsRelics.ToString());
		distanceReachedText.SetText(progressRelics.ToString());
		mutationBonusText.SetText(mutationBonusRelics.ToString());
		totalDnaText.SetText(totalRelics.ToString());
		// The cost shown is 500, the same price the no-reset handler checks.
		premiumPrestigeButton.UpdateCostText(500.0);
		Tk2dExtensions.SetText(titleText, string.Format(Language.Get("ui_textformat_prestigerank"), PlayerSystem.Instance.PrestigeCount));
	}

	private void PrestigeButtonClickHandler()
	{
		MonoSingleton<GameManager>.Instance.Prestige(isReset: true);
	}

	private void CancelButtonClickHandler()
	{
		HidePopUp();
	}

	private void PrestigeNoResetButtonClickHandler()
	{
		// Both the displayed and the actual gem counts must reach 500. Then 500 is taken from
		// both, a prestige without reset runs, and the spend is logged as a sink. Otherwise the
		// not-enough-gems pop-up asks for 500.
		if (PlayerSystem.Instance.DisplayedGems >= 500 && PlayerSystem.Instance.Gems >= 500.0)
		{
			PlayerSystem.Instance.AddGems(-500);
			PlayerSystem.Instance.AddDisplayedGems(-500);
			MonoSingleton<GameManager>.Instance.Prestige(isReset: false);
			AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", 500f, "SuperEcdysis", "SuperEcdysis");
		}
		else
		{
			MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(500);
		}
	}
}
