/*
 * Power-up that enables auto-tapping on the input manager while active. On deactivation it turns
 * auto-tapping off and stops the tapper crab effect.
 */
using UnityEngine;

public class AutoTapSpecialPowerUp : PowerUp
{
    public float autoTapsPerSecond = 10f;

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        MonoSingleton<InputManager>.Instance.IsAutoTapEnabled = true;
    }

    public override void Deactivate()
    {
        base.Deactivate();

        MonoSingleton<InputManager>.Instance.IsAutoTapEnabled = false;
        MonoSingleton<EffectsManager>.Instance.StopEffect(EffectsManager.Effects.TapperCrab);
    }

    public override string GetDescriptionDynamicValueString()
    {
        // The description shows the configured taps per second.
        return autoTapsPerSecond.ToString();
    }
}
