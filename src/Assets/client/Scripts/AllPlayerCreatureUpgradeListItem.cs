/*
 * Upgrade row for all player creatures at once. It shows slot 0's level, the queen damage bonus
 * and the average damage, plus an upgrade button with its cost and average damage gain. Gold and
 * stat event handlers only set dirty flags, and LateUpdate redraws whatever is flagged once per
 * frame. A double-click or long press on the enabled button opens a panel of multi-level buttons
 * (10, 100 or 1000 levels, cut to what gold covers) that hides itself extraButtonVisibleTime
 * seconds after the last click. Every button passes its own upgradeLevels to
 * UpgradeSystem.UpdatePlayerCreatures.
 */
using UnityEngine;

public class AllPlayerCreatureUpgradeListItem : MonoBehaviour {

	/// <summary>
	/// Seconds the multi-level panel stays open after it is opened or a button is clicked.
	/// </summary>
	public float extraButtonVisibleTime = 3f;

	public tk2dUILayout parentLayout;
	public ToggleSprite backgroundToggleSprite;
	public tk2dTextMesh levelText;
	public tk2dTextMesh queenDamageText;
	public tk2dTextMesh averageDamageText;
	public UpgradeButton upgradeButton;
	public UpgradeButton[] extraUpgradeButtons;
	public Transform buttonsContainer;
	public GameObject extraUpgradeButtonsContainer;
	public tk2dUIItemEx upgradeButtonUiItemEx;
	public PlayerCreatureUpgradeList playerCreatureUpgradeList;
	public Transform thisTransform;
	public tk2dUILayout uiLayout;

	private bool isCreatureStatInfoRequireUpdate = false;
	private bool isButtonsRequireUpdate = false;
	private bool isAverageStatInfoRequireUpdate = false;
	/// <summary>
	/// Time.time of the last upgrade click or panel opening; the panel closes once this value plus
	/// extraButtonVisibleTime is reached.
	/// </summary>
	private float previousUpgradeButtonClickTime = -999f;
	private bool isActive = true;

	private void Awake() {
		upgradeButton.OnClickUIItem += UpgradeButtonClickHandler;
		upgradeButtonUiItemEx.OnDoubleClickUIItem += UpgradeButtonDoubleClickHandler;
		upgradeButtonUiItemEx.OnLongPressUIItem += UpgradeButtonLongPressHandler;
		// These two subscriptions last from Awake to OnDestroy, while the gold subscription
		// follows OnEnable and OnDisable, so stat changes are flagged even while the row is
		// disabled.
		PlayerCreatureSystem.Instance.OnCreatureSlotStatsRecalculated += PlayerCreatureSlotStatsRecalculatedHandler;
		PlayerCreatureSystem.Instance.OnAverageStatsRecalculated += PlayerCreatureAverageStatsRecalculatedHandler;

		foreach (UpgradeButton upgradeButton in extraUpgradeButtons) {
			upgradeButton.OnClickUIItem += UpgradeButtonClickHandler;
		}
	}

	private void Start() {
		extraUpgradeButtonsContainer.SetActive(false);

		// Calculate new sizes for this item
		uiLayout.SetBoundsLeft(parentLayout.GetBoundsLeft() + 10);
		uiLayout.SetBoundsRight(parentLayout.GetBoundsRight() - 10);
	}

	private void Update() {
		// With the default of 3, a panel opened or clicked at 10 s closes at 13 s.
		if (extraUpgradeButtonsContainer.activeSelf && previousUpgradeButtonClickTime + extraButtonVisibleTime <= Time.time) {
			this.extraUpgradeButtonsContainer.SetActive(false);
		}
	}

	private void LateUpdate () {
		if (isButtonsRequireUpdate == true) {
			UpdateButtons();
		}
		if (isCreatureStatInfoRequireUpdate == true) {
			UpdateCreatureStatInfo();
		}
		// A change in average stats also redraws the creature stat info.
		if (isAverageStatInfoRequireUpdate == true) {
			UpdateCreatureStatInfo();
			UpdateAverageStatInfo();
		}
	}

	private void OnEnable() {
		PlayerSystem.Instance.OnDisplayedGoldUpdated += PlayerGoldUpdatedHandler;
		// Gold may have changed while the row was disabled, so on enable the buttons and both stat
		// blocks are flagged for a redraw.
		PlayerGoldUpdatedHandler();
		isCreatureStatInfoRequireUpdate = true;
		isAverageStatInfoRequireUpdate = true;
	}

	private void OnDisable() {
		PlayerSystem.Instance.OnDisplayedGoldUpdated -= PlayerGoldUpdatedHandler;
	}

	private void OnDestroy() {
		PlayerCreatureSystem.Instance.OnCreatureSlotStatsRecalculated -= PlayerCreatureSlotStatsRecalculatedHandler;
		PlayerCreatureSystem.Instance.OnAverageStatsRecalculated -= PlayerCreatureAverageStatsRecalculatedHandler;
	}

