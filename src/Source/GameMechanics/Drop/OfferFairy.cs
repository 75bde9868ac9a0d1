/*
 * Same flow as the fairy drop, but the pickup is reported to FairyManager.PickUpOfferFairy: a tap
 * goes through the base state check, then PickUpImmediate plays the effect and sound, counts one
 * more activated fairy and kills the drop.
 */
using UnityEngine;
using DG.Tweening;

public class OfferFairy : Drop
{
    public enum Offer
    {
        /// <summary>
        /// Values are set explicitly in groups 1–7, 11–12 and 21–23, so adding or reordering
        /// members does not change existing numbers.
        /// </summary>
        Gem_GoldenRay = 1,
        Gem_TapperCrab = 2,
        Gem_UltimateGoldBoost = 3,
        Gem_Crystals = 4,
        Gem_PrestigeNoReset = 5,
        Gem_Charge = 6,
        Gem_AllPowers = 7,
        IAP_GemOffer1 = 11,
        IAP_GemOffer2 = 12,
        IAP_GemBundle1 = 21,
        IAP_GemBundle2 = 22,
        IAP_GemBundle3 = 23
    }

    override public bool PickUp(Vector3 tapPosition)
    {
        if (base.PickUp(tapPosition))
        {
            return PickUpImmediate();
        }

        return false;
    }

    public override bool PickUpImmediate()
    {
        if (base.PickUpImmediate())
        {
            MonoSingleton<FairyManager>.Instance.PickUpOfferFairy(this);

            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Fairy_Activate, thisTransform.position);

            MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedFairiesActivated, 1);

            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.FAIRY_ACTIVATE);
            Kill();
            return true;
        }

        return false;
    }

    public override void Kill()
    {
        base.Kill();

        // Disabling triggers Drop.OnDisable, which marks the drop Inactive and removes it from
        // DropsManager.
        gameObject.SetActive(false);
        DOTween.Kill(thisTransform);

        if (MonoSingleton<AudioManager>.isInstanceReady)
        {
            MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.FAIRY_LOOP);
        }

    }
}
