/*
 * Power-up that grants a multiple of a normal monster's gold at the player's current level, then
 * shows a coin burst.
 */
using UnityEngine;

public class MassiveGoldSpecialPowerUp : PowerUp
{
    public double goldMultiplier = 500;

    public double CalculateGoldAmount()
    {
        // The level comes from the player's progress, so the payout grows as the player advances.
        // The description value uses the same calculation.
        int monsterLevel = FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress);
        return FormulaCalculations.CalculateMonsterGold(monsterLevel, Monster.Type.Normal) * goldMultiplier;
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        double gold = CalculateGoldAmount();
        PlayerSystem.Instance.AddGold(gold);
        MonoSingleton<CoinManager>.Instance.CreateCoinExplosion(gold, 30);
    }

    public override string GetDescriptionDynamicValueString()
    {
        return NumberUtils.ToGameDisplayString(CalculateGoldAmount());
    }
}
