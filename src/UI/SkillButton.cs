/*
 * Drives a skill button from a PowerUp. AssignPowerUp binds the power-up and subscribes to its
 * unlock, talent, cooldown-reset and deactivation events, which switch the button state or icon.
 * Each frame, Update draws either the active-duration or the cooldown radial and timer. A click
 * travels from the base class's tk2dUIItem handler through TriggerClick to OnClick, and only then
 * activates the power-up if it can. The IsEnabled override applies the enabled or disabled look.
 */
using UnityEngine;

public class SkillButton : SpriteButton
{
    public tk2dBaseSprite skillIconSprite;
    public tk2dBaseSprite borderSprite;
    public tk2dBaseSprite cooldownOverlay;
    public tk2dRadialSprite borderDarkSprite;
    public tk2dTextMesh timeText;
    public RefreshSkillEffect refreshSkillEffect;
    public RefreshSkillEffect stackableActivateEffect;
    public BoxCollider collider;
    public GameObject activeGroup;
    public GameObject normalGroup;

    PowerUp powerUp;

    protected override void Awake()
    {
        base.Awake();

        OnClick += UiItemClickHandler;
    }

    public override bool IsEnabled
    {
        get
        {
            return base.IsEnabled;
        }
        set
        {
            // The base setter returns early on an unchanged value, but the visuals below are
            // applied on every set.
            base.IsEnabled = value;

            if (value)
            {
                // The overlay gets the 0.5 cooldown alpha but starts hidden; Update shows it while
                // a cooldown remains.
                cooldownOverlay.SetAlpha(0.5f);
                cooldownOverlay.gameObject.SetActive(false);
                skillIconSprite.SetAlpha(1f);
                borderSprite.SetAlpha(1f);
                normalGroup.SetActive(true);
                activeGroup.SetActive(false);
                collider.enabled = true;
            }
            else
            {
                cooldownOverlay.SetAlpha(0.32f);
                cooldownOverlay.gameObject.SetActive(true);
                skillIconSprite.SetAlpha(0f);
                borderSprite.SetAlpha(0f);
                normalGroup.SetActive(true);
                activeGroup.SetActive(false);
                borderDarkSprite.VisibleAmount = 0f;
                timeText.SetText(string.Empty, false);
                collider.enabled = false;
            }
        }
    }

    public void AssignPowerUp(PowerUp powerUp)
    {
        this.powerUp = powerUp;
        UpdateSpriteByTalent();

        if (powerUp.IsLocked)
        {
            IsEnabled = false;
        }
        else
        {
            IsEnabled = true;
        }

        this.powerUp.OnUnlocked += PowerUpUnlockedHandler;
        this.powerUp.OnTalentChanged += PowerUpTalentChangedHandler;
        this.powerUp.OnCooldownReset += PowerUpCooldownResetHandler;
        this.powerUp.OnDeactivated += PowerUpDeactivatedHandler;
    }

    void Update()
    {
        // Nothing is drawn while disabled, because the disabled look already hides the icon and
        // clears the timer.
        if (powerUp != null && IsEnabled)
        {
            if (powerUp.IsActive)
            {
                // The activeSelf checks avoid calling SetActive every frame when the state is
                // already right.
                if (cooldownOverlay.gameObject.activeSelf) cooldownOverlay.gameObject.SetActive(false);
                if (!activeGroup.activeSelf) activeGroup.SetActive(true);
                if (normalGroup.activeSelf) normalGroup.SetActive(false);

                borderDarkSprite.RotationDirection = tk2dRadialSprite.Direction.CounterClockwise;
                // The ring fills counterclockwise as the duration runs out: with 25% remaining it
                // shows 0.75.
                borderDarkSprite.VisibleAmount = 1f - powerUp.NormalizedDurationRemaining;
                timeText.SetText(DateTimeEx.SecondsToMinutesString(powerUp.DurationRemaining), false);
            }
            else
            {
                borderDarkSprite.RotationDirection = tk2dRadialSprite.Direction.Clockwise;
                // During cooldown the ring shrinks clockwise with the remaining fraction: 0.4
                // remaining shows 0.4, and 0 hides it.
                borderDarkSprite.VisibleAmount = powerUp.NormalizedCooldownRemaining;
                if (activeGroup.activeSelf) activeGroup.SetActive(false);
                if (!normalGroup.activeSelf) normalGroup.SetActive(true);

                if (powerUp.CooldownRemaining > 0f)
                {
                    timeText.SetText(DateTimeEx.SecondsToMinutesString(powerUp.CooldownRemaining), false);

                    if (!cooldownOverlay.gameObject.activeSelf)
                        cooldownOverlay.gameObject.SetActive(true);
                }
                else
                {
                    timeText.SetText(string.Empty, false);

                    if (cooldownOverlay.gameObject.activeSelf)
                        cooldownOverlay.gameObject.SetActive(false);
                }
            }
        }
    }

    void UiItemClickHandler()
    {
        if (powerUp.CanActivate())
        {
            powerUp.Activate();
            // Click audio plays only when activation happens; a refused activation makes no sound.
            PlayClickAudio();
        }
    }

    void UpdateSpriteByTalent()
    {
        tk2dSpriteData spriteData;

        // An index of -1 uses the power-up's own icon instead of a talent's icon.
        if (powerUp.SelectedTalentIndex == -1)
        {
            spriteData = powerUp.IconSprite;
        }
        else
        {
            spriteData = powerUp.SelectedTalentData.iconSprite;
        }

        skillIconSprite.SetSprite(spriteData);
    }

    void PowerUpUnlockedHandler()
    {
        IsEnabled = true;
    }

    void PowerUpTalentChangedHandler()
    {
        UpdateSpriteByTalent();
    }

    public void PrestigeReset()
    {
        IsEnabled = false;
    }

    void PowerUpCooldownResetHandler()
    {
        PlayRefreshAnimation();
        AudioManager.Instance.PlaySoundEffect(Audio.SPECIAL_TEMPORAL_CRAB);
    }

    public void PlayRefreshAnimation()
    {
        // This is MonoBehaviour.enabled, not IsEnabled. It pauses Update while the effect plays,
        // and the completion callback turns it back on.
        enabled = false;
        refreshSkillEffect.PlayEffect(null, () =>
        {
            enabled = true;
        });
    }

    public void StackableActivate()
    {
        if (powerUp != null)
        {
            stackableActivateEffect.PlayEffect(null, () =>
            {
                IsEnabled = true;
                powerUp.StackableActivate();
            });
        }
    }

    /// <summary>
    /// Unlike the base handler, this plays no click or disabled audio; click audio comes from
    /// UiItemClickHandler instead.
    /// </summary>
    protected override void UIItemClickHandler(tk2dUIItem uiItem)
    {
        if(isEnabled)
        {
            TriggerClick();
        }
    }

    void PowerUpDeactivatedHandler()
    {
        // Same lock-based choice as AssignPowerUp, so a deactivated power-up returns to the
        // enabled look unless it is locked.
        if (powerUp.IsLocked)
        {
            IsEnabled = false;
        }
        else
        {
            IsEnabled = true;
        }
    }
}
