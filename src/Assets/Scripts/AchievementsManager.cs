/*
 * Keeps one Achievement for each AchievementData asset found under the settings resource folder.
 * Every frame it checks each one for a reached target, and it saves and restores their claimed
 * levels and progress bases through the save system under one key. The list is filled once in
 * init, and saving and loading both work from that list. An achievement whose asset is gone is
 * therefore dropped from new saves, and one missing from a save restarts at level zero.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class AchievementsManager : MonoSingleton<AchievementsManager>, ISaveGameDataHandler
{
    private const string SAVE_KEY = "Achievements";
    private const string ACHIEVEMENT_DATA_PATH = "Settings/Achievements";

    public List<Achievement> AchievementList { get; private set; } = new List<Achievement>();

    protected override void init()
    {
        // Without this guard a second init would add every achievement again and register a second
        // time.
        if (isInit)
            return;

        base.init();

        foreach (AchievementData data in Resources.LoadAll<AchievementData>(ACHIEVEMENT_DATA_PATH))
        {
            AchievementList.Add(new Achievement(data));
        }

        SaveGameSystem.Instance.RegisterSaveGameData(SAVE_KEY, this);
    }

    private void Update()
    {
        // Checking every frame catches statistic changes made anywhere; each Achievement raises
        // its event only once per crossing, so this polling does not repeat it.
        for (int i = 0; i < AchievementList.Count; i++)
        {
            AchievementList[i].CheckTargetReached();
        }
    }

    public string GetSaveGameData()
    {
        Dictionary<string, AchievementSaveData> saveData = new Dictionary<string, AchievementSaveData>();
        foreach (Achievement achievement in AchievementList)
        {
            saveData[achievement.ShortKey] = new AchievementSaveData { Lvl = achievement.CurrentLevel, Base = achievement.ProgressBase };
        }
        return JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        // A JSON "null" deserializes to null; it falls back to an empty map, so every achievement
        // goes to SetState(0, 0).
        Dictionary<string, AchievementSaveData> saveData = JsonConvert.DeserializeObject<Dictionary<string, AchievementSaveData>>(dataString) ?? new Dictionary<string, AchievementSaveData>();
        foreach (Achievement achievement in AchievementList)
        {
            AchievementSaveData achievementSaveData;
            if (saveData.TryGetValue(achievement.ShortKey, out achievementSaveData))
            {
                achievement.SetState(achievementSaveData.Lvl, achievementSaveData.Base);
            }
            else
            {
                achievement.SetState(0, 0d);
            }
        }
    }

    [Serializable]
    private class AchievementSaveData
    {
        public int Lvl;
        public double Base;
    }
}
