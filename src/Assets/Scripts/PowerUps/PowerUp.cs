/*
 * Base class for timed abilities that also have a level, an optional talent and save data. Update
 * advances a running activation until its length is used up. EndActivation then calls Deactivate,
 * may start a cooldown, and settles the state at Cooldown or Inactive; any cooldown counts down on
 * its own from there. All three public activation methods go through StartActivation, which either
 * starts a fresh run and calls the ActivateInternal hook or extends a run already going.
 * Subclasses supply effects through ActivateInternal and Deactivate, store talents through
 * GetTalent and SetTalent, and may change duration and cooldown through the Calculate methods.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public abstract class PowerUp : MonoBehaviour
{
    /// <summary>
    /// Active and ActiveSpecial both count as active; Cooldown lasts only while cooldownRemaining
    /// is above zero.
    /// </summary>
    public enum State
    {
        Inactive,
        Active,
        ActiveSpecial,
        Cooldown
    }

    /// <summary>
    /// Serialized to JSON by GetSaveGameData, e.g. level 3 with talent 2 gives
    /// {"Lvl":3,"Talent":2}.
    /// </summary>
    class SaveData
    {
        public int Lvl;
        public int Talent;
    }

    public PowerUpData powerUpData;
    /// <summary>
    /// 0 or less means locked; Upgrade raises it by one with no upper bound.
    /// </summary>
    public int level;
    public float defaultDuration;
    public float defaultCooldown;
    /// <summary>
    /// Level at or above which LearnTalent accepts a talent.
    /// </summary>
    public int talentLevelRequirement = 10;

    public event Action OnUnlocked;
    public event Action OnTalentChanged;
    public event Action OnDataLoaded;
    public event Action OnUpgraded;
    public event Action OnCooldownReset;
    public event Action OnDeactivated;

    protected State currentState = State.Inactive;
    // Seconds since activation, and the length of the current activation
    protected float activeDuration;
    protected float currentDuration;
    /// <summary>
    /// Seconds of cooldown left, and the full length of the cooldown they started from, which is
    /// used to normalize them.
    /// </summary>
    protected float cooldownRemaining;
    protected float currentCooldown;
    /// <summary>
    /// Whether the current activation ends in a cooldown; it is ORed across stacked activations, so
    /// one player activation in the stack is enough.
    /// </summary>
    bool cooldownOnEnd;
    /// <summary>
    /// Makes the body of Init, and of any override that checks its result, run once, whether Start
    /// or an activation reaches it first.
    /// </summary>
    bool isInit;

    #region Unity Functions

    protected virtual bool Init()
    {
        if (isInit)
        {
            return false;
        }

        isInit = true;
        return true;
    }

    void Start()
    {
        Init();
    }

    protected virtual void Update()
    {
        // Example: a 10 s activation extended once to 20 s ends on the first frame where
        // activeDuration reaches 20.
        if (IsActive)
        {
            activeDuration += Time.deltaTime;

            if (activeDuration >= currentDuration)
            {
                EndActivation();
            }
        }

        // This runs independently of the active check, so a cooldown left over from before a
        // purchased activation keeps counting down during it; the state is moved to Inactive only
        // when it was Cooldown.
        if (cooldownRemaining > 0f)
        {
            cooldownRemaining = Mathf.Max(0f, cooldownRemaining - Time.deltaTime);

            if (cooldownRemaining <= 0f && currentState == State.Cooldown)
            {
                currentState = State.Inactive;
            }
        }
    }

    #endregion Unity Functions

    #region State

    public bool IsActive
    {
        get { return currentState == State.Active || currentState == State.ActiveSpecial; }
    }

    public bool IsLocked
    {
        get { return level <= 0; }
    }

    public float ActualDuration
    {
        get { return CalculateActualDuration(); }
    }

    public float ActualCooldown
    {
        get { return CalculateActualCooldown(); }
    }

    public float DurationRemaining
    {
        get { return IsActive ? Mathf.Max(0f, currentDuration - activeDuration) : 0f; }
    }

    public float CooldownRemaining
    {
        get { return Mathf.Max(0f, cooldownRemaining); }
    }

    public float NormalizedDurationRemaining
    {
        // Both normalized values are 0 when their full length is 0, which avoids a division by
        // zero; e.g. 3 s left of 12 gives 0.25.
        get { return currentDuration > 0f ? Mathf.Clamp01(DurationRemaining / currentDuration) : 0f; }
    }

    public float NormalizedCooldownRemaining
    {
        get { return currentCooldown > 0f ? Mathf.Clamp01(CooldownRemaining / currentCooldown) : 0f; }
    }

    /// <summary>
    /// Only a gate for callers; StartActivation does not consult it.
    /// </summary>
    public virtual bool CanActivate()
    {
        return !IsLocked && !IsActive && CooldownRemaining <= 0f;
    }

    public virtual float CalculateActualDuration()
    {
        return defaultDuration;
    }

    public virtual float CalculateActualCooldown()
    {
        return defaultCooldown;
    }

    #endregion State

    #region Activation

    // Player activation: a cooldown follows
    public virtual void Activate()
    {
        StartActivation(State.Active, true);
    }

    // Fairy activation: stronger where the subclass says so, no cooldown after
    public virtual void ActivateSpecial()
    {
        StartActivation(State.ActiveSpecial, false);
    }

    // Purchased activation: ignores cooldown and lock, adds to a running activation
    public virtual void StackableActivate()
    {
        StartActivation(State.Active, false);
    }

    void StartActivation(State state, bool withCooldown)
    {
        // An activation can arrive before Start has run, so Init is forced here for subclasses
        // that build state in it.
        Init();

        // Stacking adds another full duration, keeps the current state and does not call
        // ActivateInternal again, so effects are applied once; e.g. a 10 s duration with 4 s
        // elapsed becomes 20 s with 16 s left.
        if (IsActive)
        {
            currentDuration += CalculateActualDuration();
            cooldownOnEnd |= withCooldown;
            return;
        }

        currentState = state;
        cooldownOnEnd = withCooldown;
        activeDuration = 0f;
        currentDuration = CalculateActualDuration();
        ActivateInternal();
    }

    protected virtual void ActivateInternal()
    {
    }

    public virtual void Deactivate()
    {
        currentState = State.Inactive;
    }

    /// <summary>
    /// Reached only from Update, when the active time runs out.
    /// </summary>
    void EndActivation()
    {
        // Read before the flag is reset below.
        bool withCooldown = cooldownOnEnd;
        Deactivate();

        activeDuration = 0f;
        currentDuration = 0f;
        cooldownOnEnd = false;

        if (withCooldown)
        {
            currentCooldown = CalculateActualCooldown();
            cooldownRemaining = currentCooldown;
        }

        // The state can become Cooldown even when no new cooldown was started, if one from before
        // a purchased activation is still running.
        currentState = cooldownRemaining > 0f ? State.Cooldown : State.Inactive;

        if (OnDeactivated != null)
        {
            OnDeactivated();
        }
    }

    /// <summary>
    /// Leaves any running activation untouched.
    /// </summary>
    public void ResetCooldown()
    {
        cooldownRemaining = 0f;

        if (currentState == State.Cooldown)
        {
            currentState = State.Inactive;
        }

        if (OnCooldownReset != null)
        {
            OnCooldownReset();
        }
    }

    #endregion Activation

    #region Upgrade

    public void Upgrade()
    {
        level++;

        // OnUnlocked fires only on the step from 0 to 1.
        if (level == 1 && OnUnlocked != null)
        {
            OnUnlocked();
        }

        if (OnUpgraded != null)
        {
            OnUpgraded();
        }
    }

    /// <summary>
    /// Returns to the locked, idle state; SetTalent is called only when a talent is set, so
    /// OnTalentChanged does not fire for nothing.
    /// </summary>
    public virtual void PrestigeReset()
    {
        currentState = State.Inactive;
        activeDuration = 0f;
        currentDuration = 0f;
        cooldownRemaining = 0f;
        cooldownOnEnd = false;
        level = 0;

        if (GetTalent() != 0)
        {
            SetTalent(0);
        }
    }

    #endregion Upgrade

    #region Talents

    public PowerUpData.TalentData[] Talents
    {
        // A null talent list reads as empty, so the index checks below need no null test.
        get { return powerUpData.talents ?? new PowerUpData.TalentData[0]; }
    }

    // -1 when no talent is learned (talent enums start with None)
    public int SelectedTalentIndex
    {
        get { return GetTalent() - 1; }
    }

    public PowerUpData.TalentData SelectedTalentData
    {
        get
        {
            int index = SelectedTalentIndex;
            // Null when no talent is learned or when the stored value is past the end of the list.
            return index >= 0 && index < Talents.Length ? Talents[index] : null;
        }
    }

    public int TalentLevelRequirement
    {
        get { return talentLevelRequirement; }
    }

    public bool IsTalentRequirementMet
    {
        get { return level >= TalentLevelRequirement; }
    }

    /// <summary>
    /// The index is 0-based and stored as index + 1. If the level is too low or the index is out of
    /// range, nothing changes, and the name returned is that of the talent already held.
    /// </summary>
    public string LearnTalent(int index)
    {
        if (IsTalentRequirementMet && index >= 0 && index < Talents.Length)
        {
            SetTalent(index + 1);
        }

        return GetTalentAnalyticsName();
    }

    public string ResetTalent()
    {
        // Read before the reset so the caller gets the name of the talent being dropped.
        string talentName = GetTalentAnalyticsName();
        SetTalent(0);
        return talentName;
    }

    /// <summary>
    /// The base only raises OnTalentChanged; overrides store the value and should call the base so
    /// listeners are told.
    /// </summary>
    protected virtual void SetTalent(int talent)
    {
        if (OnTalentChanged != null)
        {
            OnTalentChanged();
        }
    }

    protected virtual int GetTalent()
    {
        return 0;
    }

    public virtual string GetTalentAnalyticsName()
    {
        return "None";
    }

    #endregion Talents

    #region Text

    public string Name
    {
        get { return powerUpData.Name; }
    }

    public tk2dSpriteData IconSprite
    {
        get { return powerUpData.iconSprite; }
    }

    public virtual string GetDescriptionDynamicValueString()
    {
        return string.Empty;
    }

    public virtual string GetNextLevelDifferenceValueString()
    {
        return string.Empty;
    }

    public string GetFormattedShortDescription()
    {
        string format = Localized(powerUpData.ShortDescriptionFormat, "shortdesc", powerUpData.descriptionFormat);
        return string.Format(format, GetDescriptionDynamicValueString());
    }

    public string GetFormattedNextLevelDifference()
    {
        string format = Localized(powerUpData.NextLevelDifferenceFormat, "nextleveldiff", powerUpData.nextLevelDifferenceFormat);
        return string.Format(format, GetNextLevelDifferenceValueString());
    }

    // Language answers the key itself when the sheet lacks it; the data's own text is used then
    string Localized(string text, string suffix, string fallback)
    {
        // E.g. shortKey gold with suffix shortdesc gives powerup_gold_shortdesc; if the text
        // equals that key and a fallback exists, the fallback is returned.
        string key = string.Format("powerup_{0}_{1}", powerUpData.shortKey, suffix);
        return text == key && !string.IsNullOrEmpty(fallback) ? fallback : text;
    }

    #endregion Text

    #region Save Game Data

    public virtual string GetSaveGameData()
    {
        SaveData saveData = new SaveData();
        saveData.Lvl = level;
        saveData.Talent = GetTalent();
        return JsonConvert.SerializeObject(saveData);
    }

    public virtual void LoadSaveGameData(int versionNumber, string dataString)
    {
        // JSON null leaves level and talent as they were and fires no events.
        SaveData saveData = JsonConvert.DeserializeObject<SaveData>(dataString);
        if (saveData == null)
        {
            return;
        }

        // Captured first so OnUnlocked fires only when loading turns a locked power-up into an
        // unlocked one.
        bool wasLocked = IsLocked;
        level = saveData.Lvl;
        // Called even for talent 0, so OnTalentChanged fires on every successful load.
        SetTalent(saveData.Talent);

        if (wasLocked && !IsLocked && OnUnlocked != null)
        {
            OnUnlocked();
        }

        if (OnDataLoaded != null)
        {
            OnDataLoaded();
        }
    }

    #endregion Save Game Data
}
