/*
 * Spends gold on creature and power-up upgrades. Each path prices the purchase, and TryPayGold
 * must cover the cost from both real and displayed gold before subtracting it from both. The
 * upgrade is applied only after payment succeeds, so a failed payment changes nothing.
 */
using System;

public static class UpgradeSystem
{
	public enum CreatureUpgradeType
	{
		AutoCreature,
		PlayerCreature,
		Summon
	}

	// Upgrades every player creature (crab) by the given levels; the crab slot's level sets the price
	public static void UpdatePlayerCreatures(int upgradeLevels)
	{
		if (upgradeLevels <= 0)
			return;

		// Reads the first slot of the player creature system.
		CreatureSlot slot = PlayerCreatureSystem.Instance.CreatureSlots[0];

		if (TryPayGold(CalculateUpgradeCost(slot, upgradeLevels)))
		{
			PlayerCreatureSystem.Instance.UpgradeAllCreatures(upgradeLevels);
		}
	}

	// Upgrades one creature slot (a queen); buying its first level unlocks it
	public static void UpgradeCreature(CreatureSlot slot, int upgradeLevels)
	{
		if (slot == null || upgradeLevels <= 0)
			return;

		if (TryPayGold(CalculateUpgradeCost(slot, upgradeLevels)))
		{
			slot.Upgrade(upgradeLevels);

			if (slot.IsLocked)
				slot.Unlock();
		}
	}

	public static void UpgradePowerUp(PowerUp powerUp)
	{
		if (powerUp == null)
			return;

		// Locked until the crab upgrade level reaches the power-up's requirement.
		if (powerUp.powerUpData.unlockLevelRequirement > PlayerCreatureSystem.Instance.GetCrabUpgradeLevel())
			return;

		if (TryPayGold(FormulaCalculations.CalculatePowerUpUpgradeCost(powerUp, powerUp.level + 1)))
		{
			powerUp.Upgrade();
		}
	}

	static double CalculateUpgradeCost(CreatureSlot slot, int upgradeLevels)
	{
		double totalCost = 0;
		for (int i = 0; i < upgradeLevels; i++)
		{
			// Sums per-level prices from the current level up, rounding the running total each
			// step: 3 levels from level 10 prices levels 10, 11 and 12.
			totalCost = Math.Round(totalCost + FormulaCalculations.CalculateCreatureUpgradeCost(slot, slot.Level + i));
		}

		return totalCost;
	}

	static bool TryPayGold(double cost)
	{
		PlayerSystem player = PlayerSystem.Instance;
		if (cost > player.Gold || cost > player.DisplayedGold)
			return false;

		player.AddGold(-cost);
		player.AddDisplayedGold(-cost);
		return true;
	}
}
