using UnityEngine;

[System.Serializable]
public class TournamentPrizeSettings
{
	public int rankLowerBound; // Range for which this prize will be distributed To a player...E.g If a ranger from 10-20 all player will get that price
	public int gemRewardAmount;
	public int crystalRewardAmount;
	public int skillPointRewardAmount;
}
