/*
 * Moves a pooled sprite creature along its local up axis each frame and settles what happens when
 * it meets a Monster. Its stats come from the shared OriginCreatureSlot, or from moveSpeed alone
 * when no slot is set. AttackedByMonster runs first: it may reflect thorn damage, then either lets
 * the creature dodge or stops it and marks it Bomb or Disabled. CollideWithMonster then acts on
 * that state: it deals damage, recovers, or simply deactivates, and each path ends by deactivating
 * the object. Enabling and disabling the GameObject registers or unregisters it in the spawn
 * manager's active list and resets per-spawn flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

///
/// Object managed by the CreatureSpawnManager. Depends on OriginCreatureSlot, which simulates the behavor
/// of a Creature scriptable object
///
public class Creature : MonoBehaviour {
	// Creature Enums
	public enum Family
	{
		None,
		Krill,
		Crab,
		Lobster
	}
	public enum State
	{
		Alive,
		Disabled,
		Dead,
		// Shadow crabs only:
		Bomb,
		/// <summary>
		/// Cinematic survives OnEnable, and a collision in this state only deactivates the object
		/// without damage or Die.
		/// </summary>
		Cinematic
	}

	// Object Components
	public tk2dBaseSprite sprite;
	public tk2dSpriteAnimator animator;
	public Transform thisTransform;

	// Object Properties - Internal
	public Creature.State currentState;

	// Object Properties - Data
	public bool isClone;
	public bool hasBubbleShield;
	public bool isInvincible;
	public float variableSpeedMultiplier = 1f;

	// Controlled by manager
	public float moveSpeed;

	// Object Properties
	public CreatureSlot OriginCreatureSlot { get; set; }

	#region Effects
	public EffectsManager.Effects spawnEffect = EffectsManager.Effects.Creature_Spawn_A;
	private Dictionary<string, AttachedEffect> attachedEffects = new Dictionary<string, AttachedEffect>();
	/// <summary>
	/// A non-critical hit from an Alive creature plays one of these, picked at random.
	/// </summary>
	private static Audio[] CRAB_HIT_SOUNDS = new Audio[] { Audio.CRAB_HIT_1, Audio.CRAB_HIT_2, Audio.CRAB_HIT_3 };
	#endregion Effects

	// Member Variables
	private const float SPEED_MULTIPLIER = 2f;
	/// <summary>
	/// The clip rate follows the movement speed: FinalSpeed 3 with variableSpeedMultiplier 1 gives
	/// appliedSpeed 6 and ClipFps 6 / 2 * 0.05 = 0.15.
	/// </summary>
	private const float CLIP_FPS_MULTIPLIER = .05f;
	private bool isMoveEnabled = true;
	/// <summary>
	/// This is captured only on the first ChangeParent and never cleared, so nested reparenting
	/// still returns to the very first parent.
	/// </summary>
	private Transform previousParent;

	public Transform Transform {
		get {
			return thisTransform;
		}
	}

	// Update is called once per frame
	private void Update () {
		if (isMoveEnabled) {
			Vector3 creatureMovement = thisTransform.up;
			float appliedSpeed = 1;

			// The slot's FinalSpeed takes precedence, so moveSpeed matters only for creatures
			// spawned without a slot.
			if (OriginCreatureSlot != null) {
				appliedSpeed = OriginCreatureSlot.FinalSpeed * SPEED_MULTIPLIER * variableSpeedMultiplier;
			} else {
				appliedSpeed = moveSpeed * SPEED_MULTIPLIER * variableSpeedMultiplier;
			}

			animator.ClipFps = appliedSpeed / 2f * CLIP_FPS_MULTIPLIER;

			creatureMovement *= appliedSpeed;

			// Multiplying by deltaTime makes appliedSpeed a per-second rate, independent of frame
			// rate.
			thisTransform.position += creatureMovement * Time.deltaTime;
		}
	}

	public void LookAt(Vector3 targetPosition) {
		// Atan2 takes (dx, dy) here, which gives the angle from +Y toward +X. For a target
		// directly to the right, dx = 1 and dy = 0 give 90 degrees, and rotating by -90 about Z
		// turns the up axis toward +X.
		float angle = Mathf.Atan2 (targetPosition.x - thisTransform.position.x, targetPosition.y - thisTransform.position.y) * Mathf.Rad2Deg;
		thisTransform.rotation = Quaternion.AngleAxis (- angle, Vector3.forward);
	}

	public void Die() {
		RemoveAllEffects();
		// SetActive(false) triggers OnDisable, which unregisters the creature and clears its
		// clone, shield and invincibility flags.
		gameObject.SetActive (false);
		currentState = State.Dead;

		if (OriginCreatureSlot.CreatureFamily == Family.Crab &&
			MonoSingleton<GlobalStatSystem>.Instance.AllCrabSpecialGoldDropOnDeath > 0) {
		}
	}

	public void EnableMovement()
	{
		isMoveEnabled = true;
	}

	public void DisableMovement()
	{
		isMoveEnabled = false;
	}

	public bool IsMovementEnabled
	{
		get {
			return isMoveEnabled;
		}
	}

	void OnEnable()
	{
		if (MonoSingleton<CreatureSpawnManager>.isInstanceReady) {
			MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures.Add(this);
		}

		EnableMovement();

		if (currentState != State.Cinematic) {
			currentState = State.Alive;
		}

		// OnDisable resets isClone, so a pooled creature comes back as a clone only if isClone is
		// set before SetActive(true).
		if (isClone) {
			sprite.color = new Color(.0f, .0f, .0f, .5f);
		} else {
			sprite.color = Color.white;
		}
	}

	void OnDisable()
	{
		if (MonoSingleton<CreatureSpawnManager>.isInstanceReady) {
			MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures.Remove(this);
		}

		DisableMovement();

		//reset behavior
		isClone = false;

		hasBubbleShield = false;
		isInvincible = false;
	}

	// Use this to redirect creatures from another creature's side to the shielded side
	// The hit is skipped but the creature still hits if it's close enough
	public void RetargetMonster(Monster monster, bool forceRetarget = false)
	{
		if (monster == null) {
			return;
		}

		Vector3 monsterPosition = monster.GetBodyPosition();

		// Only the x of this point is compared against the monster body's span of x - radius to x
		// + radius.
		Vector3 pointingDestination = MathUtils.CalculateLinearPositionAtY(thisTransform.position, thisTransform.up, monsterPosition.y);

		// Forcing picks anywhere across the body. Otherwise the heading changes only on an
		// overshoot, and only toward the near half. For example, with monster x 0, radius 2 and a
		// pointing x of 5, the new x is random in [0, 2]. A point already inside the span leaves
		// the heading unchanged.
		if (forceRetarget) {
			pointingDestination.x = UnityEngine.Random.Range(monsterPosition.x - monster.GetBodyRadius(), monsterPosition.x + monster.GetBodyRadius());
			LookAt(pointingDestination);

		} else if (pointingDestination.x > monsterPosition.x + monster.GetBodyRadius() ) {
			pointingDestination.x = UnityEngine.Random.Range(monsterPosition.x, monsterPosition.x + monster.GetBodyRadius());
			LookAt(pointingDestination);

		} else if (pointingDestination.x < monsterPosition.x - monster.GetBodyRadius() ) {
			pointingDestination.x = UnityEngine.Random.Range(monsterPosition.x - monster.GetBodyRadius(), monsterPosition.x);
			LookAt(pointingDestination);

		}
	}
		
	public void DealDamage(Monster monster)
	{
		bool isCritical = false;
		double damage = OriginCreatureSlot.FinalDamage;

		isCritical = RandomEx.Chance (OriginCreatureSlot.FinalCriticalChance, 100);

		if (isCritical) {
			float critVisualBonus = 0; // Used for critical visual indication for player

			// The modifiers apply in sequence: critical, then bomb, then shield. For example,
			// FinalDamage 10, multiplier 2 and extra 5 give 25; SelfDestruct 200 on a Bomb gives
			// 50; a bubble shield makes it 62.5.
			damage = (damage * (OriginCreatureSlot.FinalCriticalDamageMultiplier + critVisualBonus)) + OriginCreatureSlot.FinalCriticalExtraDamage;

			MonoSingleton<GameManager>.Instance.ShakeCamera(0.2f, 15f, 20, 40f, 0);

			MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedCriticals, 1);
		}

		if (currentState == State.Bomb) {
			damage = damage * (OriginCreatureSlot.SelfDestruct / 100f);
		}

		if (hasBubbleShield) {
			damage = damage * 1.25f;
		}

		monster.ReceiveDamage (damage);

		MonoSingleton<UIManager>.Instance.DisplayDamageNumber (damage, thisTransform.position, isCritical);

		// The sound must be chosen before Die, because Die sets the state to Dead.
		switch (currentState) {
		case State.Alive:
			if (isCritical) {
				MonoSingleton<AudioManager>.Instance.PlaySoundEffect (Audio.CRAB_CRITICAL_HIT);
			} else {
				MonoSingleton<AudioManager>.Instance.PlaySoundEffect (RandomEx.Choice<Audio>(CRAB_HIT_SOUNDS));
			}
			break;
		case State.Bomb:
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect (Audio.SHADOW_SWARM_EXPLODE);
			break;
		}

		Die ();

		// The hit effect faces away from the monster's body. It plays after deactivation, which
		// does not move the transform.
		MonoSingleton<EffectsManager>.Instance.PlayEffect (EffectsManager.Effects.Creature_Hit, this.thisTransform.position, Quaternion.LookRotation(this.thisTransform.position - monster.GetBodyPosition() ));

	}

	/// <summary>
	/// A Disabled creature is removed without damaging the monster; the monster only sets the
	/// direction of the death effect.
	/// </summary>
	public void RecoverHealth(Monster monster)
	{
		Die ();

		MonoSingleton<EffectsManager>.Instance.PlayEffect (EffectsManager.Effects.Creature_Death, this.thisTransform.position, Quaternion.LookRotation(this.thisTransform.position - monster.GetBodyPosition() ));
	}

	/// <summary>
	/// Called when the creature hits the monster and it does not dodge/avoid damage
	/// </summary>
	public void CollideWithMonster(Monster monster) {
		// Dead and any other unlisted state do nothing.
		switch (currentState) {
		case State.Alive:
			DealDamage (monster);
			break;
		case State.Bomb:
			DealDamage (monster);
			break;
		case State.Disabled:
			RecoverHealth (monster);
			break;
		case State.Cinematic:
			gameObject.SetActive (false);
			break;
		}
	}

	/// <summary>
	/// Each guarantee is used up in order: invincibility first, then the bubble shield, then a
	/// random roll. A creature with both keeps its shield after the first dodge.
	/// </summary>
	public bool CheckDodgeSuccess() {

		if (isInvincible) {
			isInvincible = false;
			return true;
		}

		if (hasBubbleShield) {
			hasBubbleShield = false;

			// Remove visual
			RemoveEffect("GeneticSplit_BubbleShield");
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.BUBBLE_SHIELD_POP);

			return true;
		}

		int chanceToDodge = OriginCreatureSlot.FinalDodgeChance;

		return RandomEx.Chance (chanceToDodge, 100);
	}

	/// <summary>
	/// Returns true if hit lands and false if it doesn't
	/// </summary>
	public bool AttackedByMonster() {		
		bool hitLands = true;

		switch (currentState) {
		case State.Cinematic:
			return true;
		case State.Alive:

			// reflect/thorn damage functionality
			if (OriginCreatureSlot.Thorn > 0) {
				double returnDamage = OriginCreatureSlot.FinalDamage;
				returnDamage *= (OriginCreatureSlot.Thorn / 100f);

				if (returnDamage >= 1) {
					MonsterSystem.Instance.ActiveMonster.ReceiveDamage (returnDamage);
					MonoSingleton<UIManager>.Instance.DisplayDamageNumber (returnDamage, thisTransform.position, false);
					MonoSingleton<AudioManager>.Instance.PlaySoundEffect (Audio.SHADOW_SWARM_COUNTER);
				}
			}
				
			if (CheckDodgeSuccess()) {
				hitLands = false;
				MonoSingleton<UIManager>.Instance.DisplayDodgeText(thisTransform.position);

			} else {
				// The state set here decides whether the later CollideWithMonster deals bomb
				// damage or calls RecoverHealth.
				DisableMovement ();

				if (OriginCreatureSlot.SelfDestruct > 0) {
					currentState = State.Bomb;
				} else {
					currentState = State.Disabled;
				}
			}

			return hitLands;
		default:
			// Disabled, Bomb and Dead creatures cannot be hit again.
			return false;
		}
	}

	/// <summary>
	/// Change parent while ensuring worldspace visual integrity.
	/// </summary>
	public void ChangeParent(Transform newParent)
	{
		if (previousParent == null) {
			previousParent = thisTransform.parent;
		}
		// Passing true keeps the world position, rotation and scale, so the creature does not jump
		// on screen.
		thisTransform.SetParent (newParent, true);
	}

	public void ResetParent()
	{
		if (previousParent != null) {
			thisTransform.SetParent (previousParent, true);
		}
	}
		
	/// <param name="key">Used to reference the effect. Can be used to remove effect.</param>
	/// <param name="effect">ParticleSystem for effect.</param>
	public void AttachEffect(string key, AttachedEffect effect, bool isOnSamePosition = false) {
		// Dictionary.Add throws on a duplicate key, so each key can be attached only once until it
		// is removed.
		attachedEffects.Add(key, effect);
		effect.AttachTo (thisTransform, isOnSamePosition);
	}

	public void RemoveAllEffects() {
		foreach(KeyValuePair<string, AttachedEffect> entry in attachedEffects) {
			entry.Value.Remove();
		}
		attachedEffects.Clear();
	}

	public void RemoveEffect(string key) {
		// A missing key is ignored.
		if (attachedEffects.ContainsKey(key)) {
			attachedEffects[key].Remove();
			attachedEffects.Remove(key);
		}
	}
		

}
