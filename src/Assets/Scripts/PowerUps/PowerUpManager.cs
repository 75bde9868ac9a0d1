/*
 * Holds the power-ups in an array indexed by PowerUpType's ordinal, and Load links each skill
 * button to the power-up at the same index. Load also registers the manager with the save system
 * under "PowerUp". After that, save and restore run through the JSON methods. Special power-ups
 * sit in separate fields, and of these only the monster gold boost is saved or checked. A prestige
 * reset clears the power-ups first, then the buttons.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class PowerUpManager : MonoSingleton<PowerUpManager>, ISaveGameDataHandler
{
    /// <summary>
    /// The order must match the powerUps array, because callers index by ordinal; for example,
    /// Critical reads powerUps[2].
    /// </summary>
    public enum PowerUpType
    {
        Nuke,
        AutoSpawn,
        Critical,
        ExtraAutoCreature,
        ExtraPlayerCreature,
        Gold
    }

    public SkillButton[] skillButtons;
    /// <summary>
    /// This array must cover every enum value and every skill button, or the index lookups throw.
    /// </summary>
    public PowerUp[] powerUps;

    public PowerUp speedBoostPowerUp;
    public GoldenMonsterBoostPowerUp goldenMonsterBoostPowerUp;
    public PowerUp massiveGoldSpecialPowerUp;
    public PowerUp instantKillSpecialPowerUp;
    public PowerUp refreshSkillSpecialPowerUp;
    public AutoTapSpecialPowerUp autoTapSpecialPowerUp;
    public MonsterGoldBoostSpecialPowerUp monsterGoldBoostSpecialPowerUp;

    void Start()
    {
    }

    public void Load()
    {
        for (int i = 0; i < skillButtons.Length; i++)
        {
            // Button i gets power-up i; having more buttons than power-ups throws
            // IndexOutOfRangeException.
            skillButtons[i].AssignPowerUp(powerUps[i]);
        }

        SaveGameSystem.Instance.RegisterSaveGameData("PowerUp", this);
    }

    public void ActivatePowerUp(PowerUpType type)
    {
        int index = (int)type;
        powerUps[index].Activate();
    }

    public void ActivatePowerUpSpecial(PowerUpType type)
    {
        int index = (int)type;
        powerUps[index].ActivateSpecial();
    }

    public bool IsPowerUpActive(PowerUpType type)
    {
        int index = (int)type;
        return powerUps[index].IsActive;
    }

    public PowerUp GetPowerUp(PowerUpType type)
    {
        int index = (int)type;
        return powerUps[index];
    }

    public void CheckAllSkillActive()
    {
        // Only the monster gold boost is checked here; if it is still active, it is started again.
        if (monsterGoldBoostSpecialPowerUp.CheckIsStillActive())
        {
            monsterGoldBoostSpecialPowerUp.Reactivate();
        }
    }

    public float CalculateResetCooldownCost()
    {
        float accumulatedCooldown = 0;

        for (int i = 0; i < powerUps.Length; i++)
        {
            // Only inactive power-ups add their remaining cooldown; for example, 30 s and 45 s
            // left, plus one active power-up, pass 75 to the formula.
            if (powerUps[i].IsActive == false)
            {
                accumulatedCooldown += powerUps[i].CooldownRemaining;
            }
        }

        return FormulaCalculations.CalculateResetCooldownCost(accumulatedCooldown);
    }

    public void StackableActivateAllPowerUps()
    {
        for (int i = 0; i < skillButtons.Length; i++)
        {
            skillButtons[i].StackableActivate();
        }
    }

    //SaveGameData
    public string GetSaveGameData()
    {
        PowerUpManagerSaveData saveData = new PowerUpManagerSaveData();

        // There is one string per power-up, in array order, and each holds that power-up's own
        // serialized data nested inside this JSON.
        saveData.BasicDatas = new string[powerUps.Length];

        for (int i = 0; i < powerUps.Length; i++)
        {
            saveData.BasicDatas[i] = this.powerUps[i].GetSaveGameData();
        }

        saveData.BoostData = monsterGoldBoostSpecialPowerUp.GetSaveGameData();

        return JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        try
        {
            PowerUpManagerSaveData saveData = JsonConvert.DeserializeObject<PowerUpManagerSaveData>(dataString);

            //We dont save the cooldown, since after restarting, user will need to wait cooldown time again, like a cache?
            for (int i = 0; i < saveData.BasicDatas.Length; i++)
            {
                // Saves with extra entries have those entries ignored; saves with fewer entries
                // leave the remaining power-ups untouched.
                if(this.powerUps.Length > i)
                {
                    this.powerUps[i].LoadSaveGameData(versionNumber, saveData.BasicDatas[i]);
                }
            }

            // Older or empty saves without boost data leave the boost as it is.
            if (string.IsNullOrEmpty(saveData.BoostData) == false)
            {
                this.monsterGoldBoostSpecialPowerUp.LoadSaveGameData(versionNumber, saveData.BoostData);
            }
        }
        catch(Exception e)
        {
            // Any exception, such as malformed JSON or a missing BasicDatas array, is logged and
            // swallowed, and power-ups loaded before the error keep their restored state.
            Debug.LogWarningFormat("PowerUpManager.LoadSaveGameData : Error when loading game data.");
        }
    }

    public void PrestigeReset()
    {
        foreach(var powerUp in this.powerUps)
        {
            powerUp.PrestigeReset();
        }

        for(int i = 0; i < skillButtons.Length; i++)
        {
            skillButtons[i].PrestigeReset();
        }
    }

}
