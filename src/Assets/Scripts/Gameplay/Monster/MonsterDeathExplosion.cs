/*
 * Plays a growing blast that either knocks back or kills the creatures it touches. Awake caches
 * the transform and hides the object, so each later activation runs OnEnable, which starts the
 * scale tween. The blast grows from zero to full size over 0.4 seconds along the inspector curve,
 * then resets its scale and deactivates itself. While it is active, trigger contacts with
 * creatures that can move either dodge or die.
 */
using DG.Tweening;
using UnityEngine;

public class MonsterDeathExplosion : MonoBehaviour
{
    public AnimationCurve explosionTweenEasing;
    private Transform thisTransform;
    public float bossExplodeForce = 100f;

    private void Awake()
    {
        thisTransform = transform;
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        StartExplosion();
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        CollisionDetected(coll);
    }

    private void CollisionDetected(Collider2D coll)
    {
        if (!coll.CompareTag("Creature"))
        {
            return;
        }

        Creature creature = coll.gameObject.GetComponent<Creature>();
        // Creatures whose movement is off are skipped, so a creature still being pushed by a dodge
        // cannot be hit again.
        if (creature == null || !creature.IsMovementEnabled)
        {
            return;
        }

        if (creature.CheckDodgeSuccess())
        {
            Vector3 creaturePosition = creature.transform.position;
            // The push runs along the line from the blast centre through the creature,
            // bossExplodeForce units away.
            Vector3 direction = creaturePosition - thisTransform.position;
            // Movement stays off until the 0.5 second push tween completes.
            creature.DisableMovement();
            creature.transform.DOMove(creaturePosition + direction.normalized * bossExplodeForce, 0.5f, false)
                .SetEase(Ease.OutExpo)
                .OnComplete(() =>
                {
                    creature.EnableMovement();
                });
            MonoSingleton<UIManager>.Instance.DisplayDodgeText(creaturePosition);
        }
        else
        {
            creature.Die();
            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_Death,
                creature.Transform.position,
                Quaternion.LookRotation(creature.Transform.position - MonoSingleton<GameManager>.Instance.bossSpawnPosition.position, Vector3.back),
                null, null, false, null, null);

            EffectsManager.Effects bloodStainEffect = EffectsManager.Effects.AutoCreature_BloodStain;
            Vector3 bloodStainScale = Vector3.one;
            // Any other creature type keeps the auto-creature stain at scale one.
            if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature)
            {
                bloodStainEffect = EffectsManager.Effects.AutoCreature_BloodStain;
                bloodStainScale = Vector3.one * Random.Range(0.6f, 0.8f);
            }
            else if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.PlayerCreature)
            {
                bloodStainEffect = EffectsManager.Effects.Creature_BloodStain;
                bloodStainScale = Vector3.one * Random.Range(0.3f, 0.5f);
            }

            MonoSingleton<EffectsManager>.Instance.PlayEffect(bloodStainEffect,
                creature.Transform.position,
                Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.forward),
                bloodStainScale, null, false, null, null);

            // Clones die without the death sound.
            if (!creature.isClone)
            {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CRAB_DEATH, false, 1f);
            }
        }
    }

    public void ExplosionEnd()
    {
        // Deactivates without resetting the scale.
        gameObject.SetActive(false);
    }

    public void StartExplosion()
    {
        thisTransform.localScale = Vector3.zero;
        thisTransform.DOScale(1f, 0.4f)
            .SetEase(explosionTweenEasing)
            .OnComplete(() =>
            {
                thisTransform.localScale = Vector3.zero;
                gameObject.SetActive(false);
            });
    }
}
