/*
 * Maps each Effects value to a GameObject and plays it, either at once or through a one-at-a-time
 * queue. GetEffectsObject picks the object: many cases take the next instance from CFX_SpawnSystem
 * for a prefab field, and the rest return the assigned field directly. PlayEffect sets the
 * position, rotation, scale and parent on that object, then plays it or appends it to
 * visualEffectsQueue. Update starts the head of the queue only while isPlayingEffect is false, and
 * the completion handler removes the head and clears the flag. Queued effects therefore run
 * strictly in order, with the next one starting on the frame after the previous one finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EffectsManager : MonoSingleton<EffectsManager> 
{
	#region Definations
	/// <summary>
	/// Every value should have a case in GetEffectsObject. A value without one returns null, so
	/// PlayEffect and StopEffect do nothing for it.
	/// </summary>
	public enum Effects
	{
		SmokeScreen_Basic,
		SmokeScreen_Poison,
		SmokeScreen_Slow,
		SmokeScreen_CriticalDamage,
		Creature_Hit,
		Creature_Death,
		Monster_Death_Explosion,
		Fairy_Activate,
		Prestige,
		Creature_Spawn_A,
		Creature_Spawn_B,
		Creature_Spawn_C,
		Offline_Gold,
		Creature_LevelUp,
		AutoCreature_LevelUp,
		Creature_LearnSkill,
		Artifact_LevelUp,
		Artifact_LevelUp2,
		GoldenLeech_Tap,
		GoldenLeech_Explode,
		Achievement_CollectStar,
		Achievement_CollectGem,
		SpecialPowerUp_AutoTap,
		Monster_Roar,
		AutoCreature_Spawn_A,
		AutoCreature_Spawn_B,
		AutoCreature_Spawn_C,
		Burrow,
		QueenUnlock_A,
		QueenUnlock_B,
		QueenUnlock_C,
		Evolve_A,
        Evolve_B,
        Evolve_C, 
		Creature_BloodStain,
		AutoCreature_BloodStain,
		ArtifactSet_Complete,
		TapperCrab,
        BuyEvmevanCrab,

	}

	#endregion

	/// <summary>
	/// Inspector references. Some act as prefabs handed to CFX_SpawnSystem, and others are used as
	/// the effect object itself. GetEffectsObject decides which per effect.
	/// </summary>
	public GameObject creatureHitEffect;
	public GameObject creatureDeathEffect;
	public GameObject prestigeEffect;
	public GameObject creatureSpawnEffectA;
	public GameObject creatureSpawnEffectB;
	public GameObject creatureSpawnEffectC;
	public GameObject monsterDeathEffect;
	public GameObject fairyActivateEffect;
	public GameObject smokeScreenBasicEffect;
	public GameObject smokeScreenPoisonEffect;
	public GameObject smokeScreenSlowEffect;
	public GameObject smokeScreenCriticalDamageEffect;
	public GameObject offlineGoldEffect;
	public GameObject creatureLevelUpEffect;
	public GameObject autoCreatureLevelUpEffect;
	public GameObject learnSkillEffect;
	public GameObject artifactLevelUpEffect;
	public GameObject artifactLevelUpEffect2;
	public GameObject goldenLeechTapEffect;
	public GameObject goldenLeechExplodeEffect;
	public GameObject achievementCollectStarEffect;
	public GameObject achievementCollectGemEffect;
	public GameObject specialPowerUpAutoTapEffect;
	public GameObject monsterRoarEffect;
	public GameObject autoCreatureSpawnEffectA;
	public GameObject autoCreatureSpawnEffectB;
	public GameObject autoCreatureSpawnEffectC;
	public GameObject burrowEffect;
	public GameObject queenUnlockEffectA;
	public GameObject queenUnlockEffectB;
	public GameObject queenUnlockEffectC;
	public GameObject evolveEffectA;
	public GameObject evolveEffectB;
	public GameObject evolveEffectC;
	public GameObject creatureBloodStainEffect;
	public GameObject autoCreatureBloodStainEffect;
	public GameObject artifactSetCompleteEffect;
	public GameObject tapperCrabEffect;
    public GameObject evmevanCrabBuyEffect;

	/// <summary>
	/// True from the moment Update starts the queue head until its OnComplete fires. While it is
	/// true, no other queued effect starts.
	/// </summary>
	private bool isPlayingEffect;

	#region Structures

	/// <summary>
	/// Holds a queued VisualEffect together with the callbacks to give it when its turn comes.
	/// </summary>
	private struct QueuedEffect
	{
		public VisualEffect effect;
		public Action onCompleteHandler;
		public Action onTriggerHandler;
	}

	#endregion

	#region Member Variables

	/// <summary>
	/// FIFO of pending effects. Index 0 is the one playing or about to play.
	/// </summary>
	List<QueuedEffect> visualEffectsQueue = new List<QueuedEffect>();

	#endregion

	#region Monobehaviours
	private void Update()
	{
		if (!isPlayingEffect && visualEffectsQueue.Count > 0)
		{
			isPlayingEffect = true;
			// Subscribe before playing, so a completion raised during PlayEffect is still caught
			// and the queue moves on.
			visualEffectsQueue[0].effect.OnComplete += QueuedEffectCompletedHandler;
			visualEffectsQueue[0].effect.PlayEffect (visualEffectsQueue[0].onCompleteHandler, visualEffectsQueue[0].onTriggerHandler);
		}
	}
	#endregion

	#region Queued Effects Management
	private void AddEffectToQueue(QueuedEffect queuedEffect)
	{
		visualEffectsQueue.Add (queuedEffect);
	}

	/// <summary>
	/// Runs only for the queue head, because that is the only effect Update subscribes.
	/// Unsubscribing stops a later play of the same VisualEffect from removing some other queue
	/// entry.
	/// </summary>
	private void QueuedEffectCompletedHandler()
	{
		visualEffectsQueue[0].effect.OnComplete -= QueuedEffectCompletedHandler;
		visualEffectsQueue.RemoveAt (0);
		isPlayingEffect = false;
	}
	#endregion

	#region Visual Effect Management
	
	/// <summary>
	/// Returns the effect object, or null when none is mapped or the field is unset. A queued call
	/// still returns the object at once, with its transform already changed, even though it plays
	/// later.
	/// </summary>
	public GameObject PlayEffect(Effects effect, Vector3? position = null, Quaternion? rotation = null, Vector3? scale = null, Transform parent = null, bool queue = false, Action onCompleteHandler = null, Action onTriggerHandler = null)
	{		
		GameObject effectObject = GetEffectsObject (effect);

		if (effectObject != null)
		{
			if (position.HasValue)
			{
				effectObject.transform.position = position.Value;
			}
			
			if (rotation.HasValue)
			{
				effectObject.transform.rotation = rotation.Value;
			}
			
			if (scale.HasValue)
			{
				effectObject.transform.localScale = scale.Value;
			}
			
			if (parent != null)
			{
				// worldPositionStays is true, so the world position set above survives
				// reparenting.
				effectObject.transform.SetParent(parent, true);
			}

			if (!queue)
			{
				// VisualEffect objects are started through their component, which receives both
				// callbacks.
				if (effectObject.GetComponent<VisualEffect>() != null)
				{
					effectObject.GetComponent<VisualEffect>().PlayEffect (onCompleteHandler, onTriggerHandler);
					
					return effectObject;
				}
				
				// Objects without a VisualEffect are only activated, so onCompleteHandler and
				// onTriggerHandler are never called for them.
				effectObject.SetActive (true);
			}
			else
			{
				// Only VisualEffect objects can be queued. Any other object is neither queued nor
				// activated here.
				if (effectObject.GetComponent<VisualEffect>() != null)
				{
					QueuedEffect queuedEffect;

					queuedEffect = new QueuedEffect
					{
						effect = effectObject.GetComponent<VisualEffect>(),
						onCompleteHandler = onCompleteHandler,
						onTriggerHandler = onTriggerHandler
					};

					AddEffectToQueue(queuedEffect);
				}
			}
		}
		
		return effectObject;
	}
	
	/// <summary>
	/// Prefers the VisualEffect stop and falls back to ParticleSystem.Stop. An object with neither
	/// component is left as it is.
	/// </summary>
	public void StopEffect(Effects effect)
	{
		GameObject effectObject = GetEffectsObject (effect);
		
		if (effectObject != null)
		{
			if (effectObject.GetComponent<VisualEffect>() != null)
			{
				effectObject.GetComponent<VisualEffect>().StopEffect();
				return;
			}

			if (effectObject.GetComponent<ParticleSystem>() != null)
			{
				effectObject.GetComponent<ParticleSystem>().Stop();
			}

		}
	}

	#endregion

	#region Private Methods
	/// <summary>
	/// Cases calling GetNextObject pass false as the second argument and take the instance it
	/// returns. The other cases return the single field object, so repeated plays reuse and
	/// reposition that same object.
	/// </summary>
	private GameObject GetEffectsObject(Effects effect)
	{
		GameObject returnValue = null;
		
		switch (effect)
		{
			case Effects.Creature_Hit:
				returnValue = CFX_SpawnSystem.GetNextObject (creatureHitEffect, false);
				break;
			case Effects.Creature_Death:
				returnValue = CFX_SpawnSystem.GetNextObject (creatureDeathEffect, false);
				break;
			case Effects.Prestige:
				returnValue = prestigeEffect;
				break;
			case Effects.Creature_Spawn_A:
				returnValue = CFX_SpawnSystem.GetNextObject (creatureSpawnEffectA, false);
				break;
			case Effects.Creature_Spawn_B:
				returnValue = CFX_SpawnSystem.GetNextObject (creatureSpawnEffectB, false);
				break;
			case Effects.Creature_Spawn_C:
				returnValue = CFX_SpawnSystem.GetNextObject (creatureSpawnEffectC, false);
				break;
			case Effects.Monster_Death_Explosion:
				returnValue = CFX_SpawnSystem.GetNextObject (monsterDeathEffect, false);
				break;
			case Effects.Fairy_Activate:
				returnValue = CFX_SpawnSystem.GetNextObject (fairyActivateEffect, false);
				break;
			case Effects.SmokeScreen_Basic:
				returnValue = smokeScreenBasicEffect;
				break;
			case Effects.SmokeScreen_Poison:
				returnValue = smokeScreenPoisonEffect;
				break;
			case Effects.SmokeScreen_Slow:
				returnValue = smokeScreenSlowEffect;
				break;
			case Effects.SmokeScreen_CriticalDamage:
				returnValue = smokeScreenCriticalDamageEffect;
				break;
			case Effects.Offline_Gold:
				returnValue = offlineGoldEffect;
				break;
			case Effects.Creature_LevelUp:
				returnValue = CFX_SpawnSystem.GetNextObject (creatureLevelUpEffect, false);
				break;
			case Effects.AutoCreature_LevelUp:
				returnValue = CFX_SpawnSystem.GetNextObject (autoCreatureLevelUpEffect, false);
				break;
			case Effects.Creature_LearnSkill:
				returnValue = CFX_SpawnSystem.GetNextObject (learnSkillEffect, false);
				break;
			case Effects.Artifact_LevelUp:
				returnValue = CFX_SpawnSystem.GetNextObject (artifactLevelUpEffect, false);
				break;
			case Effects.Artifact_LevelUp2:
				returnValue = CFX_SpawnSystem.GetNextObject (artifactLevelUpEffect2, false);
				break;
			case Effects.GoldenLeech_Tap:
				returnValue = CFX_SpawnSystem.GetNextObject (goldenLeechTapEffect, false);
				break;
			case Effects.GoldenLeech_Explode:
				returnValue = goldenLeechExplodeEffect;
				break;
			case Effects.Achievement_CollectStar:
				returnValue = CFX_SpawnSystem.GetNextObject (achievementCollectStarEffect, false);
				break;
			case Effects.Achievement_CollectGem:
				returnValue = achievementCollectGemEffect;
				break;
			case Effects.SpecialPowerUp_AutoTap:
				returnValue = CFX_SpawnSystem.GetNextObject (specialPowerUpAutoTapEffect, false);
				break;
			case Effects.Monster_Roar:
				returnValue = monsterRoarEffect;
				break;
			case Effects.AutoCreature_Spawn_A:
				returnValue = CFX_SpawnSystem.GetNextObject (autoCreatureSpawnEffectA, false);
				break;
			case Effects.AutoCreature_Spawn_B:
				returnValue = CFX_SpawnSystem.GetNextObject (autoCreatureSpawnEffectB, false);
				break;
			case Effects.AutoCreature_Spawn_C:
				returnValue = CFX_SpawnSystem.GetNextObject (autoCreatureSpawnEffectC, false);
				break;
			case Effects.Burrow:
				returnValue = CFX_SpawnSystem.GetNextObject (burrowEffect, false);
				break;
			case Effects.QueenUnlock_A:
				returnValue = CFX_SpawnSystem.GetNextObject (queenUnlockEffectA, false);
				break;
			case Effects.QueenUnlock_B:
				returnValue = CFX_SpawnSystem.GetNextObject (queenUnlockEffectB, false);
				break;
			case Effects.QueenUnlock_C:
				returnValue = CFX_SpawnSystem.GetNextObject (queenUnlockEffectC, false);
				break;
			case Effects.Evolve_A:
				returnValue = CFX_SpawnSystem.GetNextObject (evolveEffectA, false);
				break;
			case Effects.Evolve_B:
				returnValue = CFX_SpawnSystem.GetNextObject (evolveEffectB, false);
				break;
			case Effects.Evolve_C:
				returnValue = CFX_SpawnSystem.GetNextObject (evolveEffectC, false);
				break;
			case Effects.Creature_BloodStain:
				returnValue = CFX_SpawnSystem.GetNextObject (creatureBloodStainEffect, false);
				break;
			case Effects.AutoCreature_BloodStain:
				returnValue = CFX_SpawnSystem.GetNextObject (autoCreatureBloodStainEffect, false);
				break;
			case Effects.ArtifactSet_Complete:
				returnValue = artifactSetCompleteEffect;
				break;
			case Effects.TapperCrab:
				returnValue = tapperCrabEffect;
				break;
			case Effects.BuyEvmevanCrab:
				returnValue = evmevanCrabBuyEffect;
				break;
		}
		
		return returnValue;
	}

	#endregion

	#region Public Effect Methods

	/// <summary>
	/// Goes through every Effects value in turn, so a newly added enum value is included here
	/// automatically.
	/// </summary>
	public void StopAllEffects()
	{
		foreach (Effects effect in Enum.GetValues (typeof (Effects)))
		{
			StopEffect (effect);
		}
	}

	#endregion

}
