/*
 * Runs a timed gold skill. While it is active, each tap that clears tapCooldown adds a fixed
 * gold-per-tap amount to a running total and grows the gold creature. On Deactivate the whole
 * total is paid to the player with coin and explosion effects. ActivateInternal captures the
 * selected talent and the per-tap value and clears the total. The talent decides whether monster
 * deaths add extra gold or whether the total also damages the active monster. Both event
 * subscriptions are made once, in Init.
 */
using UnityEngine;

public class GoldPowerUp : PowerUp
{
    public enum TalentChoice
    {
        None,
        IncreasedGold,
        GoldWhenMonsterDie,
        DamageByGold,
    }

    /// <summary>
    /// The per-tap multiplier is goldMultiplierBase at level 1 plus goldMultiplierIncreasePerLevel
    /// for each level above that.
    /// </summary>
    public float goldMultiplierBase;
    public float goldMultiplierIncreasePerLevel;

    public float tapCooldown;

    public TalentChoice selectedTalent;
    public float talentIncreasedGoldMultiplier;

    public float talentGoldOnMonsterDieMultiplier;
    public float talentDamageByGoldMultiplier;

    public Transform goldenLeechTransform;
    public GoldCreature goldCreature;

    public float activateSpecialMinimumMultiplier;
    /// <summary>
    /// Captured at activation, so changing selectedTalent mid-run affects neither the tap value nor
    /// the payout.
    /// </summary>
    protected TalentChoice currentInstanceTalent;

    protected double currentGoldPerTap;
    protected float previousTapTime;
    protected double totalGold;

    #region Unity Functions

    protected override bool Init()
    {
        if (base.Init())
        {
            MonoSingleton<InputManager>.Instance.OnTap += PlayerTapHandler;
            MonsterSystem.Instance.OnMonsterDied += MonsterDiedHandler;
            
            return true;
        }

        return false;
    }

    #endregion Unity Functions

    #region Event Handlers

    private void PlayerTapHandler(Vector3 position)
    {
        if (IsActive)
        {
            // Taps inside the cooldown still play the tap effect but add no gold and do not grow
            // the creature. previousTapTime is 0 after activation, so the first tap counts once
            // Time.time exceeds tapCooldown.
            if (previousTapTime + tapCooldown < Time.time)
            {
                totalGold += currentGoldPerTap;
                goldCreature.IncreaseSize();
                previousTapTime = Time.time;
            }

            MonoSingleton<EffectsManager>.Instance.PlayEffect(
                EffectsManager.Effects.GoldenLeech_Tap, goldenLeechTransform.position, default, default,
                goldenLeechTransform);
        }
    }

    private void MonsterDiedHandler(Monster monster)
    {
        // This handler stays subscribed for the object's whole life and checks only the talent
        // captured at the last activation; totalGold is zeroed on each activation.
        if (currentInstanceTalent == TalentChoice.GoldWhenMonsterDie)
        {
            // Adds a normal-type monster's gold for the dead monster's level, scaled by the talent
            // multiplier.
            totalGold += FormulaCalculations.CalculateMonsterGold(monster.level, Monster.Type.Normal) * talentGoldOnMonsterDieMultiplier;
        }
    }

    #endregion Event Handlers

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        // The talent must be captured before GetCurrentGoldPerTap, which reads
        // currentInstanceTalent for the IncreasedGold bonus.
        currentInstanceTalent = selectedTalent;
        // Gold per tap is fixed for the whole activation; later progress or stat changes do not
        // alter it.
        currentGoldPerTap = GetCurrentGoldPerTap(currentState);
        previousTapTime = 0f;
        totalGold = 0f;

