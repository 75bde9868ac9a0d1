/*
 * A fairy drop that activates at once when tapped: PickUp passes through the base state check and
 * then runs PickUpImmediate, which reports the fairy to FairyManager, plays the activation effect
 * and sound, adds 1 to the fairies-activated statistic and then kills it.
 */
using UnityEngine;
using DG.Tweening;

public class Fairy : Drop
{
    public enum Bonus
    {
        Player_GoldSmall = 0,
        Player_GoldLarge,
        Player_GemSmall,
        Player_GemLarge,
        Skill_AutoSpawn,
        Skill_Critical,
        Skill_ExtraAutoCreature,
        Skill_ExtraPlayerCreature,
        Skill_Gold,
        StatBoost_Speed,
        Modifier_GoldenMonster
    }

    public bool isPremiumBonus = false;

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
            MonoSingleton<FairyManager>.Instance.PickUpFairy(this);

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

        // Deactivating runs Drop.OnDisable, which sets Inactive and unregisters the drop, so later
        // pickup calls return false.
        gameObject.SetActive(false);
        DOTween.Kill(thisTransform);

        if (MonoSingleton<AudioManager>.isInstanceReady)
        {
            MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.FAIRY_LOOP);
        }

    }
}
