/*
 * On activation, clears the cooldown of every power-up in the manager's list, including this one
 * if it is listed.
 */
using UnityEngine;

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
