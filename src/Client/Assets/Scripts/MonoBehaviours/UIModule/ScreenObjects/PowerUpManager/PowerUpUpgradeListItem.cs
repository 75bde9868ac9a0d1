/*
 * Displays one power-up in the upgrade list and keeps that row in step with gold, creature level
 * and the power-up's own events. Init runs its body only once; it is called from Awake and at the
 * top of the public update paths, so subscriptions happen a single time even when a power-up is
 * assigned early. AssignPowerUp stores the power-up, listens for its unlock, talent and data
 * events, and draws the row, while gold and creature-level changes re-evaluate the upgrade button.
 * Locked power-ups get grayscale icons and disabled background and frame sprites.
 */
using UnityEngine;

public class PowerUpUpgradeListItem : MonoBehaviour
{
    public PowerUpUpgradeList parentList;
    public tk2dUIItem listItem;
    public ToggleSprite backgroundToggleSprite;
    public ToggleSprite frameToggleSprite;
    public tk2dSprite powerUpIcon;
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dTextMesh levelText;
    public UpgradeButton upgradeButton;
    public SpriteButton talentButton;
    public AlertIcon alertIcon;
    public tk2dUILayout uiLayout;

    private PowerUp ownerPowerUp;
    /// <summary>
    /// Guards Init so that its event subscriptions and alert-icon registration happen only once.
    /// </summary>
    private bool isInit;
    /// <summary>
    /// Starts true and is changed by SetActive; UpdateSkillIcon reads it to choose between the
    /// normal and the grayscale sprite.
    /// </summary>
    private bool isActive = true;

    #region Unity lifecycle

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        if (isInit)
        {
            return;
        }

        MonoSingleton<UIManager>.Instance.powerupTabAlertIcon.AddChild(alertIcon);

        listItem.OnClickUIItem += ListItemClickHandler;
        upgradeButton.OnClickUIItem += UpgradeButtonClickHandler;
        talentButton.OnClickUIItem += TalentButtonClickHandler;

        PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded += CreatureLevelUpgradedHandler;
        PlayerSystem.Instance.OnDisplayedGoldUpdated += PlayerGoldUpdatedHandler;

