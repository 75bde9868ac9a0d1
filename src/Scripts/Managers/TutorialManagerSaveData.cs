/// <summary>
/// Saved tutorial progress flags; each is false in a new instance until set.
/// </summary>
public class TutorialManagerSaveData
{
    public bool StartedGame;
    public bool FirstCrab;
    public bool TenCrab;
    public bool FirstQueen;
    public bool FirstPowerUp;
    public bool FirstBossExpired;
    public bool FirstRelic;
    public bool FirstFairy;
    public bool FirstPrestige;
    public bool FirstEvolution;
    public bool FirstTalent;
    public bool GiftedGold;
    public bool FirstCrystal;
}
