/*
 * Keeps a monster's health and lifecycle state and reacts to creatures touching its trigger
 * collider. All health changes go through CurrentHealth, which clamps the value and refreshes the
 * health UI. ReceiveDamage and Kill both end in Die, which reports to MonsterSystem and disables
 * the object. PreEnable sets a 0.65s invulnerable window before the monster becomes Alive. Only
 * Alive monsters take damage, but Invulnerable ones still animate hits and pass collisions on to
 * creatures. Update adds continuous damage derived from global stats.
 */
using DG.Tweening;
using UnityEngine;

public class Monster : MonoBehaviour
{
    public enum Type
    {
        Normal = 0,
        MiniBoss = 1,
        Boss = 2,
        Golden = 3,
        Offline = 4,
        DailyBoss = 5,
    }

    public enum MovementState
    {
        Entering = 0,
        Exiting = 1,
        Stationary = 2,
    }

    public enum State
    {
        Alive = 0,
        Dead = 1,
        Inactive = 2,
        Invulnerable = 3,
    }

    private const float INVULNERABLE_TIME = 0.65f;

    public Type type;
    public Tongue.TextureStyle tongueTexture;
    public float bodyRadius;
    public MonsterAnimationController animationController;
    public CircleCollider2D circleCollider;

    /// <summary>
    /// Collider offset cached on the first OnEnable or GetBodyPosition call; later changes to the
    /// collider's offset are not picked up.
    /// </summary>
    private Vector2? _circleColliderOffset;
    private double _currentHealth;

    public double maxHealth = 1d;
    public double goldAmount = 1d;
    public int level = 1;

    public double CurrentHealth
    {
        get { return _currentHealth; }
        // Values below 0.01 snap to zero so tiny remainders count as dead, and values above
        // maxHealth clamp to it; with maxHealth 100, setting 0.005 gives 0 and setting 100.5 gives
        // 100. Every assignment refreshes the UI, even when the value does not change.
        set
        {
            if (value < 0.01)
            {
                _currentHealth = 0d;
            }
            else if (value > maxHealth)
            {
                _currentHealth = maxHealth;
            }
            else
            {
                _currentHealth = value;
            }
            MonoSingleton<UIManager>.Instance.UpdateMonsterHealthUI(this);
        }
    }

    public State CurrentState { get; private set; }

    public MovementState CurrentMovementState { get; set; }

    /// <summary>
    /// ConstantDamageToMonster is a percentage of AverageDamage per second: 10 with an average of
    /// 50 gives 5 damage per second, scaled by the frame time.
    /// </summary>
    private void Update()
    {
        if (MonoSingleton<GlobalStatSystem>.isInstanceReady && CurrentState == State.Alive && MonoSingleton<GlobalStatSystem>.Instance.ConstantDamageToMonster > 0)
        {
            double damage = MonoSingleton<GlobalStatSystem>.Instance.ConstantDamageToMonster / 100f * PlayerCreatureSystem.Instance.AverageDamage * Time.deltaTime;
            ReceiveDamage(damage);
        }
    }

    /// <summary>
    /// Fills health through the field, so the setter's UI refresh does not run here;
    /// DisableInvulnerable is called by name after INVULNERABLE_TIME.
    /// </summary>
    public void PreEnable()
    {
        CurrentState = State.Invulnerable;
        _currentHealth = maxHealth;
        Invoke("DisableInvulnerable", INVULNERABLE_TIME);
    }

    private void OnEnable()
    {
        if (!_circleColliderOffset.HasValue)
        {
            _circleColliderOffset = circleCollider.offset;
        }
    }

    private void OnDisable()
    {
        CurrentState = State.Inactive;
    }

    private void DisableInvulnerable()
    {
        CurrentState = State.Alive;
    }

