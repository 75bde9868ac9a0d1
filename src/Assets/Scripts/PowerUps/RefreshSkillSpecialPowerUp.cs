using UnityEngine;

// Shop item: ends the cooldown of every skill
public class RefreshSkillSpecialPowerUp : PowerUp
{
    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        foreach (PowerUp powerUp in MonoSingleton<PowerUpManager>.Instance.powerUps)
        {
            powerUp.ResetCooldown();
        }
    }
}