	public void UpdateCreatureStatInfo() {
		UpdateLevelText(PlayerCreatureSystem.Instance.CreatureSlots[0].Level);
		UpdateQueenDamageText(FormulaCalculations.GetStatAllPlayerCreatureBonusFromAutoDamage());
		isCreatureStatInfoRequireUpdate = false;
	}

	public void UpdateButtons() {
		UpdateUpgradeButtons();
		isButtonsRequireUpdate = false;
	}

	public void UpdateAverageStatInfo() {
		UpdateAverageDamageText(PlayerCreatureSystem.Instance.AverageDamage);
		isAverageStatInfoRequireUpdate = false;
	}

	public void UpdateLevelText(int level) {
		var text = Language.Get("ui_textformat_level_colored");
		levelText.SetText(string.Format(text, level.ToString(), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
	}

	public void UpdateQueenDamageText(float damage) {
		var text = Language.Get("ui_textformat_queendpstodamage_colored");
		queenDamageText.SetText(string.Format(text, damage.ToString("0.0"),
			MonoSingleton<ColorSettingManager>.Instance.uiQueenDPSToDmgColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
	}

	public void UpdateAverageDamageText(double damage) {
		var text = Language.Get("ui_textformat_averagedamage_colored");
		averageDamageText.SetText(string.Format(text, damage.ToGameDisplayString(), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
	}

	public void UpdateUpgradeButtons() {
		CreatureSlot creatureSlot = PlayerCreatureSystem.Instance.CreatureSlots[0];

		// The single-level cost is taken from slot 0 only.
		double cost = FormulaCalculations.CalculateCreatureUpgradeCost(creatureSlot, creatureSlot.Level);
		upgradeButton.UpdateGoldText(cost);

		double totalDamage   = 0;
		int activeCreatures  = 0;
		for (int i = 0; i < PlayerCreatureSystem.Instance.CreatureSlots.Length; ++i)
		{
			if (!PlayerCreatureSystem.Instance.CreatureSlots[i].IsLocked)
			{
				totalDamage   += FormulaCalculations.CalculatePlayerCreatureDamageDifference(PlayerCreatureSystem.Instance.CreatureSlots[i], PlayerCreatureSystem.Instance.CreatureSlots[i].Level, PlayerCreatureSystem.Instance.CreatureSlots[i].Level + 1);
				activeCreatures++;
			}
		}
		// The damage gain is the one-level gain summed over unlocked slots, rounded, divided by
		// the number of unlocked slots and floored. For example, gains of 10.4 and 20.2 sum to
		// 30.6, which rounds to 31, and 31/2 floors to 15.
		totalDamage  = System.Math.Floor(System.Math.Round(totalDamage)/activeCreatures);
		string text  = "+ {0} Dmg";
		upgradeButton.UpdateButtonText2(string.Format(text, totalDamage.ToGameDisplayString()));

		// Affordability uses DisplayedGold, the same value whose updates trigger this redraw.
		if (PlayerSystem.Instance.DisplayedGold >= cost) {
			upgradeButton.IsEnabled = true;
		}
		else {
			upgradeButton.IsEnabled = false;
		}

		// The extra buttons are recomputed only while their panel is open.
		if (extraUpgradeButtonsContainer.activeSelf) {
			UpdateExtraUpgradeButtons();
		}
	}

	/// <summary>
	/// Fills three tiers of 10, 100 and 1000 levels with their summed costs, walking level by level
	/// up from the current one. At the first level gold cannot cover, the tier being filled becomes
	/// a max tier holding the affordable count, if that count is at least half the tier or is 2 to
	/// 4; otherwise the tier is dropped. Gold for 57 levels gives +10 and max +57. Gold for 30
	/// gives only +10, gold for 3 gives max +3, and gold for 1 gives nothing, which closes the
	/// panel.
	/// </summary>
	private void UpdateExtraUpgradeButtons() {
		CreatureSlot creatureSlot = PlayerCreatureSystem.Instance.CreatureSlots[0];
		// Calculate number of display buttons (less is better performance)
		int incrementSeries = 0; // used to track index for displayed increments
		double previousCost = 0;
		int previousUpgradeLevels = 0; // to keep track of potential upgrade levels
		double totalCost = 0; // track the current total cost for the upgrade series

		int displayedUpgrades = 0; // track how many of the displayed buttons are available
		int fullyUpgradedID = -1; // track ID of the button that was purchased (-1 if there is none)

		// Calculate the number of extra buttons to show
		int numButtons = 3; // 10, 100, 1000
		// Array of the potential upgrade levels based on displayed buttons
		int[] upgradeLevels = new int[numButtons];
		// Array of the costs of each upgrade level
		double[] costToUpgrade = new double[numButtons];

		for (int i = 0; i < numButtons; i++) {
			upgradeLevels[i] = Mathf.RoundToInt(Mathf.Pow(10f, (i + 1)));
			costToUpgrade[i] = 0;
		}

		for (int i = 0; i < upgradeLevels[numButtons-1]; i++) { // only go as high as the highest extra button
			totalCost = System.Math.Round(totalCost + FormulaCalculations.CalculateCreatureUpgradeCost(creatureSlot, creatureSlot.Level + i));
			// Once the player can't afford this amount, set the special multiple button to the last affordable amount, and end the loop
			if (PlayerSystem.Instance.DisplayedGold < totalCost) {
				if (i >= Mathf.RoundToInt(upgradeLevels[incrementSeries]*0.5f) || (i > 1 && i < 5)) { // buy max should always be visible after the column calculations have begun except for the first time
					upgradeLevels[incrementSeries] = i;
					// Subtracting the unaffordable level's cost leaves the total for the first i
					// levels, which gold does cover.
					costToUpgrade[incrementSeries] = System.Math.Round(totalCost - FormulaCalculations.CalculateCreatureUpgradeCost(creatureSlot, creatureSlot.Level + i));
					fullyUpgradedID = incrementSeries;
				}
				break;
			}

			previousCost = totalCost;
			previousUpgradeLevels = i+1;

			// A tier is complete when the affordable count reaches its size; its cost is stored
			// and filling moves on to the next tier.
			if (previousUpgradeLevels == upgradeLevels[incrementSeries]) {
				costToUpgrade[incrementSeries] = previousCost;
				incrementSeries++;
			}
		}

		for (int i = 0; i < numButtons; i++) { // remove high upgrade increments if we havent purchased the previous upgrade level
			// A zero cost marks a tier that was never reached. Filled tiers run contiguously from
			// tier 0, so the first displayedUpgrades entries are the ones shown.
			if (costToUpgrade[i] == 0) {
				upgradeLevels[i] = 0;
			}
			else {
				displayedUpgrades++;
			}
		}
		// Disable the upgrade menu if the player can't afford even the lowest upgrades
		if (displayedUpgrades < 1) {
			this.extraUpgradeButtonsContainer.SetActive(false);
		}

		for (int i = 0; i < extraUpgradeButtons.Length; i++) {
			if (i < displayedUpgrades) {
				// When there are more tiers than buttons, this offset skips the lowest tiers so
				// the highest ones show. With three tiers it is 0 whenever there are at least
				// three buttons.
				int numInactiveButtons = Mathf.Max(displayedUpgrades - extraUpgradeButtons.Length, 0);
				extraUpgradeButtons[i].upgradeLevels = upgradeLevels[i+numInactiveButtons];
				if (i+numInactiveButtons == fullyUpgradedID) { //If this is the fully upgraded button
					extraUpgradeButtons[i].UpdateButtonText2(string.Format("max\n+{0}", extraUpgradeButtons[i].upgradeLevels));
				} else { // anything else is normal
					extraUpgradeButtons[i].UpdateButtonText2("+" + extraUpgradeButtons[i].upgradeLevels);
				}

				double cost = costToUpgrade[i+numInactiveButtons];
				extraUpgradeButtons[i].UpdateGoldText(cost);

				extraUpgradeButtons[i].gameObject.SetActive(true);
			}
			else {
				extraUpgradeButtons[i].gameObject.SetActive(false);
			}
		}
	}

	private void PlayerCreatureSlotStatsRecalculatedHandler(CreatureSlot slot) {
		isCreatureStatInfoRequireUpdate = true;
	}

	private void PlayerCreatureAverageStatsRecalculatedHandler() {
		isAverageStatInfoRequireUpdate = true;
	}

	private void UpgradeButtonClickHandler(tk2dUIItem uiItem) {
		// The single and extra buttons share this handler. Each button's own upgradeLevels sets
		// how many levels to buy, and the click time keeps the panel open longer.
		UpgradeSystem.UpdatePlayerCreatures(uiItem.GetComponent<UpgradeButton>().upgradeLevels);
		previousUpgradeButtonClickTime = Time.time;
		playerCreatureUpgradeList.PlayCreatureUpgradeEffects();
	}

	private void PlayerGoldUpdatedHandler() {
		isButtonsRequireUpdate = true;
	}

	private void UpgradeButtonLongPressHandler(tk2dUIItem uiItem) {
		if (uiItem.GetComponent<SpriteButton>().IsEnabled == true) {
			uiItem.Exit();
			uiItem.Release();
			ShowExtraUpgradeButtons();
		}
	}

	private void UpgradeButtonDoubleClickHandler(tk2dUIItem uiItem) {
		if (uiItem.GetComponent<SpriteButton>().IsEnabled == true) {
			ShowExtraUpgradeButtons();
		}
	}

	private void ShowExtraUpgradeButtons() {
		UpdateExtraUpgradeButtons();
		extraUpgradeButtonsContainer.SetActive(true);
		previousUpgradeButtonClickTime = Time.time;
	}

	/// <summary>
	/// The inactive state swaps the upgrade label for the unlock label, hides the cost and damage
	/// texts, and switches off the background sprite.
	/// </summary>
	public void SetActive(bool active) {
		isActive = active;
		if (active) {
			upgradeButton.ShowUpgradeText();
			upgradeButton.ShowCostText();
			upgradeButton.ShowButtonText2();
		} else {
			upgradeButton.ShowUnlockText();
			upgradeButton.HideCostText();
			upgradeButton.HideButtonText2();
		}

		backgroundToggleSprite.IsEnabled = active;
	}
}