    /// <summary>
    /// The cached collider offset is added in the XY plane without applying the transform's
    /// rotation or scale.
    /// </summary>
    public Vector3 GetBodyPosition()
    {
        if (!_circleColliderOffset.HasValue)
        {
            _circleColliderOffset = circleCollider.offset;
        }
        return transform.position + _circleColliderOffset.Value.ToVector3(View2D.XY);
    }

    public float GetBodyRadius()
    {
        return bodyRadius;
    }

    /// <summary>
    /// Falls in 0..1 because the setter clamps health to that range of maxHealth.
    /// </summary>
    public float GetHealthRatio()
    {
        return (float)(_currentHealth / maxHealth);
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        CollisionDetected(coll);
    }

    private void OnTriggerStay2D(Collider2D coll)
    {
        CollisionDetected(coll);
    }

    /// <summary>
    /// Runs on enter and again on every stay callback, so the hit animation and CollideWithMonster
    /// repeat while a creature overlaps the monster. A creature with positive x plays the left hit
    /// animation.
    /// </summary>
    private void CollisionDetected(Collider2D coll)
    {
        if (CurrentState != State.Alive && CurrentState != State.Invulnerable)
        {
            return;
        }

        if (coll.CompareTag("Creature"))
        {
            Creature creature = coll.gameObject.GetComponent<Creature>();
            if (creature != null)
            {
                // A Creature always gets CollideWithMonster, but the hit animation plays only
                // while that creature is Alive.
                if (creature.currentState == Creature.State.Alive)
                {
                    if (coll.transform.position.x > 0f)
                    {
                        animationController.PlayHitLeftAnimation();
                    }
                    else
                    {
                        animationController.PlayHitRightAnimation();
                    }
                }
                creature.CollideWithMonster(this);
            }
            else
            {
                // SpecialCreature is checked only when there is no Creature component, and its hit
                // animation has no state condition.
                SpecialCreature specialCreature = coll.gameObject.GetComponent<SpecialCreature>();
                if (specialCreature != null)
                {
                    if (coll.transform.position.x > 0f)
                    {
                        animationController.PlayHitLeftAnimation();
                    }
                    else
                    {
                        animationController.PlayHitRightAnimation();
                    }
                    specialCreature.CollideWithMonster(this);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the monster was Alive. MonsterSystem receives the requested damage,
    /// not the clamped loss: with 10 health and 25 damage it reports 25, health becomes 0 and Die
    /// runs.
    /// </summary>
    public bool ReceiveDamage(double damage)
    {
        if (CurrentState == State.Alive)
        {
            CurrentHealth -= damage;
            MonsterSystem.Instance.TriggerMonsterDamaged(this, damage);
            if (_currentHealth <= 0d)
            {
                Die();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Works in any state; the setter caps the result at maxHealth.
    /// </summary>
    public void GainHealth(double healAmount)
    {
        CurrentHealth += healAmount;
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MONSTER_HEALTH_RESTORE, false, 1f);
    }

    public bool Kill()
    {
        if (CurrentState == State.Alive)
        {
            CurrentHealth = 0d;
            Die();
            return true;
        }
        return false;
    }

    /// <summary>
    /// SetActive(false) in FadeOutMonster raises OnDisable at once, so the state has already
    /// changed from Dead to Inactive by the time TriggerMonsterDied runs.
    /// </summary>
    private void Die()
    {
        if (CurrentState == State.Alive)
        {
            CurrentState = State.Dead;
            animationController.StopAnimation();
            // Stops tweens targeting this transform so the monster does not keep moving after
            // death.
            DOTween.Kill(transform, false);
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MONSTER_DEATH, false, 1f);
            FadeOutMonster();
            MonsterSystem.Instance.TriggerMonsterDied(this);
        }
    }

    /// <summary>
    /// Disables the object immediately.
    /// </summary>
    public void FadeOutMonster()
    {
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        CurrentState = State.Alive;
    }

    public void Deactivate()
    {
        CurrentState = State.Inactive;
        MonsterSystem.Instance.TriggerMonsterDeactivated(this);
    }
}
