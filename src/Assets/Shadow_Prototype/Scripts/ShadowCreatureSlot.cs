/*
 * Builds a shadow creature slot that mirrors another PlayerCreatureSlot and adds its own stat
 * bonuses on top. AssignBaseCreatureSlot links the base slot, subscribes to its events and builds
 * an object pool for the shadow prefab. After that, base stat changes lead to RecalculateStats, a
 * creature change rebuilds the pool, and unlocking the base unlocks the shadow. Stats given to the
 * shadow itself go into separate Shadow* totals, and RecalculateStats adds them to the base slot's
 * totals on every recompute.
 */
using UnityEngine;

public class ShadowCreatureSlot : PlayerCreatureSlot {

	private const int CREATURE_POOL_INITIAL_SIZE = 20;

	public ObjectPool CreaturePool { get; protected set; }

	public PlayerCreatureSlot BaseCreatureSlot { get; protected set; }

	/// <summary>
	/// Reads through to the base slot, so Creature, CreatureName and CreaturePrefabName also
	/// resolve from it; before a base slot is assigned this is null and those getters cannot be
	/// read.
	/// </summary>
	public override CreatureData CreatureData {
		get {
			if (BaseCreatureSlot != null) {
				return BaseCreatureSlot.CreatureData;
			} else {
				return null;
			}
		}
	}

	/// <summary>
	/// Routing the getter to the base slot means the inherited BaseDamage, BaseSpeed, Id and family
	/// getters all report the base slot's settings.
	/// </summary>
	public override CreatureSlotBaseSetting BaseSetting {
		get {
			if (BaseCreatureSlot != null) {
				return BaseCreatureSlot.BaseSetting;
			} else {
				return null;
			}
		}

		set {
			// Ignore. Should always take it from the BaseCreatureSlot
		}
	}

	public override string CreaturePrefabName {
		get {
			// Gives the shadow pool a name distinct from the base creature's pool; a prefab named
			// "Scout" yields the pool name "Scout_Shadow".
			return base.CreaturePrefabName + "_Shadow";
		}
	}

	/// <summary>
	/// These hold only the shadow's own bonuses. The inherited increase fields are overwritten on
	/// each recompute, so bonuses must be kept here to survive it.
	/// </summary>
	public int ShadowDamageIncrease;
	public int ShadowCriticalChanceIncrease;
	public int ShadowCriticalDamageIncrease;
	public int ShadowDodgeChanceIncrease;
	public int ShadowSpeedIncrease;
	public int ShadowDamageVsBoss;
	public int ShadowSkillDamageIncrease;
	public int ShadowSkillSpeedIncrease;
	public int ShadowSelfDestruct;
	public int ShadowThorn;

	public void AssignBaseCreatureSlot(PlayerCreatureSlot baseCreatureSlot)
	{
		// Drops the handlers from any previous base slot so that slot's events no longer drive
		// this shadow.
		if (BaseCreatureSlot != null) {
			BaseCreatureSlot.OnStatsChanged -= BaseCreatureSlotStatsChangedHandler;
			BaseCreatureSlot.OnCreatureChanged -= BaseCreatureSlotCreatureChangedHandler;
			BaseCreatureSlot.OnUnlocked -= BaseCreatureSlotUnlockedHandler;
			BaseCreatureSlot.OnStatsRecalculated -= BaseCreatureSlotStatsRecalculated;
		}

		// Must be set before UpdateCreaturePool, which reads the prefab name and object through
		// BaseCreatureSlot; the argument must not be null because it is dereferenced below.
		BaseCreatureSlot = baseCreatureSlot;
		UpdateCreaturePool ();
		// Unlock raises OnUnlocked only on a real transition, so an already unlocked shadow fires
		// nothing; stats are not recomputed here but on the next base stats event or shadow stat
		// change.
		if (!BaseCreatureSlot.IsLocked) {
			Unlock ();
		}

		BaseCreatureSlot.OnStatsChanged += BaseCreatureSlotStatsChangedHandler;
		BaseCreatureSlot.OnCreatureChanged += BaseCreatureSlotCreatureChangedHandler;
		BaseCreatureSlot.OnUnlocked += BaseCreatureSlotUnlockedHandler;
		BaseCreatureSlot.OnStatsRecalculated += BaseCreatureSlotStatsRecalculated;
	}

	public void UpdateCreaturePool()
	{
		// Replaces any earlier pool by name, so a creature change leaves only one pool for this
		// slot.
		if (CreaturePool != null) {
			MonoSingleton<ObjectPoolManager>.Instance.DestroyPool (CreaturePool.poolName);
		}

		// Starts with 20 instances and grows on demand; the callback runs for each new object and
		// points its Creature component back at this shadow slot rather than the base slot.
		CreaturePool = MonoSingleton<ObjectPoolManager>.Instance.CreatePool(CreaturePrefabName, this.Creature, MonoSingleton<GameManager>.Instance.creaturesContainer, CREATURE_POOL_INITIAL_SIZE, ObjectPool.GrowMode.AutoGrow, true, (newCreatureObject) =>
			{
				newCreatureObject.GetComponent<Creature> ().OriginCreatureSlot = this;
			}, true);
	}

	void BaseCreatureSlotStatsRecalculated (CreatureSlot slot)
	{
		RecalculateStats ();
	}

	void BaseCreatureSlotUnlockedHandler (CreatureSlot slot)
	{
		Unlock ();
	}

	void BaseCreatureSlotCreatureChangedHandler (CreatureSlot slot)
	{
		UpdateCreaturePool ();
	}

