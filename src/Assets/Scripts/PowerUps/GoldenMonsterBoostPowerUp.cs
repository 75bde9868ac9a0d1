/*
 * Power-up that adds a golden-monster chance stat to the global stats while active, and removes
 * that same Stat object on deactivation.
 */
using UnityEngine;

public class GoldenMonsterBoostPowerUp : PowerUp
{
    public int goldenMonsterChanceIncrease = 30;

    Stat chanceBuff;

    protected override bool Init()
    {
        if (base.Init())
        {
            // The stat is created once when Init succeeds and then reused, so RemoveStat gets the
            // instance that was added.
            chanceBuff = new Stat(Stat.Type.GoldenMonsterChanceIncrease, goldenMonsterChanceIncrease);
            return true;
        }

        return false;
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        // The amount is refreshed on each activation, so inspector changes take effect.
        chanceBuff.amount = goldenMonsterChanceIncrease;
        MonoSingleton<GlobalStatSystem>.Instance.AddStat(chanceBuff);
    }

    public override void Deactivate()
    {
        base.Deactivate();

        MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(chanceBuff);
    }
}
