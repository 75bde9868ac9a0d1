/*
 * Hands out a daily reward that repeats over a seven-day cycle. init fills a fixed seven-slot
 * table. GetReward turns a count of consecutive days into a fresh Reward copied from that table,
 * and for crystal days it also rolls a random crystal. GiveReward then grants it: it adds gems and
 * logs an analytics event, or passes the crystal choices to the crystal manager.
 */
using UnityEngine;

public class DailyDungeonManager : MonoSingleton<DailyDungeonManager> 
{
	public enum RewardType
	{
		Gem,
		Crystal
	}

	public class Reward
	{
		public RewardType type;
		public int amount;
		/// <summary>
		/// Always two slots. GetReward fills slot 0 and leaves slot 1 null until AddSecondCrystal
		/// fills it.
		/// </summary>
		public CrystalData[] crystalData = new CrystalData[2];

		public void AddSecondCrystal()
		{
			crystalData[1] = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();
		}
	}

	/// <summary>
	/// Reward template for each day of the cycle, indexed by day minus one. GetReward copies only
	/// type and amount from these entries.
	/// </summary>
	Reward[] dailyRewards = new Reward[7];

	protected override void init()
	{
		base.init();

		dailyRewards[0] = new Reward { type = RewardType.Gem, amount = 10 };
		dailyRewards[1] = new Reward { type = RewardType.Gem, amount = 15 };
		dailyRewards[2] = new Reward { type = RewardType.Gem, amount = 20 };
		dailyRewards[3] = new Reward { type = RewardType.Crystal, amount = 1 };
		dailyRewards[4] = new Reward { type = RewardType.Gem, amount = 30 };
		dailyRewards[5] = new Reward { type = RewardType.Gem, amount = 50 };
		dailyRewards[6] = new Reward { type = RewardType.Crystal, amount = 1 };

	}

	/// <summary>
	/// For crystals, the whole crystalData array is passed, including a second slot that may still
	/// be null.
	/// </summary>
	public void GiveReward(Reward reward)
	{
		switch (reward.type)
		{
			case RewardType.Gem:
				PlayerSystem.Instance.AddGems(reward.amount);
				AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", reward.amount, "DailyDungeon", "PearlReward");
				break;
			case RewardType.Crystal:
				MonoSingleton<CrystalManager>.Instance.AcquireCrystal(reward.crystalData);
				break;
		}
	}

	public Reward GetReward(int consecutiveDays)
	{
		Reward reward = new Reward();

		// C# remainder keeps the sign of the dividend. Day 10 gives 9 % 7 = 2, which is 20 gems.
		// Day 0 or a negative day gives a negative index, so it falls to the default case.
		switch ((consecutiveDays -1) % 7)
		{
			case 0:
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
				reward.type = dailyRewards[(consecutiveDays - 1) % 7].type;
				reward.amount = dailyRewards[(consecutiveDays - 1) % 7].amount;

				break;
			// Only reached when consecutiveDays is 0 or less, and it grants zero gems.
			default:
				// Give gems.
				reward.type = RewardType.Gem;
				reward.amount = 0;
				break;
		}

		// If reward is crystal.
		if (reward.type == RewardType.Crystal)
		{
			// Crystal rewards always grant one crystal, whatever the table holds.
			reward.amount = 1;

			// Get random crystals for user to choose from.
			reward.crystalData[0] = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();
			reward.crystalData[1] = null;
		}

		return reward;
	}
}