	void BaseCreatureSlotStatsChangedHandler (CreatureSlot slot)
	{
		RecalculateStats ();
	}

	public void RecalculateStats()
	{
		// Each total is the base slot's value plus the shadow bonus; base DamageIncrease 10 with
		// ShadowDamageIncrease 5 gives 15. The level is copied, not added.
		Level = BaseCreatureSlot.Level;
		DamageIncrease = BaseCreatureSlot.DamageIncrease + ShadowDamageIncrease;
		CriticalChanceIncrease = BaseCreatureSlot.CriticalChanceIncrease + ShadowCriticalChanceIncrease;
		CriticalDamageIncrease = BaseCreatureSlot.CriticalDamageIncrease + ShadowCriticalDamageIncrease;
		DodgeChanceIncrease = BaseCreatureSlot.DodgeChanceIncrease + ShadowDodgeChanceIncrease;
		SpeedIncrease = BaseCreatureSlot.SpeedIncrease + ShadowSpeedIncrease;
		DamageVsBoss = BaseCreatureSlot.DamageVsBoss + ShadowDamageVsBoss;
		SkillDamageIncrease = BaseCreatureSlot.SkillDamageIncrease + ShadowSkillDamageIncrease;
		SkillSpeedIncrease = BaseCreatureSlot.SkillSpeedIncrease + ShadowSkillSpeedIncrease;
		SelfDestruct = BaseCreatureSlot.SelfDestruct + ShadowSelfDestruct;
		Thorn = BaseCreatureSlot.Thorn + ShadowThorn;

		// The final values are computed from the totals set just above, so these calls must stay
		// after them. No event is raised here.
		FinalDamage = FormulaCalculations.CalculateCreatureDamage (this, Level, true);
		FinalCriticalChance = FormulaCalculations.CalculateCriticalChance (this);
		FinalCriticalDamage = FormulaCalculations.CalculateCriticalDamage (this);
		FinalDodgeChance = FormulaCalculations.CalculateDodge (this);
		FinalDamageVsBoss = FormulaCalculations.CalculateDamageVsBoss (this);
		FinalSpeed = FormulaCalculations.CalculateSpeed (this);
	}

	public override void AddStat(Stat stat) {
		// An equal stat already in the list is ignored, so applying it twice does not double the
		// bonus.
		if (statList.Contains(stat)) {
			return;
		}

		bool addedStat = true;

		// Amounts go into the Shadow* fields, not the inherited ones, because RecalculateStats
		// rebuilds the inherited fields from the base slot. Types outside these ten are neither
		// recorded nor forwarded elsewhere.
		switch (stat.type) {
		case Stat.Type.CreatureCriticalChanceIncrease:
			ShadowCriticalChanceIncrease += stat.amount;
			break;
		case Stat.Type.CreatureCriticalDamageIncrease:
			ShadowCriticalDamageIncrease += stat.amount;
			break;
		case Stat.Type.CreatureDamageIncrease:
			ShadowDamageIncrease += stat.amount;
			break;
		case Stat.Type.CreatureDodgeChanceIncrease:
			ShadowDodgeChanceIncrease += stat.amount;
			break;
		case Stat.Type.CreatureSpeedIncrease:
			ShadowSpeedIncrease += stat.amount;
			break;
		case Stat.Type.CreatureDamageVsBoss:
			ShadowDamageVsBoss += stat.amount;
			break;
		case Stat.Type.CreatureSkillDamageIncrease:
			ShadowSkillDamageIncrease += stat.amount;
			break;
		case Stat.Type.CreatureSkillSpeedIncrease:
			ShadowSkillSpeedIncrease += stat.amount;
			break;
		case Stat.Type.CreatureSelfDestruct:
			ShadowSelfDestruct += stat.amount;
			break;
		case Stat.Type.CreatureThorn:
			ShadowThorn += stat.amount;
			break;
		default:
			addedStat = false;
			break;
		}

		if (addedStat) {
			statList.Add (stat);

			RecalculateStats ();
		}
	}

	public override void RemoveStat(Stat stat) {
		// A stat this shadow never recorded is ignored, so removing an unknown stat changes
		// nothing.
		if (!statList.Contains(stat)) {
			return;
		}

		bool updatedStat = true;

		switch (stat.type) {
		case Stat.Type.CreatureCriticalChanceIncrease:
			ShadowCriticalChanceIncrease -= stat.amount;
			break;
		case Stat.Type.CreatureCriticalDamageIncrease:
			ShadowCriticalDamageIncrease -= stat.amount;
			break;
		case Stat.Type.CreatureDamageIncrease:
			ShadowDamageIncrease -= stat.amount;
			break;
		case Stat.Type.CreatureDodgeChanceIncrease:
			ShadowDodgeChanceIncrease -= stat.amount;
			break;
		case Stat.Type.CreatureSpeedIncrease:
			ShadowSpeedIncrease -= stat.amount;
			break;
		case Stat.Type.CreatureDamageVsBoss:
			ShadowDamageVsBoss -= stat.amount;
			break;
		case Stat.Type.CreatureSkillDamageIncrease:
			ShadowSkillDamageIncrease -= stat.amount;
			break;
		case Stat.Type.CreatureSkillSpeedIncrease:
			ShadowSkillSpeedIncrease -= stat.amount;
			break;
		case Stat.Type.CreatureSelfDestruct:
			ShadowSelfDestruct -= stat.amount;
			break;
		case Stat.Type.CreatureThorn:
			ShadowThorn -= stat.amount;
			break;
		default:
			updatedStat = false;
			break;
		}

		if (updatedStat) {
			statList.Remove (stat);

			RecalculateStats ();
		}
	}
}