        isInit = true;
    }

    void Start()
    {

    }

    void OnDestroy()
    {
        // Unsubscribes from the player systems, and removes the power-up event handlers only if a
        // power-up was assigned.
        PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CreatureLevelUpgradedHandler;
        PlayerSystem.Instance.OnDisplayedGoldUpdated -= PlayerGoldUpdatedHandler;

        if (ownerPowerUp != null)
        {
            ownerPowerUp.OnUnlocked -= OwnerPowerUpUnlockedHandler;
            ownerPowerUp.OnTalentChanged -= OwnerPowerUpTalentChangedHandler;
            ownerPowerUp.OnDataLoaded -= OwnerPowerUpDataLoadedHandler;
        }
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    #endregion Unity lifecycle

    #region Public methods

    public void AssignPowerUp(PowerUp powerUp)
    {
        // ensure this list item has been init-ed since this is usually called before Start() gets ran
        Init();

        ownerPowerUp = powerUp;
        ownerPowerUp.OnUnlocked += OwnerPowerUpUnlockedHandler;
        ownerPowerUp.OnTalentChanged += OwnerPowerUpTalentChangedHandler;
        ownerPowerUp.OnDataLoaded += OwnerPowerUpDataLoadedHandler;

        UpdatePowerUpDisplayInfo();
        UpdatePowerUpStatInfo();
    }

    private void OwnerPowerUpDataLoadedHandler()
    {
        if (ownerPowerUp != null)
        {
            UpdatePowerUpDisplayInfo();
            UpdatePowerUpStatInfo();
        }
    }

    private void OwnerPowerUpTalentChangedHandler()
    {
        if (ownerPowerUp != null)
        {
            UpdateTalentButton(ownerPowerUp);
            UpdatePowerUpDisplayInfo();
        }
    }

    private void OwnerPowerUpUnlockedHandler()
    {
        SetActive(true);
    }

    public void UpdatePowerUpStatInfo()
    {
        Init();

        if (ownerPowerUp != null)
        {
            UpdateDescriptionText(ownerPowerUp.GetFormattedShortDescription());
            UpdateLevelText(ownerPowerUp.level);
            UpdateUpgradeButton(ownerPowerUp);
            UpdateTalentButton(ownerPowerUp);
        }
    }

    public void UpdatePowerUpDisplayInfo()
    {
        Init();

        if (ownerPowerUp != null)
        {
            // An index of -1 means no talent is selected, so the power-up's own icon is used;
            // otherwise the selected talent's icon is shown.
            if (ownerPowerUp.SelectedTalentIndex == -1)
            {
                UpdateSkillIcon(ownerPowerUp.IconSprite);       
            }
            else
            {
                UpdateSkillIcon(ownerPowerUp.SelectedTalentData.iconSprite);
            }

            UpdateNameText(ownerPowerUp.Name);
            // This also redraws the icon in normal or grayscale form to match the lock state.
            SetActive(!ownerPowerUp.IsLocked);
        }
    }

    public void UpdateNameText(string name)
    {
        nameText.SetText(name, true);
    }

    public void UpdateDescriptionText(string description)
    {
        descriptionText.SetText(description, true);
    }

    public void UpdateLevelText(int level)
    {
        levelText.SetText(level.ToString(), true);
    }

    public void UpdateSkillIcon(tk2dSpriteData iconSpriteData)
    {
        if (isActive)
        {
            powerUpIcon.SetSprite(iconSpriteData);
        }
        else
        {
            // Inactive rows look up a sprite in the same collection whose name adds the suffix
            // _grayscale.
            powerUpIcon.SetSprite(iconSpriteData.Collection, iconSpriteData.SpriteName + "_grayscale");
        }
    }

    public void UpdateUpgradeButton(PowerUp powerUp)
    {
        Init();

        if(powerUp == null)
        {
            return;
        }

        // The price is for the next level, level + 1.
        double price = FormulaCalculations.CalculatePowerUpUpgradeCost(powerUp, powerUp.level + 1);

        string nextDifference = powerUp.GetFormattedNextLevelDifference();

        upgradeButton.UpdateGoldText(price);
        upgradeButton.UpdateButtonText2(nextDifference);

        // The button is enabled only when the creature level reaches the unlock requirement and
        // displayed gold covers the price, and the alert shows only in that case at level 0.
        // Example: requirement 5, creature level 7, price 80, gold 100 and level 0 give an enabled
        // button and a visible alert.
        if (ownerPowerUp.powerUpData.unlockLevelRequirement <= PlayerCreatureSystem.Instance.GetCrabUpgradeLevel() && PlayerSystem.Instance.DisplayedGold >= price)
        {
            upgradeButton.IsEnabled = true;

            if (powerUp.level == 0)
            {
                alertIcon.SetActive(true);
            }
            else
            {
                alertIcon.SetActive(false);
            }
        }
        else
        {
            upgradeButton.IsEnabled = false;
            alertIcon.SetActive(false);
        }

        // When the requirement is met, level 0 shows the unlock text without the second line, and
        // higher levels show the upgrade text with the next-level difference. Below the
        // requirement, the unlock text shows the required level.
        if (ownerPowerUp.powerUpData.unlockLevelRequirement <= PlayerCreatureSystem.Instance.GetCrabUpgradeLevel())
        {
            if (powerUp.level == 0)
            {
                upgradeButton.unlockText.SetText(Language.Get("ui_text_unlock", "Game"), true);
                upgradeButton.ShowUnlockText();
                upgradeButton.HideButtonText2();
            }
            else
            {
                upgradeButton.ShowUpgradeText();
                upgradeButton.ShowButtonText2();
            }
        }
        else
        {
            upgradeButton.unlockText.SetText(string.Format(Language.Get("ui_textformat_unlockbylevel_2lines", "Game"), ownerPowerUp.powerUpData.unlockLevelRequirement), true);
            upgradeButton.ShowUnlockText();
            upgradeButton.HideButtonText2();
        }
    }

    public void UpdateTalentButton(PowerUp powerUp)
    {
        if(powerUp == null)
        {
            return;
        }

        // Once the talent requirement is met, the talent button takes the place of the upgrade
        // button.
        if(powerUp.IsTalentRequirementMet)
        {
            upgradeButton.gameObject.SetActive(false);
            talentButton.gameObject.SetActive(true);
        }
        else
        {
            upgradeButton.gameObject.SetActive(true);
            talentButton.gameObject.SetActive(false);
        }
    }

    #endregion Public methods

    #region Event handlers

    private void ListItemClickHandler(tk2dUIItem uiItem)
    {
        MonoSingleton<UIManager>.Instance.ShowPowerUpDetailsPopUp(ownerPowerUp);
    }

    public void UpgradeButtonClickHandler(tk2dUIItem uiItem)
    {
        if (ownerPowerUp != null)
        {
            // The stat refresh redraws level, price and button state, and the alert is turned off
            // afterwards.
            UpgradeSystem.UpgradePowerUp(ownerPowerUp);
            UpdatePowerUpStatInfo();

            alertIcon.SetActive(false);
        }
    }

    /// <summary>
    /// A change in displayed gold can make the next upgrade affordable or unaffordable, so the
    /// button state is re-evaluated.
    /// </summary>
    public void PlayerGoldUpdatedHandler()
    {
        UpdateUpgradeButton(ownerPowerUp);
    }

    /// <summary>
    /// A creature level change can cross the unlock requirement, so the button is re-evaluated.
    /// </summary>
    private void CreatureLevelUpgradedHandler()
    {
        UpdateUpgradeButton(ownerPowerUp);
    }
    #endregion Event handlers

    #region Private methods

    private float GetLayoutHeight()
    {
        return uiLayout.GetBoundsHeight();
    }

    private void SetLayoutHeight(float height)
    {
        // Keeps the top edge fixed and moves the bottom edge so the bounds span the given height.
        uiLayout.SetBoundsBottom(uiLayout.GetBoundsTop() - height);
    }

    /// <summary>
    /// Talent clicks open the same details pop-up as clicking the row.
    /// </summary>
    private void TalentButtonClickHandler(tk2dUIItem uiItem)
    {
        MonoSingleton<UIManager>.Instance.ShowPowerUpDetailsPopUp(ownerPowerUp);
    }

    #endregion Private methods

    /// <summary>
    /// Requires an assigned power-up, because the icon is redrawn from it; isActive is set first so
    /// that UpdateSkillIcon picks the matching sprite.
    /// </summary>
    public void SetActive(bool active)
    {
        Init();

        isActive = active;

        if(ownerPowerUp.SelectedTalentIndex == -1)
        {
            UpdateSkillIcon(ownerPowerUp.IconSprite);
        }
        else
        {
            UpdateSkillIcon(ownerPowerUp.SelectedTalentData.iconSprite);
        }

        backgroundToggleSprite.IsEnabled = active;
        frameToggleSprite.IsEnabled = active;
    }
}
