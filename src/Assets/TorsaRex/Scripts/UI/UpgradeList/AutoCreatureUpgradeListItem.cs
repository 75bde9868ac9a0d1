/*
 * Drives one row of the auto creature upgrade list: it shows an AutoCreatureSlot's name, level,
 * damage, thumbnail, skill icons and digging state, and turns clicks into upgrades, skill
 * purchases and evolutions. Init wires button, gold and PollingHelper events once, then
 * AssignCreatureSlot binds a slot and redraws everything immediately. Later slot and gold events
 * only set dirty flags, which the late-update callback turns into one redraw per pass. A long
 * press or double click opens a panel of bulk upgrade buttons sized to DisplayedGold, and the
 * update callback closes it after extraButtonVisibleTime.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A UI item for an auto creature upgrade list.
/// </summary>
public class AutoCreatureUpgradeListItem : MonoBehaviour {
    /// <summary>
    /// Icon width in local units; with SKILL_ICON_SPACING it gives a stride of 55.2 + 3 = 58.2 per
    /// icon, used both to place the icons and to position nextSkillText over one of them.
    /// </summary>
    private const float SKILL_ICON_SIZE = 55.2f;
    private const float SKILL_ICON_SPACING = 3f;

    public AutoCreatureUpgradeList parentList;

    public tk2dUILayout uiLayout;

    public tk2dUIItem listItem;
    public ToggleSprite backgroundToggleSprite;
    public ToggleSprite frameToggleSprite;

    public GameObject normalFrameObject;
    public GameObject evolvedFrameObject;

    public tk2dUILayout creatureIconLayout;

    public tk2dTextMesh nameText;
    public tk2dTextMesh levelText;
    public tk2dTextMesh familyText;
    public tk2dTextMesh damageText;

    public tk2dSprite creatureThumbnailSprite;

    public UpgradeButton upgradeButton;
    public BuyButton learnSkillButton;
    public BuyButton evolveButton;
    /// <summary>
    /// Bulk upgrade buttons; UpdateExtraButtons sets each one's upgradeLevels, and
    /// UpgradeButtonClickHandler, shared with the main upgrade button, reads it when clicked.
    /// </summary>
    public UpgradeButton[] extraUpgradeButtons;
    public Transform buttonsContainer;
    public GameObject extraUpgradeButtonsContainer;

    public GameObject skillIconPrefab;
    public Transform skillIconContainer;
    public tk2dTextMesh nextSkillText;

    public AlertIcon alertIcon;
    public tk2dUIItemEx upgradeButtonUiItemEx;
    /// <summary>
    /// Seconds the bulk panel stays open after it is opened or after the last upgrade click,
    /// checked each frame in UpdateHandler.
    /// </summary>
    public float extraButtonVisibleTime = 3f;
    /// <summary>
    /// Time of the last upgrade click or panel opening; starting far in the past means the timeout
    /// counts as already elapsed.
    /// </summary>
    private float previousUpgradeButtonClickTime = -999f;

    public tk2dBaseSprite diggingIndicatorSprite;
    public GameObject diggingAvailableSpriteObject;
    public GameObject diggingProgressSpriteObject;
    public GameObject diggingCompleteSpriteObject;

    private AutoCreatureSlot ownerSlot;

    /// <summary>
    /// One sprite per creature skill plus a final evolution icon in the last slot, rebuilt by
    /// ResetCreatureSkillIcons.
    /// </summary>
    private tk2dBaseSprite[] skillIcons;

    /// <summary>
    /// Dirty flags set by events and cleared by the matching Update method, so several events in
    /// one frame lead to a single redraw in LateUpdateHandler.
    /// </summary>
    private bool isCreatureStatInfoRequireUpdate;
    private bool isCreatureDisplayInfoRequireUpdate;
    private bool isButtonsRequireUpdate;

    private bool isInit;

    /// <summary>
    /// False selects the grayscale thumbnail and disables the background and frame toggle sprites;
    /// changed only through SetActive.
    /// </summary>
    private bool isActive = true;

    #region Unity Callbacks

    // Use this for initialization
    private void Awake() {
        Init();
    }

    /// <summary>
    /// Initializes the item component.
    /// </summary>
    public void Init() {
        // Init is also called from AssignCreatureSlot, SetActive and the Update methods, so they
        // work even when Awake has not run yet; the flag keeps every handler from being added
        // twice.
        if (isInit) {
            return;
        }

        // The bulk panel starts hidden with the buttons container at z 0, the same state
        // UpdateHandler restores when the panel times out.
        extraUpgradeButtonsContainer.SetActive(false);
        //reset unintential z-pos change in prefab. possible mistake ?
        buttonsContainer.SetLocalPositionZ(0);

        Singletons.UIManager.queenTabAlertIcon.AddChild(alertIcon);

        listItem.OnClickUIItem += ListItemClickHandler;

        // The main and extra upgrade buttons share one handler, which reads the level count from
        // the clicked button's UpgradeButton component.
        upgradeButton.OnClickUIItem += UpgradeButtonClickHandler;
        learnSkillButton.OnClickUIItem += LearnSkillButtonClickHandler;
        evolveButton.OnClickUIItem += EvolveButtonClickHandler;

        foreach (UpgradeButton ub in extraUpgradeButtons) {
            ub.OnClickUIItem += UpgradeButtonClickHandler;
        }

        upgradeButtonUiItemEx.OnDoubleClickUIItem += UpgradeButtonDoubleClickHandler;
        upgradeButtonUiItemEx.OnLongPressUIItem += UpgradeButtonLongPressHandler;

        PlayerSystem.Instance.OnDisplayedGoldUpdated += PlayerGoldUpdatedHandler;

        // Per-frame work comes from PollingHelper events; they are removed in OnDestroy, and each
        // handler also removes itself if it runs after this object is destroyed.
        Singletons.PollingHelper.OnUpdate += UpdateHandler;
        Singletons.PollingHelper.OnLateUpdate += LateUpdateHandler;

        // Only sets the buttons flag, so the first late update refreshes the buttons against the
        // current gold.
        PlayerGoldUpdatedHandler();
        isInit = true;
    }

    private void OnDestroy() {
        PlayerSystem.Instance.OnDisplayedGoldUpdated -= PlayerGoldUpdatedHandler;

        // Only a bound slot has handlers to remove.
        if (ownerSlot != null) {
            ownerSlot.OnStatsRecalculated -= OwnerSlotStatsRecalculatedHandler;
            ownerSlot.OnUnlocked -= OwnerSlotUnlocked;
            ownerSlot.OnCreatureChanged -= OwnerSlotCreatureChangedHandler;
        }

        // The polling handlers are removed only while the PollingHelper singleton reports itself
        // ready.
        if (MonoSingleton<PollingHelper>.isInstanceReady) {
            Singletons.PollingHelper.OnUpdate -= UpdateHandler;
            Singletons.PollingHelper.OnLateUpdate -= LateUpdateHandler;
        }

        // Stops the looping digging sequences, which target these transforms, so they do not keep
        // running once the item is destroyed.
        diggingCompleteSpriteObject.transform.DOKill();
        diggingProgressSpriteObject.transform.DOKill();
    }

    /// <summary>
    /// Update callback. Main purpose is mainly to close extraupgrade button window.
    /// </summary>
    private void UpdateHandler() {
        // Unity's overloaded equality treats a destroyed object as null; a handler still called
        // after destruction unsubscribes itself and does nothing else.
        if (this == null) {
            Singletons.PollingHelper.OnUpdate -= UpdateHandler;
            return;
        }
        // Closes the bulk panel once extraButtonVisibleTime has passed since the last click; a
        // click at 10 s with 3 s visible hides it on the first frame with Time.time at or past 13
        // s.
        if (extraUpgradeButtonsContainer.activeSelf 
            && previousUpgradeButtonClickTime + extraButtonVisibleTime <= Time.time) {
            extraUpgradeButtonsContainer.SetActive(false);
            // Undoes the forward z shift made in ShowExtraUpgradeButtons.
            buttonsContainer.SetLocalPositionZ(0);
        }
    }

    /// <summary>
    /// Main LateUpdate callback. Updates the UI after certain interval to improve frame rate.
    /// </summary>
    private void LateUpdateHandler() {
        if (this == null) {
            Singletons.PollingHelper.OnLateUpdate -= LateUpdateHandler;
            return;
        }

        // Each part is redrawn only if its flag was set since the last pass; the Update methods
        // clear their own flags.
        if (isCreatureStatInfoRequireUpdate) {
            UpdateCreatureStatInfo();
        }

        if (isCreatureDisplayInfoRequireUpdate) {
            UpdateCreatureDisplayInfo();
        }

        if (isButtonsRequireUpdate) {
            UpdateButtons();
        }
    }

    private void OnEnable() {
        // Forces a button refresh on the next late update after the item is enabled again.
        isButtonsRequireUpdate = true;
    }

    #endregion

    /// <summary>
    /// Assigns the creature slot to display with.
    /// </summary>
    /// <param name="slot">CreatureSlot instance.</param>
    public void AssignCreatureSlot(AutoCreatureSlot slot) {
        Init();

        // Removing the old slot's handlers keeps a reused item from reacting to a slot it no
        // longer shows.
        if (ownerSlot != null) {
            //old slot cleanup
            ownerSlot.OnStatsRecalculated -= OwnerSlotStatsRecalculatedHandler;
            ownerSlot.OnUnlocked -= OwnerSlotUnlocked;
            ownerSlot.OnCreatureChanged -= OwnerSlotCreatureChangedHandler;
        }

        ownerSlot = slot;

        ownerSlot.OnStatsRecalculated += OwnerSlotStatsRecalculatedHandler;
        ownerSlot.OnUnlocked += OwnerSlotUnlocked;
        ownerSlot.OnCreatureChanged += OwnerSlotCreatureChangedHandler;

        // Redraws at once instead of waiting for the dirty flags; the Update methods all read
        // ownerSlot, so a slot has to be assigned before they run.
        UpdateCreatureStatInfo();
        UpdateCreatureDisplayInfo();
        UpdateButtons();
    }

    /// <summary>
    /// Handler for owner slot digging state changed event
    /// </summary>
    /// <param name="slot">Slot.</param>
    private void OwnerSlotDiggingStateChangedHandler(AutoCreatureSlot slot) {
    }

    /// <summary>
    /// Handler for owner slot stats recalculated event.
    /// </summary>
    /// <param name="slot">Slot.</param>
    private void OwnerSlotStatsRecalculatedHandler(CreatureSlot slot) {
        isCreatureStatInfoRequireUpdate = true;
    }

    /// <summary>
    /// Handler for owner slot stats changed event.
    /// </summary>
    /// <param name="slot">Slot.</param>
    private void OwnerSlotCreatureChangedHandler(CreatureSlot slot) {
        isCreatureDisplayInfoRequireUpdate = true;
    }

    private void OwnerSlotUnlocked(CreatureSlot slot) {
        // An unlocked slot switches the item to its colored, upgradeable look and unlocks that
        // creature's spawning through CreatureSpawnManager.
        SetActive(true);
        Singletons.CreatureSpawnManager.UnlockAutoCreatureSpawn(ownerSlot);
    }

    public void UpdateCreatureStatInfo() {
        Init();

        UpdateLevelText(ownerSlot.Level);
        UpdateDamageText(ownerSlot.FinalDPS);

        isCreatureStatInfoRequireUpdate = false;
    }

    public void UpdateCreatureDisplayInfo() {
        Init();

        // Argument order differs from placeholder order: the result is the colored family name,
        // the uiNameColor code, " : ", the creature name, then the white code.
        string newName = string.Format("{0}{2} : {1}{3}",
                ownerSlot.CreatureFamilyNameColored,
                ownerSlot.CreatureName,
                Singletons.ColorSettingManager.uiNameColor.ToTk2dTextColorCode(),
                Color.white.ToTk2dTextColorCode()
                );

        UpdateNameText(newName);
        // The thumbnail is drawn here with the previous isActive value; the SetActive call below
        // draws it again with the state that follows from IsLocked.
        UpdateCreatureThumbnail(ownerSlot.CreatureThumbnailSprite);

        // Exactly one of the normal and evolved frames is shown.
        if (!ownerSlot.IsEvolved) {
            normalFrameObject.SetActive(true);
            evolvedFrameObject.SetActive(false);
        } else {
            normalFrameObject.SetActive(false);
            evolvedFrameObject.SetActive(true);
        }

        SetActive(!ownerSlot.IsLocked);

        // Icons are rebuilt from scratch, so a creature change with a different skill count gets
        // the right number of icons.
        ResetCreatureSkillIcons(ownerSlot);

        isCreatureDisplayInfoRequireUpdate = false;
    }


    /// <summary>
    /// Updates the visibility and states of buttons.
    /// </summary>
    public void UpdateButtons() {
        Init();

        // The three buttons' contents are refreshed first; the branch below then leaves exactly
        // one visible, a learnable skill taking priority over evolution and evolution over a plain
        // upgrade.
        UpdateUpgradeButton(ownerSlot);
        UpdateLearnSkillButton(ownerSlot);
        UpdateEvolveButton(ownerSlot);

        // if skill requirement met
        // hide evolve button
        // hide normal upgrade button
        // show skill upgrade button
        if (ownerSlot.IsNextSkillRequirementMet) {
            evolveButton.gameObject.SetActive(false);
            learnSkillButton.gameObject.SetActive(true);
            upgradeButton.gameObject.SetActive(false);
        }
        // if evolve requirement met
        // show evolve button
        // hide skill upgrade button
        // hide normal upgrade button
        else if (ownerSlot.IsEvolveRequirementMet) {
            evolveButton.gameObject.SetActive(true);
            learnSkillButton.gameObject.SetActive(false);
            upgradeButton.gameObject.SetActive(false);
        }
        // all else
        // hide evolve button
        // hide skill upgrade button
        // show normal upgrade button
        else {
            evolveButton.gameObject.SetActive(false);
            learnSkillButton.gameObject.SetActive(false);
            upgradeButton.gameObject.SetActive(true);
        }

        isButtonsRequireUpdate = false;
    }

    /// <summary>
    /// Updates the name text.
    /// </summary>
    public void UpdateNameText(string name) {
        nameText.SetText(name, true);
    }

    /// <summary>
    /// Updates the level text.
    /// </summary>
    /// <param name="level">Level.</param>
    public void UpdateLevelText(int level) {
        levelText.SetText(level.ToString(), true);
    }

    /// <summary>
    /// Updates the family text.
    /// </summary>
    /// <param name="family">Family.</param>
    public void UpdateFamilyText(string family) {
        familyText.SetText(family, true);
    }

    /// <summary>
    /// Updates the dps text.
    /// </summary>
    /// <param name="dps">Dps.</param>
    public void UpdateDamageText(double damage) {
        damageText.SetText(damage.ToGameDisplayString());
    }

    /// <summary>
    /// Updates the creature thumbnail.
    /// </summary>
    /// <param name="spriteData">Sprite data.</param>
    public void UpdateCreatureThumbnail(tk2dSpriteData spriteData) {
        // An inactive item uses the sprite named SpriteName + "_grayscale" from the same
        // collection, so every thumbnail needs such a companion sprite.
        if (isActive) {
            creatureThumbnailSprite.SetSprite(spriteData);
        } else {
            creatureThumbnailSprite.SetSprite(spriteData.Collection, spriteData.SpriteName + "_grayscale");
        }
    }

    public void ResetCreatureSkillIcons(AutoCreatureSlot slot) {
        // Old icons are removed first; the array holds one entry per skill plus one for the
        // evolution icon.
        skillIconContainer.ClearChildren();

        skillIcons = new tk2dBaseSprite [slot.CreatureSkills.Length + 1];

        // create skill icons
        for (int i = 0; i < slot.CreatureSkills.Length; ++i) {
            GameObject newObj = GameObject.Instantiate(skillIconPrefab) as GameObject;
            tk2dBaseSprite sprite = newObj.GetComponent<tk2dBaseSprite>();

            newObj.transform.SetParent(skillIconContainer);
            // Icons run left to right at a stride of 58.2: index 0 at x 0, index 1 at 58.2, index
            // 2 at 116.4.
            newObj.transform.localPosition = new Vector3(i * SKILL_ICON_SIZE + (i * SKILL_ICON_SPACING), 0f, 0f);

            sprite.SetSprite(slot.CreatureSkills [i].activeSprite);

            skillIcons [i] = sprite;
        }

        // The evolution icon takes the position after the last skill and the last array entry.
        GameObject evoIconObj = GameObject.Instantiate(skillIconPrefab) as GameObject;
        tk2dBaseSprite evoIconSprite = evoIconObj.GetComponent<tk2dBaseSprite>();

        evoIconObj.transform.SetParent(skillIconContainer);
        evoIconObj.transform.localPosition = new Vector3(slot.CreatureSkills.Length * SKILL_ICON_SIZE
        + (slot.CreatureSkills.Length * SKILL_ICON_SPACING), 0f, 0f);
        evoIconSprite.SetSprite(Singletons.SpriteSettingManager.uiQueenEvolutionSprite);

        skillIcons [slot.CreatureSkills.Length] = evoIconSprite;

        // Applies the current unlock state right away, so the new icons do not keep the prefab's
        // look.
        UpdateCreatureSkills(slot);
    }

    /// <summary>
    /// Updates the creature skills.
    /// </summary>
    /// <param name="slot">Slot.</param>
    public void UpdateCreatureSkills(AutoCreatureSlot slot) {
        // Skills below CurrentSkillUnlock are white, the one at it is dark gray and later ones are
        // hidden; with 4 skills and CurrentSkillUnlock 2, icons 0 and 1 are white, 2 is dark and 3
        // is hidden. HasIndex leaves out the evolution icon in the last entry.
        for (int i = 0; i < skillIcons.Length; ++i) {
            if (slot.CreatureSkills.HasIndex(i)) {
                // active icon
                if (slot.CurrentSkillUnlock > i) {
                    skillIcons [i].gameObject.SetActive(true);
                    skillIcons [i].color = Color.white;
                }
                    // inactive icon
                    // skill icon is visible but dark
                else if (slot.CurrentSkillUnlock == i) {
                    skillIcons [i].gameObject.SetActive(true);
                    skillIcons [i].color = new Color(0.2f, 0.2f, 0.2f);
                }
                    // hide remainder icons
                else {
                    skillIcons [i].gameObject.SetActive(false);
                }
            }
        }

        // The evolution icon appears dark only once every skill is unlocked and the creature has
        // not evolved; otherwise it is hidden.
        if (!slot.IsEvolved && slot.CreatureSkills.Length <= slot.CurrentSkillUnlock) {
            skillIcons [skillIcons.Length - 1].gameObject.SetActive(true);
            skillIcons [skillIcons.Length - 1].color = new Color(0.2f, 0.2f, 0.2f);
        } else {
            skillIcons [skillIcons.Length - 1].gameObject.SetActive(false);
        }

        // Centers nextSkillText over the icon at CurrentSkillUnlock: local x = unlock × 58.2 +
        // 27.6, e.g. 144 for unlock 2, converted to world space by TransformPoint before the world
        // x is set.
        nextSkillText.transform.SetPositionX(skillIconContainer.TransformPoint(slot.CurrentSkillUnlock * (SKILL_ICON_SIZE + SKILL_ICON_SPACING) + (SKILL_ICON_SIZE / 2f), 0f, 0f).x);

        // Shows the next skill's level requirement, else the evolve level once all skills are
        // unlocked and not yet evolved, else nothing.
        if (slot.NextCreatureSkill != null) {
            nextSkillText.SetText(string.Format(Language.Get("ui_textformat_level_2lines", "Game"), slot.NextCreatureSkillLevelRequirement));
        } else if (!slot.IsEvolved && slot.CreatureSkills.Length <= slot.CurrentSkillUnlock) {
            nextSkillText.SetText(string.Format(Language.Get("ui_textformat_level_2lines", "Game"), slot.EvolveLevel));
        } else {
            nextSkillText.SetText(string.Empty);
        }
    }
	
    public void UpdateUpgradeButton(AutoCreatureSlot slot) {
        if (slot == null) {
            return;
        }

        string upgradeFormatText = "+ {0} DPS";

        double cost = FormulaCalculations.CalculateCreatureUpgradeCost(slot, slot.Level);
        // The shown gain is the damage at the next level minus the current FinalDPS.
        double dpsIncrease = FormulaCalculations.CalculateCreatureDamage(slot, slot.Level + 1, true) - slot.FinalDPS;

        upgradeButton.UpdateGoldText(cost);
        upgradeButton.UpdateButtonText2(string.Format(upgradeFormatText, dpsIncrease.ToGameDisplayString()));

        // Affordability uses DisplayedGold; the alert icon lights only for an affordable creature
        // still at level 0 and goes out whenever the upgrade can't be afforded.
        if (PlayerSystem.Instance.DisplayedGold >= cost) {
            upgradeButton.IsEnabled = true;
            //Make alerticon visible if this is the newly unlocked creature
            if (slot.Level == 0) {
                alertIcon.SetActive(true);
            }
        } else {
            upgradeButton.IsEnabled = false;
            alertIcon.SetActive(false);
        }

        // update extra buttons if they are visible
        if (extraUpgradeButtonsContainer.activeSelf) {
            UpdateExtraButtons();
        }
    }

    /// <summary>
    /// Finds up to three bulk upgrade tiers of 10, 100 and 1000 levels by summing per-level costs
    /// until DisplayedGold runs out.
    /// </summary>
    private void UpdateExtraButtons() {
        CreatureSlot slot = ownerSlot;

        int lastUpgradeLevelsIndex = 0;
        double lastCost;
        int lastUpgradeLevels = 0;

        double costTotal = 0;
        int upgradeLevelsTotal = 0;

        int maxButtonIndex = -1;

        int numberOfButtons = 3;

        int[] upgradeLevels = new int[numberOfButtons];
        double[] upgradeCosts = new double[numberOfButtons];
        for (int i = 0; i < numberOfButtons; i++) {
            // Tier sizes are 10^(i+1): 10, 100 and 1000.
            upgradeLevels[i] = Mathf.RoundToInt(Mathf.Pow(10f, i + 1));
            upgradeCosts[i] = 0;
        }

        // Costs are summed level by level, rounding at each step; each tier whose size is reached
        // records its running total and the next tier becomes current.
        for (int i = 0; i < upgradeLevels[numberOfButtons - 1]; i++) {
            costTotal = System.Math.Round(costTotal + FormulaCalculations.CalculateCreatureUpgradeCost(slot, slot.Level + i));
            // When gold runs out at index i, exactly i levels are affordable. That count replaces
            // the current tier and is marked max if it is at least half the tier size, rounded, or
            // is 2, 3 or 4; otherwise that tier is dropped. E.g. 37 affordable levels leave only
            // +10, 60 give +10 and max +60, 3 give max +3, and 1 gives nothing.
            if (PlayerSystem.Instance.DisplayedGold < costTotal) {
                if (i >= Mathf.RoundToInt(upgradeLevels[lastUpgradeLevelsIndex] * 0.5f) || (i > 1 && i < 5)) {
                    // it seems kind of stupid to me, it should at least have 1 level to make sense,
                    // when it mentions about needing half of the amount
                    // but that's all i ended up figuring for making it work the way i want, but without it with abit of modulus it didn't work
                    // so, that's all there is to it for now...
                    upgradeLevels[lastUpgradeLevelsIndex] = i;
                    // The unaffordable level i was already added, so its cost is subtracted to
                    // leave the price of the i affordable levels.
                    upgradeCosts[lastUpgradeLevelsIndex] = System.Math.Round(costTotal - FormulaCalculations.CalculateCreatureUpgradeCost(slot, slot.Level + i));
                    maxButtonIndex = lastUpgradeLevelsIndex;
                }
                break;
            }

            lastCost = costTotal;
            lastUpgradeLevels = i + 1;
            if (lastUpgradeLevels == upgradeLevels[lastUpgradeLevelsIndex]) {
                upgradeCosts[lastUpgradeLevelsIndex] = lastCost;
                lastUpgradeLevelsIndex++;
            }
        }

        // Tiers without a recorded cost were never reached or were dropped; their level counts are
        // zeroed and the others counted.
        for (int i = 0; i < numberOfButtons; i++) {
            if (upgradeCosts[i] == 0) {
                upgradeLevels[i] = 0;
            } else {
                upgradeLevelsTotal++;
            }
        }

        // With no affordable tier the panel is closed.
        if (upgradeLevelsTotal < 1) {
            extraUpgradeButtonsContainer.SetActive(false);
        }

        //set buttons text and cost and whether they should be visible
        for (int i = 0; i < extraUpgradeButtons.Length; i++) {
            if (i < upgradeLevelsTotal) {
                // When more tiers qualify than there are buttons, the offset skips the smallest
                // tiers so the largest are shown; with enough buttons it is 0.
                int offset = Mathf.Max(upgradeLevelsTotal - (extraUpgradeButtons.Length), 0);
                extraUpgradeButtons [i].upgradeLevels = upgradeLevels [i + offset];
                // The tier cut short by gold is labelled max, on the line above its level count.
                if (i + offset == maxButtonIndex) {
                    extraUpgradeButtons[i].UpdateButtonText2(string.Format("max\n+{0}", extraUpgradeButtons[i].upgradeLevels));
                } else {
                    extraUpgradeButtons [i].UpdateButtonText2("+" + extraUpgradeButtons [i].upgradeLevels);
                }

                double cost = upgradeCosts [i + offset];
                extraUpgradeButtons [i].UpdateGoldText(cost);

                extraUpgradeButtons [i].gameObject.SetActive(true);
            } else {
                extraUpgradeButtons [i].gameObject.SetActive(false);
            }
        }
    }

    public void UpdateLearnSkillButton(AutoCreatureSlot slot) {
        if (slot == null) {
            return;
        }

        // Filled in only when a next skill exists and its requirement is met; otherwise the button
        // keeps its previous text, and UpdateButtons hides it unless that requirement is met.
        if (slot.IsNextSkillRequirementMet && slot.NextCreatureSkill != null) {
            double cost = FormulaCalculations.CalculateAutoCreatureSkillCost(slot, slot.NextCreatureSkillLevelRequirement);

            learnSkillButton.UpdateCostText(cost);
            learnSkillButton.UpdateButtonText2(slot.NextCreatureSkill.Name);

            // An affordable skill gives an enabled button with white text; an unaffordable one
            // gives a disabled button with yellow text.
            if (cost <= PlayerSystem.Instance.DisplayedGold) {
                learnSkillButton.IsEnabled = true;
                learnSkillButton.setAllTextColor(Color.white);
            } else {
                learnSkillButton.IsEnabled = false;
                learnSkillButton.setAllTextColor(Color.yellow);
            }
        }
    }

    public void UpdateEvolveButton(AutoCreatureSlot slot) {
        if (slot.IsEvolveRequirementMet) {
            double cost = FormulaCalculations.CalculateAutoCreatureEvolutionCost(slot, slot.EvolveLevel);

            // Reaching the evolve requirement closes the bulk panel.
            extraUpgradeButtonsContainer.SetActive(false);
            evolveButton.UpdateCostText(cost);

            if (cost <= PlayerSystem.Instance.DisplayedGold) {
                evolveButton.IsEnabled = true;
                evolveButton.setAllTextColor(Color.white);
            } else {
                evolveButton.IsEnabled = false;
                evolveButton.setAllTextColor(Color.yellow);
            }
        }
    }

    #region Button Handlers

    private void ListItemClickHandler(tk2dUIItem uiItem) {
        Singletons.UIManager.ShowAutoCreatureDetailsPopUp(ownerSlot);
    }

    private void UpgradeButtonClickHandler(tk2dUIItem uiItem) {
        // The count comes from the clicked button; before evolving it is capped at the levels left
        // to EvolveLevel, so level 45 with EvolveLevel 50 turns +10 into +5.
        int lvlToUpgrade = uiItem.GetComponent<UpgradeButton>().upgradeLevels;
        if (!ownerSlot.IsEvolved) {
            int levelLeftBeforeEvolve = ownerSlot.EvolveLevel - ownerSlot.Level; 
            if (lvlToUpgrade > levelLeftBeforeEvolve) {
                lvlToUpgrade = levelLeftBeforeEvolve;
            }
        }
        UpgradeSystem.UpgradeCreature(ownerSlot, lvlToUpgrade);
        // The effect plays at the frame's position, lowered to the bottom of the creature icon
        // layout.
        Vector3 particlePosition = frameToggleSprite.transform.position;
        particlePosition.y = creatureIconLayout.GetBoundsBottom();
        Singletons.EffectsManager.PlayEffect(EffectsManager.Effects.AutoCreature_LevelUp, particlePosition, parent: transform);
        alertIcon.SetActive(false);
        // Each upgrade click restarts the panel's visibility timer, keeping it open while the
        // player keeps clicking.
        previousUpgradeButtonClickTime = Time.time;
    }

    private void LearnSkillButtonClickHandler(tk2dUIItem uiItem) {
        // check for null reference
        if (ownerSlot.NextCreatureSkill == null) {
            return;
        }

        double cost = FormulaCalculations.CalculateAutoCreatureSkillCost(ownerSlot, ownerSlot.NextCreatureSkillLevelRequirement);

        // check if player has enough gold, just in case since this function can be accessed by other scripts
        if (cost <= PlayerSystem.Instance.DisplayedGold && cost <= PlayerSystem.Instance.Gold) {
            AutoCreatureSystem.Instance.LearnNextSkill(ownerSlot);

            PlayerSystem.Instance.AddGold(-cost);
            PlayerSystem.Instance.AddDisplayedGold(-cost);

            Singletons.StatisticsManager.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedQueenSkillsLearned, 1);

            // The effect is placed at the icon at CurrentSkillUnlock - 1, read after
            // LearnNextSkill, shifted half an icon right and one icon size down.
            Vector3 particlePosition = skillIcons[ownerSlot.CurrentSkillUnlock - 1].transform.position;
            particlePosition += new Vector3(SKILL_ICON_SIZE / 2f, -SKILL_ICON_SIZE, 0f);
            Singletons.EffectsManager.PlayEffect(EffectsManager.Effects.Creature_LearnSkill, particlePosition, parent:transform);

            // Buttons and icons are redrawn directly rather than through the dirty flags.
            UpdateButtons();
            UpdateCreatureSkills(ownerSlot);
        }
    }

    private void EvolveButtonClickHandler(tk2dUIItem uiItem) {
        if (!ownerSlot.IsEvolved) {
            double cost = FormulaCalculations.CalculateAutoCreatureEvolutionCost(ownerSlot, ownerSlot.EvolveLevel);

            // check if player has enough gold, just in case since this function can be accessed by other scripts
            if (cost <= PlayerSystem.Instance.DisplayedGold && cost <= PlayerSystem.Instance.Gold) {
                ownerSlot.Evolve();

                PlayerSystem.Instance.AddGold(-cost);
                PlayerSystem.Instance.AddDisplayedGold(-cost);

                // Skill icons update at once; stats, display and buttons are flagged for the next
                // late update.
                UpdateCreatureSkills(ownerSlot);
                isCreatureStatInfoRequireUpdate = true;
                isCreatureDisplayInfoRequireUpdate = true;
                isButtonsRequireUpdate = true;

                Vector3 particlePosition = frameToggleSprite.transform.position;
                particlePosition.y = creatureIconLayout.GetBoundsBottom();
                Singletons.EffectsManager.PlayEffect(EffectsManager.Effects.AutoCreature_LevelUp, particlePosition, parent: transform);
            }
        }
    }

    /// <summary>
    /// Handler for the event for player updating gold. 
    /// This essentially updates the data in the UI that depends on the player's gold amount.
    /// </summary>
    private void PlayerGoldUpdatedHandler() {
        isButtonsRequireUpdate = true;
    }

    private void UpgradeButtonLongPressHandler(tk2dUIItem uiItem) {
        // Ends the press on the upgrade button before the panel opens.
        uiItem.Exit();
        uiItem.Release();
        ShowExtraUpgradeButtons();
    }

    private void UpgradeButtonDoubleClickHandler(tk2dUIItem uiItem) {
        ShowExtraUpgradeButtons();
    }

    private void ShowExtraUpgradeButtons() {
        // Moves the buttons container to z -0.25 while the panel is open; UpdateHandler sets it
        // back to 0.
        buttonsContainer.SetLocalPositionZ(-0.25f); // shifting z, possible layering problems however
        // Tiers are computed before the panel is shown, and the stored click time starts its
        // visibility timer.
        UpdateExtraButtons();
        extraUpgradeButtonsContainer.SetActive(true);
        previousUpgradeButtonClickTime = Time.time;
    }

    #endregion

    /// <summary>
    /// Manual selection by player will reflect as isActive false.
    /// </summary>
    /// <param name="active"></param>
    public void SetActive(bool active) {
        // This is the item's own state, not GameObject.SetActive: it redraws the thumbnail, swaps
        // the upgrade button between upgrade and unlock text and toggles the background and frame
        // sprites.
        Init();

        this.isActive = active;

        UpdateCreatureThumbnail(ownerSlot.CreatureThumbnailSprite);

        if (active) {
            upgradeButton.ShowUpgradeText();
        } else {
            upgradeButton.ShowUnlockText();
        }

        backgroundToggleSprite.IsEnabled = active;
        frameToggleSprite.IsEnabled = active;
    }

    public void UpdateDiggingIndicator() {

        if (ownerSlot != null) {
            // Each state shows at most one of the three digging objects and kills the tweens of
            // objects it hides; Locked hides all three.
            switch (ownerSlot.CurrentDiggingState) {
                case AutoCreatureSlot.DiggingState.Locked:                                       
                    diggingAvailableSpriteObject.SetActiveWithCheck(false);
                    diggingProgressSpriteObject.SetActiveWithCheck(false);
                    diggingCompleteSpriteObject.SetActiveWithCheck(false);
                    diggingCompleteSpriteObject.transform.DOKill();
                    diggingProgressSpriteObject.transform.DOKill();
                    break;
                case AutoCreatureSlot.DiggingState.Available:
                    diggingAvailableSpriteObject.SetActiveWithCheck(true);
                    diggingProgressSpriteObject.SetActiveWithCheck(false);
                    diggingCompleteSpriteObject.SetActiveWithCheck(false);             
                    diggingCompleteSpriteObject.transform.DOKill();
                    diggingProgressSpriteObject.transform.DOKill();
                    break;                
                case AutoCreatureSlot.DiggingState.InProgress:
                    diggingAvailableSpriteObject.SetActiveWithCheck(false);
                    diggingProgressSpriteObject.SetActiveWithCheck(true);
                    diggingCompleteSpriteObject.SetActiveWithCheck(false);                   
                    diggingCompleteSpriteObject.transform.DOKill();
                    // A loop starts only when none is running on the transform, so repeated calls
                    // do not stack sequences; it turns the sprite by -180 degrees about z over 1
                    // s, waits 1.5 s and repeats forever, adding to the rotation each time.
                    if (!DOTween.IsTweening(diggingProgressSpriteObject.transform)) {
                        diggingProgressSpriteObject.transform.localEulerAngles = Vector3.zero;                        
                        // SetTarget ties the sequence to the transform so IsTweening and DOKill on
                        // that transform find it.
                        DOTween.Sequence().Append(diggingProgressSpriteObject.transform.DORotate(new Vector3(0f, 0f, -180f), 1)
                            .SetRelative()).AppendInterval(1.5f)
                            .SetTarget(diggingProgressSpriteObject.transform).SetLoops(-1, LoopType.Incremental);
                    } 
                    break;
                case AutoCreatureSlot.DiggingState.Completed:
                    diggingAvailableSpriteObject.SetActiveWithCheck(false);
                    diggingProgressSpriteObject.SetActiveWithCheck(false);
                    diggingCompleteSpriteObject.SetActiveWithCheck(true);
                    diggingProgressSpriteObject.transform.DOKill();
                    // The complete icon is reset to local y -128, then punched 15 units up over 1
                    // s with 5 vibrations and no elasticity, followed by a 1 s pause, looping
                    // forever.
                    if (!DOTween.IsTweening(diggingCompleteSpriteObject.transform)) {    
                        diggingCompleteSpriteObject.transform.SetLocalPositionY(-128f);                    
                        DOTween.Sequence().Append(diggingCompleteSpriteObject.transform
                            .DOPunchPosition(new Vector3(0f, 15f, 0f), 1f, 5, 0f))
                            .AppendInterval(1f)
                            .SetTarget(diggingCompleteSpriteObject.transform)
                            .SetLoops(-1);
                    }
                    break;
            }
        }

       
    }
}
