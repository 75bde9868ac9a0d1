/*
 * Gold boost power-up with a normal level 1 and a longer special level 2, applied as a
 * MonsterGoldBoost stat in the global stats. The level and the UTC end time are saved as JSON.
 * After a load, Reactivate resumes the boost for the remaining seconds if the end time is still
 * ahead. While the boost is active, Update re-adds the stat every frame, and OnActivated fires on
 * activation, special upgrade and reactivation.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class MonsterGoldBoostSpecialPowerUp : PowerUp
{
    class BoostSaveData
    {
        /// <summary>
        /// A Lvl of 0 with an end time of DateTime.MinValue is what is saved when the boost is not
        /// running.
        /// </summary>
        public int Lvl;
        public DateTime EndTime;
    }

    /// <summary>
    /// Duration of the special level in seconds; 86400 is one day.
    /// </summary>
    public float superDuration = 86400f;

    public event Action OnActivated;

    Stat goldBoostBuff;
    /// <summary>
    /// Set only by LoadSaveGameData; MinValue means no boost is waiting to resume.
    /// </summary>
    DateTime savedEndTime = DateTime.MinValue;

    public bool IsAvailable
    {
        // The boost stays available while active even if progress is below the unlock requirement.
        get { return IsActive || PlayerSystem.Instance.Progress >= FormulaSettings.Instance.monsterGoldVars.monsterGoldBoostUnlockProgressRequirement; }
    }

    public bool IsSuperActive
    {
        get { return IsActive && level == 2; }
    }

    protected override bool Init()
    {
        if (base.Init())
        {
            goldBoostBuff = new Stat();
            goldBoostBuff.type = Stat.Type.MonsterGoldBoost;
            return true;
        }

        return false;
    }

    protected override void Update()
    {
        base.Update();

        // A prestige clears the global stats; the boost keeps going
        if (IsActive)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(goldBoostBuff);
        }
    }

    public override bool CanActivate()
    {
        return !IsActive;
    }

    public override void Activate()
    {
        if (IsActive)
        {
            return;
        }

        // Level 1 is set before the base activation runs.
        level = 1;
        base.Activate();
        RaiseActivated();
    }

    public override void ActivateSpecial()
    {
        level = 2;

        if (IsActive)
        {
            // Example: activeDuration 100, DurationRemaining 300 and superDuration 86400 give a
            // currentDuration of 86500, adding the larger of the remaining time and superDuration
            // to activeDuration.
            currentDuration = activeDuration + Mathf.Max(DurationRemaining, superDuration);
        }
        else
        {
            base.ActivateSpecial();
        }

        RaiseActivated();
    }

    public bool CheckIsStillActive()
    {
        // This is also true when the boost is not running but a loaded level has an end time still
        // in the future.
        return IsActive || (level > 0 && savedEndTime > DateTime.UtcNow);
    }

    public void Reactivate()
    {
        if (IsActive || !CheckIsStillActive())
        {
            return;
        }

        // Init runs first so that goldBoostBuff exists before ActivateInternal uses it.
        Init();
        // The boost resumes without base.Activate. The state is set directly, the elapsed time is
        // reset, and the duration becomes the seconds left until the saved end time.
        currentState = level == 2 ? State.ActiveSpecial : State.Active;
        activeDuration = 0f;
        currentDuration = (float)(savedEndTime - DateTime.UtcNow).TotalSeconds;
        ActivateInternal();
        RaiseActivated();
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        // The multiplier is stored as a percent, so 1.5 becomes an amount of 150.
        goldBoostBuff.amount = Mathf.RoundToInt(FormulaSettings.Instance.monsterGoldVars.monsterGoldBoostMultiplier * 100f);
        MonoSingleton<GlobalStatSystem>.Instance.AddStat(goldBoostBuff);
    }

    public override void Deactivate()
    {
        base.Deactivate();

        MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(goldBoostBuff);
        // Clearing the level and the saved end time stops CheckIsStillActive and Reactivate from
        // resuming the boost after a deactivation.
        level = 0;
        savedEndTime = DateTime.MinValue;
    }

    public override float CalculateActualDuration()
    {
        return level == 2 ? superDuration : defaultDuration;
    }

    public override string GetDescriptionDynamicValueString()
    {
        // Shown as a total factor, so a multiplier of 1.5 displays as 2.5.
        return (1f + FormulaSettings.Instance.monsterGoldVars.monsterGoldBoostMultiplier).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
    }

    void RaiseActivated()
    {
        if (OnActivated != null)
        {
            OnActivated();
        }
    }

    public override string GetSaveGameData()
    {
        BoostSaveData saveData = new BoostSaveData();
        saveData.Lvl = IsActive ? level : 0;
        // The end time is saved as an absolute UTC instant, so time that passes while the game is
        // closed still counts down the boost.
        saveData.EndTime = IsActive ? DateTime.UtcNow.AddSeconds(DurationRemaining) : DateTime.MinValue;
        return JsonConvert.SerializeObject(saveData);
    }

    public override void LoadSaveGameData(int versionNumber, string dataString)
    {
        BoostSaveData saveData = JsonConvert.DeserializeObject<BoostSaveData>(dataString);
        // Nothing is loaded when the data is missing or the boost is already running.
        if (saveData == null || IsActive)
        {
            return;
        }

        level = saveData.Lvl;
        // The kind is marked Utc to match DateTime.UtcNow, which this time is later compared with.
        savedEndTime = DateTime.SpecifyKind(saveData.EndTime, DateTimeKind.Utc);
    }
}
