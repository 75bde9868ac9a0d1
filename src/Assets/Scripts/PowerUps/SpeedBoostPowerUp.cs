/*
 * While active, adds a global creature-speed stat of speedIncrease and removes it on deactivation.
 * The Stat object is created once in Init and reused for every activation.
 */
using UnityEngine;

public class SpeedBoostPowerUp : PowerUp
{
    public int speedIncrease = 50;

    Stat speedBuff;

    protected override bool Init()
    {
        if (base.Init())
        {
            speedBuff = new Stat(Stat.Type.AllCreatureSpeedIncrease, speedIncrease);
            return true;
        }

        return false;
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        // Refreshed on each fresh activation so a changed speedIncrease takes effect; stacked
        // activations skip this hook, so the stat is added only once.
        speedBuff.amount = speedIncrease;
        MonoSingleton<GlobalStatSystem>.Instance.AddStat(speedBuff);
    }

    public override void Deactivate()
    {
        base.Deactivate();

        MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(speedBuff);
    }

    public override string GetDescriptionDynamicValueString()
    {
        return speedIncrease.ToString();
    }
}
