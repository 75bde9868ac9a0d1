/*
 * Drives one row of the player creature list: it shows a slot's name, level, stats and thumbnail,
 * and has a sliding panel for choosing the slot's next evolution. AssignCreatureSlot subscribes to
 * the slot's events and refreshes everything at once. After that, stat recalculations only set
 * dirty flags, and LateUpdate rebuilds the text from them at most once per frame. A creature
 * change refreshes the display at once and plays a family-specific evolve effect, which can award
 * a relic that flies to the relic icon. SetActive grays out locked rows, and picking a choice
 * calls PlayerCreatureSystem.Evolve with that choice's index and slides the panel back out.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PlayerCreatureUpgradeListItem : MonoBehaviour
{
    /// <summary>
    /// Local X that ShowEvolvePanel slides the evolve panel to.
    /// </summary>
    private const float EVOLVE_PANEL_VISIBLE = 172;
    private const float EVOLVE_PANEL_TWEEN_DURATION = 0.3f;
    /// <summary>
    /// Each channel is divided by 256, so 12 gives about 0.047. SetActive writes one of these two
    /// colors to every entry of statFrames.
    /// </summary>
    private static Color STAT_FRAME_ACTIVE_COLOR = new Color(12/256f, 41/256f, 85/256f);
    private static Color STAT_FRAME_INACTIVE_COLOR = new Color(48/256f, 48/256f, 48/256f);
    /// <summary>
    /// This is not a constant. Start sets it to the row layout's right edge plus 10. Because it is
    /// static, every row shares it, and the last row to run Start decides its value.
    /// </summary>
    private static float EVOLVE_PANEL_HIDDEN = 0;

    public PlayerCreatureUpgradeList parentList;

    public tk2dUIItem listItem;
    public ToggleSprite backgroundToggleSprite;
    public ToggleSprite frameToggleSprite;
    public tk2dTextMesh nameText;
    public tk2dTextMesh levelText;
    public tk2dTextMesh damageText;
    public tk2dTextMesh critRateText;
    public tk2dTextMesh critDamageText;
    public tk2dTextMesh dodgeText;
    public tk2dTextMesh speedText;
    public tk2dSprite creatureThumbnailSprite;
    public EvolveButton evolveButton;

    public GameObject evolutionMaxedPanel;
    public GameObject evolvePanel;
    public tk2dUILayout evolvePanelUiLayout;
    public PlayerCreatureEvolutionChoiceItem[] evolutionChoices;

    public tk2dBaseSprite[] statFrames;

    public Transform upgradeEffectPosition;
    public tk2dUILayout uiLayout;

    private PlayerCreatureSlot ownerSlot;
    private bool isEvolvePanelOpen = false;
    /// <summary>
    /// Starts true, so a first SetActive(true) returns early and leaves the sprites and colors as
    /// they are.
    /// </summary>
    private bool isActive = true;

    // Optimization, update UI label text only when required.
    private bool isCreatureStatInfoRequireUpdate = false;
    private bool isCreatureDisplayInfoRequireUpdate = false;
    private bool isButtonsRequireUpdate = false;

    /// <summary>
    /// All choices share one click handler, which finds the clicked choice by comparing uiItem
    /// references.
    /// </summary>
    private void Awake()
    {
        listItem.OnClickUIItem += ListItemClickHandler;
        evolveButton.OnClick += ShowEvolvePanel;

        for (int i = 0; i < evolutionChoices.Length; ++i)
        {
            evolutionChoices[i].uiItem.OnClickUIItem += EvolutionChoiceButtonClickHandler;
        }
    }

    private void Start()
    {
        // Splits the panel width into equal choice slots. Example: width 400 with 3 choices gives
        // (400 - 30 - 10 - 2*10) / 3 = 113.3 each, so choice 1 starts at left + 30 + 10 + 113.3 =
        // left + 153.3.
        float evolveChoicesTotalWidth = evolvePanelUiLayout.GetBoundsWidth();
        float evolveChoicesTotalMinX = evolvePanelUiLayout.GetBoundsLeft();
        float xGap = 10;
        float marginLeft = 30;
        float marginRight = 10;
        for (int i = 0; i < evolutionChoices.Length; ++i)
        {
            float choiceWidth = (evolveChoicesTotalWidth - marginLeft - marginRight - (evolutionChoices.Length - 1) * xGap) / evolutionChoices.Length;
            float choiceMinX = evolveChoicesTotalMinX + marginLeft + i * xGap + i * choiceWidth;
            float choiceMaxX = choiceMinX + choiceWidth;

            evolutionChoices[i].uiLayout.SetBoundsLeft(choiceMinX);
            evolutionChoices[i].uiLayout.SetBoundsRight(choiceMaxX);
        }

        // Set after the choices are laid out, so the panel begins just past the row's right edge.
        EVOLVE_PANEL_HIDDEN = uiLayout.GetBoundsRight() + 10;
        evolvePanel.transform.SetPositionX(EVOLVE_PANEL_HIDDEN);
    }

    /// <summary>
    /// Each Update method clears its own flag, so several stat recalculations in one frame cause
    /// one text rebuild.
    /// </summary>
    private void LateUpdate()
    {
        if (isCreatureStatInfoRequireUpdate)
        {
            UpdateCreatureStatInfo();
        }

        if (isCreatureDisplayInfoRequireUpdate)
        {
            UpdateCreatureDisplayInfo();
        }

        if (isButtonsRequireUpdate)
        {
            UpdateButtons();
        }
    }

    public void AssignCreatureSlot(PlayerCreatureSlot slot)
    {
        // Detaches from the previous slot so a reused row no longer reacts to its old slot's
        // events.
        if (ownerSlot != null)
        {
            ownerSlot.OnStatsRecalculated -= OwnerSlotStatsRecalculatedHandler;
            ownerSlot.OnUnlocked -= OwnerSlotUnlocked;
            ownerSlot.OnCreatureChanged -= OwnerSlotCreatureChangedHandler;
        }

        ownerSlot = slot;
        ownerSlot.OnStatsRecalculated += OwnerSlotStatsRecalculatedHandler;
        ownerSlot.OnUnlocked += OwnerSlotUnlocked;
        ownerSlot.OnCreatureChanged += OwnerSlotCreatureChangedHandler;

        // Runs the updates at once instead of waiting for LateUpdate. The slot must not be null,
        // because the handlers above dereference it.
        UpdateCreatureStatInfo();
        UpdateCreatureDisplayInfo();
        UpdateButtons();
    }

    public void ToggleEvolvePanel()
    {
        if (!isEvolvePanelOpen)
        {
            ShowEvolvePanel();
        }
        else
        {
            HideEvolvePanel();
        }
    }

    public void ShowEvolvePanel()
    {
        // Update the evolution choices content
        UpdateCreatureEvolutionData(ownerSlot);

        // Finishes any running slide first. Completing a hide tween runs its OnComplete, which
        // deactivates the panel, so the SetActive(true) below has to come after this.
        evolvePanel.transform.DOComplete();

        // All choices' buttons disabled when animating in, will enable the buttons once animation finished
        for (int i = 0; i < evolutionChoices.Length; ++i)
        {
            evolutionChoices[i].uiItem.enabled = false;
        }

        // Activate before animation as it is moving from outside of collider regions
        evolvePanel.SetActive(true);
        
        evolvePanel.transform.DOLocalMoveX(EVOLVE_PANEL_VISIBLE, EVOLVE_PANEL_TWEEN_DURATION).SetEase(Ease.InOutQuad).SetId(evolvePanel.transform).OnComplete(() => {
            for (int i = 0; i < evolutionChoices.Length; ++i)
            {
                evolutionChoices[i].uiItem.enabled = true;
            }
         });

        // Set at once rather than when the tween ends, so ToggleEvolvePanel reverses direction
        // even in the middle of a slide.
        isEvolvePanelOpen = true;

        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MENU_SLIDE);
    }

    public void HideEvolvePanel()
    {
        evolvePanel.transform.DOComplete();

        // All choices' buttons disabled when animating out
        for (int i = 0; i < evolutionChoices.Length; ++i)
        {
            evolutionChoices[i].uiItem.enabled = false;
        }

        float rightMostX = uiLayout.GetBoundsRight();
        // The panel stays active while it slides out and is deactivated only when the tween
        // completes.
        evolvePanel.transform.DOMoveX(EVOLVE_PANEL_HIDDEN, EVOLVE_PANEL_TWEEN_DURATION).SetEase(Ease.InOutQuad).SetId(evolvePanel.transform).OnComplete(() => {
            evolvePanel.SetActive(false);
        });

        isEvolvePanelOpen = false;

        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MENU_SLIDE);
    }

    private void OwnerSlotStatsRecalculatedHandler(CreatureSlot slot)
    {
        // Only marks the row dirty; LateUpdate does the actual refresh.
        isCreatureStatInfoRequireUpdate = true;
        isButtonsRequireUpdate = true;
    }

    private void OwnerSlotCreatureChangedHandler(CreatureSlot slot)
    {
        // Unlike a stat change, this refreshes at once and always plays the evolve effect.
        UpdateCreatureDisplayInfo(true);
    }

    private void OwnerSlotUnlocked(CreatureSlot slot)
    {
        // Restores the thumbnail, button and colors; does nothing if the row is already active.
        SetActive(true);
    }

    public void UpdateCreatureStatInfo()
    {
        UpdateLevelText(ownerSlot.Level);
        UpdateDamageText(ownerSlot.FinalDamage);
        UpdateStatsText(ownerSlot);

        isCreatureStatInfoRequireUpdate = false;
    }

    public void UpdateCreatureDisplayInfo(bool showEvolveEffect = false)
    {
        // Builds: family name, then the uiNameColor code, then " : " and the creature name, then a
        // white color code, so the colon and creature name show in the name color.
        string displayName = string.Format("{0}{2} : {1}{3}",
            ownerSlot.CreatureFamilyNameColored, ownerSlot.CreatureName,
            MonoSingleton<ColorSettingManager>.Instance.uiNameColor.ToTk2dTextColorCode(),
            Color.white.ToTk2dTextColorCode());
        UpdateNameText(displayName);

        if (showEvolveEffect)
        {
            // Evolve_A is also what any family not listed below gets.
            EffectsManager.Effects effect = EffectsManager.Effects.Evolve_A;

            switch (ownerSlot.CreatureFamily)
            {
                case Creature.Family.Krill:
                {
                    effect = EffectsManager.Effects.Evolve_A;
                    break;
                }
                case Creature.Family.Crab:
                {
                    effect = EffectsManager.Effects.Evolve_B;
                    break;
                }
                case Creature.Family.Lobster:
                {
                    effect = EffectsManager.Effects.Evolve_C;
                    break;
                }
            }

            // Reads ownerSlot when the callback runs, not when it is built. A relic is awarded
            // only if the current tier's level requirement is at least
            // playerCreatureBonusRelicLevel.
            System.Action evolveCallback = () => {
                if (ownerSlot.CurrentEvolutionTierData.levelRequirement >= CreatureSettings.Instance.playerCreatureBonusRelicLevel)
                {
                    int totalRelics = 1;
                    PlayerSystem.Instance.AddRelics(totalRelics);

                    // Update statistic
                    MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedRelicsCollected, totalRelics);

                    // The relic is taken from a pool and placed at world (0, 450, -2) at double
                    // scale before it flies toward the relic icon.
                    GameObject relicObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool("RelicEffect").RequestObject();
                    RelicParticle relic = relicObject.GetComponent<RelicParticle>();
                    relic.amount = totalRelics;

                    relic.transform.position = new Vector3(0f, 450f);
                    relic.transform.SetPositionZ(-2f);
                    // ParticleTargetReached removes this handler again, so a reused pooled relic
                    // does not collect duplicate handlers.
                    relic.explosionParticle.OnTargetReached += ParticleTargetReached;
                    relic.transform.localScale = Vector3.one * 2;

                    GameObject glowObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool("SpinningGlowEffect").RequestObject();
                    relic.attachedEffect = glowObject.GetComponent<AttachedEffect>();
                    relic.attachedEffect.AttachTo(relic.transform);
                    glowObject.transform.localPosition = new Vector3(0f, 0f, 0.0001f);
                    glowObject.transform.localScale = Vector3.zero;
                    glowObject.SetActiveWithCheck(true);

                    // At time 0 the target is set and the glow grows from 0 to 1 over 0.2 s. At
                    // 0.7 s the relic shrinks from 2 to 1 while the glow shrinks to 0, both over
                    // 0.5 s.
                    DOTween.Sequence()
                        .AppendCallback(() => { relic.explosionParticle.SetTarget(MonoSingleton<CoinManager>.Instance.relicIcon); })
                        .AppendInterval(0.7f)
                        .Append(relic.transform.DOScale(1, 0.5f))
                        .Join(glowObject.transform.DOScale(0, 0.5f))
                        .Insert(0f, glowObject.transform.DOScale(1, 0.2f));

                    relicObject.SetActive(true);

                    MonoSingleton<UIManager>.Instance.ShowPlayerRelicText();
                }
            };

            System.Action afterCallback = () => {
                // From() makes the thumbnail shrink from scale 4 back to its current scale over
                // 0.2 s.
                creatureThumbnailSprite.transform.DOScale(4f, 0.2f).From();
                UpdateCreatureThumbnail(ownerSlot.CreatureThumbnailSprite);
            };

            GameObject effectGameObject = MonoSingleton<EffectsManager>.Instance.PlayEffect(effect, null, null, null, null, true, afterCallback, evolveCallback);
            // The effect gets the sprite still on the thumbnail and the new creature's sprite,
            // because the thumbnail itself changes only in afterCallback.
            effectGameObject.GetComponent<EvolveEffect>().SetSprite(creatureThumbnailSprite.GetCurrentSpriteData(), ownerSlot.CreatureThumbnailSprite);
        }
        else
        {
            UpdateCreatureThumbnail(ownerSlot.CreatureThumbnailSprite);
        }
        
        // Locked slots dim the row; SetActive skips the work if the state is unchanged.
        SetActive(!ownerSlot.IsLocked);

        isCreatureDisplayInfoRequireUpdate = false;
    }

    public void UpdateButtons()
    {
        UpdateEvolveButton(ownerSlot);

        isButtonsRequireUpdate = false;
    }

    public void UpdateNameText(string name)
    {
        nameText.SetText(name);
    }

    public void UpdateLevelText(int level)
    {
        levelText.SetText(level.ToString());
    }

    public void UpdateDamageText(double damage)
    {
        damageText.SetText(
            string.Format(
                Language.Get("ui_textformat_damage_colored", "Game"), 
                damage.ToGameDisplayString(), 
                MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(),
                Color.white.ToTk2dTextColorCode()    
            )
        );
    }

    public void UpdateStatsText(CreatureSlot slot)
    {
        const string percentFormat = "{0}%";
        critRateText.SetText(string.Format(percentFormat, slot.FinalCriticalChance));
        critDamageText.SetText(string.Format("x{0}", slot.FinalCriticalDamageMultiplier));
        dodgeText.SetText(string.Format(percentFormat, slot.FinalDodgeChance));
        // Mathf.RoundToInt rounds halves to even, so 12.5 shows as 12 and 13.5 as 14.
        speedText.SetText(Mathf.RoundToInt(slot.FinalSpeed).ToString());
    }

    /// <summary>
    /// Inactive rows use the sprite of the same name with "_grayscale" appended, from the same
    /// collection.
    /// </summary>
    public void UpdateCreatureThumbnail(tk2dSpriteData spriteData)
    {
        if (isActive)
        {
            creatureThumbnailSprite.SetSprite(spriteData);
        }
        else
        {
            creatureThumbnailSprite.SetSprite(spriteData.Collection, spriteData.SpriteName + "_grayscale");
        }
    }

    public void UpdateEvolveButton(PlayerCreatureSlot slot)
    {
        if (slot == null)
        {
            return;
        }
        
        // Locked slots show the unlock progress requirement instead of an evolve level.
        if (slot.IsLocked)
        {
            evolveButton.IsEnabled = false;
            evolveButton.UpdateUnlockLevelText(((PlayerCreatureSlotBaseSetting)slot.BaseSetting).unlockProgressRequirement);
        }
        else
        {
            if (slot.IsNextEvolutionLevelRequirementMet)
            {
                evolveButton.IsEnabled = true;
            }
            else
            {
                evolveButton.IsEnabled = false;

                // Without a next tier the creature is fully evolved. The activeSelf check swaps
                // the button for the maxed panel only once.
                if (slot.NextEvolutionTierData != null)
                {
                    evolveButton.UpdateEvolveLevelText(slot.NextEvolutionTierData.levelRequirement);
                }
                else if (!evolutionMaxedPanel.activeSelf)
                {
                    evolutionMaxedPanel.SetActive(true);
                    evolveButton.gameObject.SetActive(false);
                }
            }
        }
    }

    public void UpdateCreatureEvolutionData(PlayerCreatureSlot slot)
    {
        if (slot == null)
        {
            return;
        }

        // Choice i is filled from entry i of the next tier's choices, so that tier needs at least
        // as many entries as evolutionChoices. Nothing changes when there is no next tier.
        for (int i = 0; i < evolutionChoices.Length; ++i)
        {
            if (slot.NextEvolutionTierData != null)
            {
                evolutionChoices[i].UpdateEvolutionData(slot.NextEvolutionTierData.evolutionChoices[i]);
            }
        }
    }

    private void ListItemClickHandler(tk2dUIItem uiItem)
    {
        MonoSingleton<UIManager>.Instance.ShowPlayerCreatureDetailsPopUp(ownerSlot);
    }

    private void EvolutionChoiceButtonClickHandler(tk2dUIItem uiItem)
    {
        // Evolution is attempted only while a next tier exists. The index is the position of the
        // clicked uiItem in evolutionChoices.
        if (ownerSlot.NextEvolutionTierData != null)
        {
            int index = -1;
            for (int i = 0; i < evolutionChoices.Length; ++i)
            {
                if (evolutionChoices[i].uiItem == uiItem)
                {
                    index = i;
                    break;
                }
            }

            PlayerCreatureSystem.Instance.Evolve(ownerSlot, index);

            HideEvolvePanel();
        }
    }

    /// <summary>
    /// Needs ownerSlot to be assigned, because the thumbnail and button are refreshed from it.
    /// </summary>
    public void SetActive(bool active)
    {
        if (isActive == active)
        {
            return;
        }

        isActive = active;

        UpdateCreatureThumbnail(ownerSlot.CreatureThumbnailSprite);
        UpdateEvolveButton(ownerSlot);

        backgroundToggleSprite.IsEnabled = active;
        frameToggleSprite.IsEnabled = active;
        if (active)
        {
            for (int i = 0; i < statFrames.Length; ++i)
            {
                statFrames[i].color = STAT_FRAME_ACTIVE_COLOR;
            }
        }
        else
        {
            for (int i = 0; i < statFrames.Length; ++i)
            {
                statFrames[i].color = STAT_FRAME_INACTIVE_COLOR;
            }
        }
    }

    /// <summary>
    /// Runs when the relic reaches the icon. Only the displayed relic count rises here, since
    /// evolveCallback has already added the relic itself; the particle is hidden and its glow
    /// released.
    /// </summary>
    private void ParticleTargetReached(ExplosionParticle particle)
    {
        particle.OnTargetReached -= ParticleTargetReached;
        RelicParticle relic = particle.GetComponent<RelicParticle>();
        PlayerSystem.Instance.AddDisplayedRelics(relic.amount);
        particle.gameObject.SetActive(false);

        if (relic.attachedEffect != null)
        {
            relic.attachedEffect.Remove();
            relic.attachedEffect = null;
        }
    }

    public void PlayUpgradeEffect()
    {
        // Plays the level-up effect at upgradeEffectPosition's world position.
        MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_LevelUp, upgradeEffectPosition.position, null, null, transform, false, null, null);
    }
}