        goldCreature.Activate();
    }

    public override void Deactivate()
    {
        base.Deactivate();

        if (currentInstanceTalent == TalentChoice.DamageByGold)
        {
            // Damage is dealt before the payout and uses the same total that is then added to the
            // player.
            var damageFromGold = totalGold * talentDamageByGoldMultiplier;
            MonsterSystem.Instance.ActiveMonster.ReceiveDamage(damageFromGold);
        }

        PlayerSystem.Instance.AddGold(totalGold);
        MonoSingleton<CoinManager>.Instance.CreateCoinExplosion(totalGold, 20);
        goldCreature.Deactivate();
        MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.GoldenLeech_Explode,
            goldenLeechTransform.position);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.GOLDEN_LEECH_EXPLODE);
    }

    public override float CalculateActualCooldown()
    {
        // Multiply reduction percentages together
        return base.CalculateActualCooldown() * (1f - MonoSingleton<GlobalStatSystem>.Instance.SkillGoldCooldownReduce / 100f);
    }

    public float GetTapGoldMultiplier()
    {
        // Level 1 or below uses only the base. Example: base 0.5, increase 0.1 and level 4 give
        // 0.5 + 3 * 0.1 = 0.8.
        return goldMultiplierBase + Mathf.Max(0, level - 1) * goldMultiplierIncreasePerLevel;
    }

    /// <summary>
    /// Worked example: normal monster gold 100 at the player's progress level, multiplier 0.8,
    /// IncreasedGold talent 0.5 and global amount stat 10 give 100 * 0.8 = 80, then * 1.5 = 120,
    /// then * 1.1 = 132.
    /// </summary>
    public double GetCurrentGoldPerTap(State state)
    {
        // Set up gold multiplier while not under special
        var goldMultiplier = GetTapGoldMultiplier();

        // Should not be lower than the set multiplier when activating special
        if (state == State.ActiveSpecial && goldMultiplier < activateSpecialMinimumMultiplier)
        {
            goldMultiplier = activateSpecialMinimumMultiplier;
        }

        // Calculate base gold based on the normal type monster's gold * multiplier
        var currentGoldPerTap = FormulaCalculations.CalculateMonsterGold(
            FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress), Monster.Type.Normal) *
                                goldMultiplier;

        // Increased gold talent buff
        if (currentInstanceTalent == TalentChoice.IncreasedGold)
        {
            currentGoldPerTap *= 1.0 + talentIncreasedGoldMultiplier;
        }

        // Gold amount increase from global stat
        currentGoldPerTap *= 1.0 + MonoSingleton<GlobalStatSystem>.Instance.SkillGoldAmountIncrease / 100.0;

        // The floor of 1 gives every counted tap at least one gold, even when the formula yields a
        // tiny amount.
        if (currentGoldPerTap < 1.0)
        {
            currentGoldPerTap = 1.0;
        }

        return currentGoldPerTap;
    }

    #region Upgrade

    public override string GetDescriptionDynamicValueString()
    {
        // Shows the multiplier as a whole percent; for example, 0.8 becomes "80".
        return Mathf.RoundToInt(GetTapGoldMultiplier() * 100).ToString();
    }

    public override string GetNextLevelDifferenceValueString()
    {
        return Mathf.RoundToInt(goldMultiplierIncreasePerLevel * 100).ToString();
    }

    protected override void SetTalent(int talent)
    {
        // The int maps directly onto the enum order (0 None, 1 IncreasedGold, 2
        // GoldWhenMonsterDie, 3 DamageByGold), and GetTalent returns the same int.
        selectedTalent = (TalentChoice)talent;
        base.SetTalent(talent);
    }

    protected override int GetTalent()
    {
        return (int)selectedTalent;
    }

    public override string GetTalentAnalyticsName()
    {
        // None and any unlisted value fall back to the base class name.
        switch (selectedTalent)
        {
            case TalentChoice.IncreasedGold:
                return "GoldenLeech:EnhancedMetabolism";
            case TalentChoice.GoldWhenMonsterDie:
                return "GoldenLeech:Absorption";
            case TalentChoice.DamageByGold:
                return "GoldenLeech:PowerOfGold";
            default:
                return base.GetTalentAnalyticsName();
        }
    }

    public override void PrestigeReset()
    {
        // Only the creature is hidden and unsubscribed here; this class's Deactivate, with its
        // payout, is not called.
        if (IsActive)
        {
            goldCreature.Deactivate();
        }

        base.PrestigeReset();
    }

    #endregion Upgrade
}
