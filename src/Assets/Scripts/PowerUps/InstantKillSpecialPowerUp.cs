/*
 * Power-up that kills the active monster on activation and does nothing if there is none.
 */
using UnityEngine;

public class InstantKillSpecialPowerUp : PowerUp
{
    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        Monster monster = MonsterSystem.Instance.ActiveMonster;
        if (monster != null)
        {
            monster.Kill();
        }
    }
}
