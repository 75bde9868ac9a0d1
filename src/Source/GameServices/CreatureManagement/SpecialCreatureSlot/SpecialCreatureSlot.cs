/*
 * A creature slot that reads its texts from the "SpecialCreatures" localization sheet and its
 * auto-spawn interval from its base setting. RecalculateStats copies SpawnInterval into
 * FinalSpawnInterval, and AutoSpawnInterval returns that value, so the interval stays 0 until
 * RecalculateStats is called. Only the level and the lock state are saved, as JSON.
 */
using Newtonsoft.Json;
using UnityEngine;

public class SpecialCreatureSlot : CreatureSlot, IAutoSpawnCreatureSlot
{
    private const string LOCALIZATION_SHEET_NAME = "SpecialCreatures";

    public float FinalSpawnInterval;

    public virtual float SpawnInterval
    {
        get
        {
            // Throws an invalid cast exception if BaseSetting is not a
            // SpecialCreatureSlotBaseSetting.
            return ((SpecialCreatureSlotBaseSetting)BaseSetting).baseSpawnInterval;
        }
    }

    public override string CreatureName
    {
        get
        {
            // For a shortKey of "x" the key is "specialcreature_x_name". The description and
            // extra-info keys differ only in the last part.
            string locKey = string.Format("specialcreature_{0}_{1}", CreatureData.shortKey, "name");
            return Language.Get(locKey, LOCALIZATION_SHEET_NAME);
        }
    }

    public override string CreatureDescription
    {
        get
        {
            string locKey = string.Format("specialcreature_{0}_{1}", CreatureData.shortKey, "desc");
            return Language.Get(locKey, LOCALIZATION_SHEET_NAME);
        }
    }

    public virtual string ExtraInfo1
    {
        get
        {
            string locKey = string.Format("specialcreature_{0}_{1}", CreatureData.shortKey, "extrainfo1");

            // Unlike the name and description, a missing extra-info key returns an empty string
            // instead of calling Get.
            if (Language.Has(locKey, LOCALIZATION_SHEET_NAME))
            {
                return Language.Get(locKey, LOCALIZATION_SHEET_NAME);
            }

            return string.Empty;
        }
    }

    public virtual string ExtraInfo2
    {
        get
        {
            string locKey = string.Format("specialcreature_{0}_{1}", CreatureData.shortKey, "extrainfo2");

            if (Language.Has(locKey, LOCALIZATION_SHEET_NAME))
            {
                return Language.Get(locKey, LOCALIZATION_SHEET_NAME);
            }

            return string.Empty;
        }
    }

    public override bool IsEnabled
    {
        get
        {
            return base.IsEnabled;
        }
    }

    public float AutoSpawnInterval
    {
        get
        {
            return FinalSpawnInterval;
        }
    }

    public bool IsAutoSpawnEnabled
    {
        get
        {
            return IsEnabled;
        }
    }

    public override void Reset()
    {
        base.Reset();
    }

    public virtual void RecalculateStats()
    {
        FinalSpawnInterval = SpawnInterval;
    }

    public override string GetSaveGameData()
    {
        SpecialCreatureSlotSaveData savedData = new SpecialCreatureSlotSaveData()
        {
            Lvl = Level,
            Lock = isLocked,
        };

        return JsonConvert.SerializeObject(savedData);
    }

    public override void LoadSaveGameData(int versionNumber, string dataString)
    {
        // versionNumber is not used. The JSON fields Lvl and Lock map straight back onto Level and
        // isLocked.
        SpecialCreatureSlotSaveData savedData = JsonConvert.DeserializeObject<SpecialCreatureSlotSaveData>(dataString);

        Level = savedData.Lvl;
        isLocked = savedData.Lock;
    }
}
