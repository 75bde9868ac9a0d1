/*
 * Player state laid out as public fields for saving: currencies, progress, prestige, daily dungeon
 * data, boost and offer timestamps, game mode and cloud id.
 */
using System;

public class PlayerSystemSaveData
{
    public string Name;
    public bool Cheat;
    public double Gold;
    public int Gem;
    public int Relics;
    public int Progress;
    public int Prestige;
    public DateTime LastLogin;
    public double OfflineGold;
    public DateTime LastDailyDgn;
    public int DailyDgnDays;
    public int DailyDgnLvl;
    public DateTime LastPrestige;
    public int AreaIndex;
    public GameManager.GameMode GameMode;
    public DateTime DailyDgnBossGenDate;
    public DailyDungeonManager.Reward DailyDgnReward;
    public DateTime BoostLastWatch;
    public int BoostCount;
    public DateTime EvmevanCrabOffer;
    public string CloudId;
    public DateTime Timestamp;
}
