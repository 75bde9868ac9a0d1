/*
 * Spawns creatures from player taps, per-slot auto spawners, unlock bursts and shadow effects, and
 * adds effects to each creature based on global stats and active power-ups. Start subscribes
 * OnTapHandler to input and CheckRecalculateCreatureStats to late update. A tap is throttled, then
 * SpawnCreatureFromTap picks a position and calls SpawnPlayerCreature for the first creature and
 * any extras. Auto and special slots each get a disabled AutoSpawnCreature component and an object
 * pool, stored in two dictionaries keyed by slot. StartGame or EnableAllAutoSpawns must run after
 * those spawners exist before they spawn anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityRandom = UnityEngine.Random;

/// <summary>
/// Other code reaches it through CreatureSpawnManager.Instance, and UnlockAutoCreatureSpawn and
/// UnlockSpecialCreatureSpawn also use that path on themselves.
/// </summary>
public class CreatureSpawnManager : MonoSingleton<CreatureSpawnManager> {

    /// <summary>
    /// Where SpawnCreatureFromTap places a tapped creature. A tap at or below the camera's y uses
    /// the tap point. A tap above it keeps the tap x and picks a random y below the camera.
    /// </summary>
    public enum SpawnLocationType {

        TapPosition,
        BasePosition

    }

    

    /// <summary>
    /// Initial object count for each slot's pool. The pools use AutoGrow, so they can hold more
    /// than this.
    /// </summary>
    private const int CREATURE_POOL_INITIAL_SIZE = 4;

    

    /// <summary>
    /// Passed to every AutoSpawnCreature created here, and also gives the random positions for the
    /// unlock burst spawn.
    /// </summary>
    public Area autoSpawnArea;
    /// <summary>
    /// Random positions in this area are used for queen unlock effects and for the auto creature
    /// that appears when the effect ends.
    /// </summary>
    public Area queenUnlockArea;

    /// <summary>
    /// Minimum seconds between manual tap spawns. At 0 every manual tap spawns, because Time.time
    /// never goes down.
    /// </summary>
    public float playerCreatureSpawnCooldown = 0.0f;

    /// <summary>
    /// Nothing in this class adds to this list. RetargetAllToActiveMonster reads it and
    /// KillAllActive empties it. The capacity of 200 only presizes it.
    /// </summary>
    public List<Creature> allActiveCreatures = new List<Creature>(200);

    
    private Camera gameCamera;
    private Transform gameCameraTransform;
    
    /// <summary>
    /// Manual and auto-tap spawns keep separate timestamps, so one throttle never delays the other.
    /// </summary>
    private float previousSpawnTime = 0.0f;
    private float previousAutoTapSpawnTime = 0.0f;

    
    /// <summary>
    /// Holds one spawner per slot. CreateAutoSpawn checks the key first, so a slot never gets a
    /// second component or pool.
    /// </summary>
    private Dictionary<AutoCreatureSlot, AutoSpawnCreature> autoSpawnList = new Dictionary<AutoCreatureSlot, AutoSpawnCreature>();
    private Dictionary<SpecialCreatureSlot, AutoSpawnCreature> specialSpawnList = new Dictionary<SpecialCreatureSlot, AutoSpawnCreature>();

    
    private PowerUpManager powerUpManager;
    
    
    /// <summary>
    /// Raised once per tap spawn with the first creature only. Extras, bursts, auto and shadow
    /// spawns do not raise it.
    /// </summary>
    public event Action<Creature> OnPlayerCreatureSpawn;
    
    
    /// <summary>
    /// SpawnCreatureFromTap picks one of these at random, and only for manual taps.
    /// </summary>
    private static Audio[] CRAB_SPAWN_SOUNDS = new Audio[] {Audio.CRAB_SPAWN_A, Audio.CRAB_SPAWN_B, Audio.CRAB_SPAWN_C};
    
    
    /// <summary>
    /// Depends on GameManager's camera being set already, because the camera transform is cached
    /// here and read on every tap.
    /// </summary>
    private void Start() {
        InputManager.Instance.OnTap += OnTapHandler;

        gameCamera = GameManager.Instance.gameCamera;
        gameCameraTransform = gameCamera.transform;

        powerUpManager = PowerUpManager.Instance;

        // Runs the stat dirty-flag check once every late update.
        PollingHelper.Instance.OnLateUpdate += CheckRecalculateCreatureStats;
    }

    /// <summary>
    /// Dirty flags cascade from auto to player to special. An auto change marks player dirty, and a
    /// player change marks special dirty, so downstream systems recompute after the ones they
    /// depend on. For example, if only the auto flag is set, all three systems recompute base
    /// stats, then auto and player recompute extra stats. If only the special flag is set, only the
    /// special slots are recomputed.
    /// </summary>
    private void CheckRecalculateCreatureStats() {
        if (AutoCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation) {
            AutoCreatureSystem.Instance.RecalculateAllCreatureSlotStats();
            AutoCreatureSystem.Instance.RecalculateTotalDPS();

            // Sets the player flag so the next block runs even if player data did not change
            // itself.
            PlayerCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation = true;
        }

        if (PlayerCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation) {
            PlayerCreatureSystem.Instance.RecalculateAllCreatureSlotStats();
            PlayerCreatureSystem.Instance.RecalculateAverageStats();

            SpecialCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation = true;
        }
        
        if (SpecialCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation) {
            SpecialCreatureSystem.Instance.RecalculateAllCreatureSlotStats();

            // The special flag is cleared here. The auto and player flags stay set until the
            // extra-stats step below has seen them.
            SpecialCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation = false;
        }
        
        // Extra stats run only after the base stats of all three systems are current. Both flags
        // are cleared together here at the end.
        if (AutoCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation || PlayerCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation) {
            AutoCreatureSystem.Instance.RecalculateAllCreatureSlotExtraStats();
            PlayerCreatureSystem.Instance.RecalculateAllCreatureSlotExtraStats();
            
            
            AutoCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation = false;
            PlayerCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation = false;
        }
    }
    

    /// <summary>
    /// Turns on only the spawners that already exist. Any created later stay disabled until
    /// something enables them.
    /// </summary>
    public void StartGame() {
        EnableAllAutoSpawns();
    }

    /// <summary>
    /// Adds a spawner component to this object with its own pool. The pool callback stamps each new
    /// creature with its origin slot, and SpawnAutoCreature later branches on that slot's type and
    /// family. A slot that is already registered returns at once, with no new component or pool.
    /// </summary>
    public void CreateAutoSpawn(AutoCreatureSlot slot, bool isRandomizeStartTime = false) {
        if (autoSpawnList.ContainsKey(slot)) return;
        
        AutoSpawnCreature autoSpawnCreature = gameObject.AddComponent<AutoSpawnCreature>();
        autoSpawnCreature.slot = slot;
        autoSpawnCreature.autoSpawnArea = autoSpawnArea;
        autoSpawnCreature.objectPool = ObjectPoolManager.Instance.CreatePool(slot.CreaturePrefabName, slot.Creature, GameManager.Instance.creaturesContainer, CREATURE_POOL_INITIAL_SIZE, ObjectPool.GrowMode.AutoGrow, true, newCreatureObject => {
            Creature creature = newCreatureObject.GetComponent<Creature>();
            creature.OriginCreatureSlot = slot;
        });

        if (isRandomizeStartTime) autoSpawnCreature.RandomizeStartTime();

        // Starts disabled, so nothing spawns until EnableAllAutoSpawns or SetAutoSpawnActive turns
        // it on.
        autoSpawnCreature.enabled = false;

        autoSpawnList.Add(slot, autoSpawnCreature);
    }
    
    /// <summary>
    /// Same setup as the auto-slot overload, but stored in the separate special dictionary.
    /// </summary>
    public void CreateAutoSpawn(SpecialCreatureSlot slot, bool isRandomizeStartTime = false) {
        if (specialSpawnList.ContainsKey(slot)) return;
        
        AutoSpawnCreature autoSpawnCreature = gameObject.AddComponent<AutoSpawnCreature>();
        autoSpawnCreature.slot = slot;
        autoSpawnCreature.autoSpawnArea = autoSpawnArea;
        autoSpawnCreature.objectPool = ObjectPoolManager.Instance.CreatePool(slot.CreaturePrefabName, slot.Creature, GameManager.Instance.creaturesContainer, CREATURE_POOL_INITIAL_SIZE, ObjectPool.GrowMode.AutoGrow, true, newCreatureObject => {
            Creature creature = newCreatureObject.GetComponent<Creature>();
            creature.OriginCreatureSlot = slot;
        });

        if (isRandomizeStartTime) autoSpawnCreature.RandomizeStartTime();

        autoSpawnCreature.enabled = false;

        specialSpawnList.Add(slot, autoSpawnCreature);
    }

    /// <summary>
    /// Only auto spawners are removed. Each one's pool is destroyed immediately before its
    /// component, and special spawners are left in place.
    /// </summary>
    public void DestroyAllAutoSpawns() {
        foreach (var keyValuePair in autoSpawnList) {
            ObjectPoolManager.Instance.DestroyPoolImmediate(keyValuePair.Value.objectPool);
            Destroy(keyValuePair.Value);
        }

        autoSpawnList.Clear();
    }

    /// <summary>
    /// Creates spawners for unlocked slots one at a time, with random start times, in a coroutine.
    /// Each unlocked slot must be an AutoCreatureSlot for the cast to succeed. Locked slots are
    /// skipped with no wait.
    /// </summary>
    public void CreateAutoSpawnStaggered(CreatureSlot[] slots) {
        StartCoroutine(CreateAutoSpawnStaggeredCoroutine(slots));
    }
    private IEnumerator CreateAutoSpawnStaggeredCoroutine(CreatureSlot[] slots) {
        for (int i = 0; i < slots.Length; i++) {
            if (!slots[i].IsLocked) {
                CreateAutoSpawn((AutoCreatureSlot) slots[i], isRandomizeStartTime: true);
                // Waits a random 0 to 1 second after each created spawner so their timers do not
                // line up.
                yield return new WaitForSeconds(UnityRandom.value);
            }
        }
    }
    
    /// <summary>
    /// A null slot takes a random creature from the player system; otherwise it takes one for that
    /// slot. Position, target, clone flag and effects are all set before the object is activated.
    /// Non-clones get the bubble shield when the global stat is positive and a spawn speed
    /// multiplier. Any creature, clone or not, gets the commander aura while Nuke is active with
    /// the Commander talent.
    /// </summary>
    public Creature SpawnPlayerCreature(Vector3 spawnPosition, CreatureSlot slot = null, bool isClone = false) {
        GameObject instance;
        
        
        if (slot == null) {
            instance = PlayerCreatureSystem.Instance.GetRandomCreature();
        } else {
            instance = PlayerCreatureSystem.Instance.GetCreature(slot);
        }
        
        
        Creature creature = instance.GetComponent<Creature>();
        
        instance.transform.position = spawnPosition;
        creature.RetargetMonster(MonsterSystem.Instance.ActiveMonster, forceRetarget: true);

        creature.isClone = isClone;
        
        
        if (!isClone) {
            if (GlobalStatSystem.Instance.BubbleShieldOn > 0) {
                creature.hasBubbleShield = true;

                GameObject attachedEffectObject = ObjectPoolManager.Instance.GetPool("GeneticSplit_BubbleShield").RequestObject();
                creature.AttachEffect("GeneticSplit_BubbleShield", attachedEffectObject.GetComponent<AttachedEffect>(), isOnSamePosition: false);

                attachedEffectObject.SetActive(true);
            } else {
                creature.hasBubbleShield = false;
            }
            
            // The stat is a percentage. For example, 25 gives 1.0 + 0.25 = 1.25 and 0 gives 1.0.
            creature.variableSpeedMultiplier = 1.0f + (GlobalStatSystem.Instance.SpawnedPlayerCreatureSpeedIncrease/100.0f);
        } else {
            // Clones never get a shield, and this method leaves their speed multiplier unchanged.
            creature.hasBubbleShield = false;
        }

        if (PowerUpManager.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.Nuke)) {
            var nukePowerUp = (NukePowerUp) PowerUpManager.Instance.GetPowerUp(PowerUpManager.PowerUpType.Nuke);
            if (nukePowerUp.selectedTalent == NukePowerUp.TalentChoice.Commander) {
                GameObject attachedCommanderAuraEffectObject = ObjectPoolManager.Instance.GetPool("ColossalCrab_CommanderAura").RequestObject();
                creature.AttachEffect("ColossalCrab_CommanderAura", attachedCommanderAuraEffectObject.GetComponent<AttachedEffect>(), isOnSamePosition: true);

                attachedCommanderAuraEffectObject.SetActive(true);
            }
        }
        
        
        // Activated last, so the creature appears with its position, target and effects already
        // set.
        instance.SetActive(true);
        
        
        return creature;
    }
    
    /// <summary>
    /// The branch depends on the origin slot type stamped by the pool callback. Auto-creature slots
    /// get queen effect variants, a frenzy effect while ExtraAutoCreature is active, and a spawn
    /// effect by family. All other slots get the shield and aura but no frenzy, and always use the
    /// A spawn effect.
    /// </summary>
    public Creature SpawnAutoCreature(Vector3 spawnPosition, ObjectPool objectPool) {
        GameObject instance = objectPool.RequestObject();

        Creature creature = instance.GetComponent<Creature>();

        instance.transform.position = spawnPosition;
        creature.RetargetMonster(MonsterSystem.Instance.ActiveMonster, forceRetarget: true);

        if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature) {
            if (GlobalStatSystem.Instance.AutoBubbleShieldOn > 0) {
                creature.hasBubbleShield = true;

                GameObject attachedEffectObject = ObjectPoolManager.Instance.GetPool("GeneticSplit_BubbleShield_Queen").RequestObject();
                // The pool is the Queen variant, but the attach key matches the one player
                // creatures use.
                creature.AttachEffect("GeneticSplit_BubbleShield", attachedEffectObject.GetComponent<AttachedEffect>(), isOnSamePosition: false);

                attachedEffectObject.SetActive(true);
            } else {
                creature.hasBubbleShield = false;
            }
            
            if (PowerUpManager.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.Nuke)) {
                var nukePowerUp = (NukePowerUp) PowerUpManager.Instance.GetPowerUp(PowerUpManager.PowerUpType.Nuke);
                if (nukePowerUp.selectedTalent == NukePowerUp.TalentChoice.Commander) {
                    GameObject attachedCommanderAuraEffectObject = ObjectPoolManager.Instance.GetPool("ColossalCrab_CommanderAura_Queen").RequestObject();
                    creature.AttachEffect("ColossalCrab_CommanderAura", attachedCommanderAuraEffectObject.GetComponent<AttachedEffect>(), isOnSamePosition: true);

                    attachedCommanderAuraEffectObject.SetActive(true);
                }
            }

            if (PowerUpManager.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.ExtraAutoCreature)) {
                GameObject attachedFrenzyEffectObject = ObjectPoolManager.Instance.GetPool("QueenFrenzy").RequestObject();
                creature.AttachEffect("QueenFrenzy", attachedFrenzyEffectObject.GetComponent<AttachedEffect>(), isOnSamePosition: true);

                attachedFrenzyEffectObject.SetActive(true);
            }
            

            // Families other than these three play no spawn effect.
            switch (creature.OriginCreatureSlot.CreatureFamily) {
                case Creature.Family.Krill:
                    EffectsManager.Instance.PlayEffect(EffectsManager.Effects.AutoCreature_Spawn_A, spawnPosition);
                    break;
                case Creature.Family.Crab:
                    EffectsManager.Instance.PlayEffect(EffectsManager.Effects.AutoCreature_Spawn_B, spawnPosition);
                    break;
                case Creature.Family.Lobster:
                    EffectsManager.Instance.PlayEffect(EffectsManager.Effects.AutoCreature_Spawn_C, spawnPosition);
                    break;
            }
        } else {
            if (GlobalStatSystem.Instance.AutoBubbleShieldOn > 0) {
                creature.hasBubbleShield = true;
                
                GameObject attachedEffectObject = ObjectPoolManager.Instance.GetPool("GeneticSplit_BubbleShield_Queen").RequestObject();
                creature.AttachEffect("GeneticSplit_BubbleShield", attachedEffectObject.GetComponent<AttachedEffect>(), isOnSamePosition: false);

                attachedEffectObject.SetActive(true);
            } else {
                creature.hasBubbleShield = false;
            }
            
            if (PowerUpManager.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.Nuke)) {
                var nukePowerUp = (NukePowerUp) PowerUpManager.Instance.GetPowerUp(PowerUpManager.PowerUpType.Nuke);
                if (nukePowerUp.selectedTalent == NukePowerUp.TalentChoice.Commander) {
                    GameObject attachedCommanderAuraEffectObject = ObjectPoolManager.Instance.GetPool("ColossalCrab_CommanderAura_Queen").RequestObject();
                    creature.AttachEffect("ColossalCrab_CommanderAura", attachedCommanderAuraEffectObject.GetComponent<AttachedEffect>(), isOnSamePosition: true);

                    attachedCommanderAuraEffectObject.SetActive(true);
                }
            }
            
            // Plays the A effect no matter what family the creature is.
            EffectsManager.Instance.PlayEffect(EffectsManager.Effects.AutoCreature_Spawn_A, spawnPosition);
        }
        
        instance.SetActive(true);
        
        return creature;
    }
    


    /// <summary>
    /// Always marks the creature as a clone and sets no shield or speed. Unlike the other spawn
    /// methods, it activates the creature before attaching effects.
    /// </summary>
    public Creature SpawnShadowCreature(Vector3 spawnPosition) {
        GameObject instance = PlayerCreatureSystem.Instance.GetRandomShadowCreature();

        Creature creature = instance.GetComponent<Creature>();

        instance.transform.position = spawnPosition;
        creature.RetargetMonster(MonsterSystem.Instance.ActiveMonster, forceRetarget: true);
        creature.isClone = true;
        
        instance.SetActive(true);

        
        if (PowerUpManager.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.Nuke)) {
            var nukePowerUp = (NukePowerUp) PowerUpManager.Instance.GetPowerUp(PowerUpManager.PowerUpType.Nuke);
            if (nukePowerUp.selectedTalent == NukePowerUp.TalentChoice.Commander) {
                GameObject attachedCommanderAuraEffectObject = ObjectPoolManager.Instance.GetPool("ColossalCrab_CommanderAura").RequestObject();
                creature.AttachEffect("ColossalCrab_CommanderAura", attachedCommanderAuraEffectObject.GetComponent<AttachedEffect>(), isOnSamePosition: true);

                attachedCommanderAuraEffectObject.SetActive(true);
            }
        }

        // The swarm effect attaches only when the family matches the talent: SpeedAndCritical with
        // Krill, SelfDestruct with Crab, DodgeAndThorn with Lobster. Any other pairing gets
        // nothing.
        if (PowerUpManager.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.AutoSpawn)) {
            var autoSpawnPowerUp = (AutoSpawnPowerUp) PowerUpManager.Instance.GetPowerUp(PowerUpManager.PowerUpType.AutoSpawn);
            switch (autoSpawnPowerUp.selectedTalent) {
                case AutoSpawnPowerUp.Talent.SpeedAndCritical: {
                    if (creature.OriginCreatureSlot.CreatureFamily == Creature.Family.Krill) {
                        GameObject attachEffectObject = ObjectPoolManager.Instance.GetPool("ShadowSwarm_AmethystSwarm").RequestObject();
                        creature.AttachEffect("ShadowSwarm_AmethystSwarm", attachEffectObject.GetComponent<AttachedEffect>(), isOnSamePosition: false);
                        
                        attachEffectObject.SetActive(true);
                    }

                    break;
                }
                
                case AutoSpawnPowerUp.Talent.SelfDestruct: {
                    if (creature.OriginCreatureSlot.CreatureFamily == Creature.Family.Crab) {
                        GameObject attachEffectObject = ObjectPoolManager.Instance.GetPool("ShadowSwarm_EmeraldSwarm").RequestObject();
                        creature.AttachEffect("ShadowSwarm_EmeraldSwarm", attachEffectObject.GetComponent<AttachedEffect>(), isOnSamePosition: false);
                        
                        attachEffectObject.SetActive(true);
                    }

                    break;
                }
                
                case AutoSpawnPowerUp.Talent.DodgeAndThorn: {
                    if (creature.OriginCreatureSlot.CreatureFamily == Creature.Family.Lobster) {
                        GameObject attachEffectObject = ObjectPoolManager.Instance.GetPool("ShadowSwarm_GarnetSwarm").RequestObject();
                        creature.AttachEffect("ShadowSwarm_GarnetSwarm", attachEffectObject.GetComponent<AttachedEffect>(), isOnSamePosition: false);
                        
                        attachEffectObject.SetActive(true);
                    }

                    break;
                }
            }
        }
        
        
        return creature;
    }
    
    

    /// <summary>
    /// Taps that arrive inside the current interval are dropped, not queued.
    /// </summary>
    private void OnTapHandler(Vector3 tapPosition) {
        if (!InputManager.Instance.IsAutoTapEnabled) {
            if (previousSpawnTime + playerCreatureSpawnCooldown <= Time.time) {
                SpawnCreatureFromTap(tapPosition);
                previousSpawnTime = Time.time;
            }
        } else { // Auto Tap
            // Auto tap spacing is 1 / autoTapsPerSecond. For example, 4 taps per second gives a
            // spawn at most every 0.25 s.
            if (previousAutoTapSpawnTime + 1.0f / PowerUpManager.Instance.autoTapSpecialPowerUp.autoTapsPerSecond <= Time.time) {
                SpawnCreatureFromTap(tapPosition);
                previousAutoTapSpawnTime = Time.time;
            }
        }
    }
    /// <summary>
    /// The first creature picks the slot, and extras reuse it, so one tap yields creatures of a
    /// single type. The spawn effect plays once, at the first creature's position.
    /// </summary>
    private void SpawnCreatureFromTap(Vector3 tapPosition) {
        Vector3 spawnPosition;

        SpawnLocationType spawnLocationType =
            tapPosition.y > gameCameraTransform.position.y
                ? SpawnLocationType.BasePosition
                : SpawnLocationType.TapPosition;

        if (spawnLocationType == SpawnLocationType.TapPosition) {
            spawnPosition = new Vector3(tapPosition.x, tapPosition.y, 0);    
        } else {
            // Range(0, -660) returns a value between those bounds. For example, camera y 100 gives
            // a y between -560 and 100.
            spawnPosition = new Vector3(tapPosition.x,  gameCameraTransform.position.y + UnityRandom.Range(0.0f, -660.0f), 0);    
        }
            
            
        Creature firstCreature = SpawnPlayerCreature(spawnPosition);

        // Extras are spaced 20 units apart to the right. For example, ExtraPlayerCreature 2 gives
        // offsets of 20 and 40.
        for (int i = 0; i < GlobalStatSystem.Instance.ExtraPlayerCreature; i++) {
            Vector3 offset = Vector3.right * 20 * (i+1);
            
            SpawnPlayerCreature(spawnPosition + offset, firstCreature.OriginCreatureSlot);
        }
        
        
        OnPlayerCreatureSpawn?.Invoke(firstCreature);


        switch (firstCreature.OriginCreatureSlot.CreatureFamily) {
            case Creature.Family.Krill:
                EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Creature_Spawn_A, spawnPosition);
                break;
            case Creature.Family.Crab:
                EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Creature_Spawn_B, spawnPosition);
                break;
            case Creature.Family.Lobster:
                EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Creature_Spawn_C, spawnPosition);
                break;
        }

        // Auto taps spawn without sound.
        if (!InputManager.Instance.IsAutoTapEnabled) {
            AudioManager.Instance.PlaySoundEffect(RandomEx.Choice(CRAB_SPAWN_SOUNDS));
        }
    }

    /// <summary>
    /// Spawns 10 creatures of the given slot at random points in the auto spawn area, spaced about
    /// 0.1 s apart.
    /// </summary>
    public void PlayerCreatureUnlockedBurstSpawn(CreatureSlot slot) {
        StartCoroutine(PlayerCreatureUnlockedBurstSpawnCoroutine(slot));
    }
    private IEnumerator PlayerCreatureUnlockedBurstSpawnCoroutine(CreatureSlot slot) {
        int amount = 0;
        int totalAmount = 10;
        
        float time = 0;
        
        float interval = 0.10f;
        float nextSpawnTime = 0;

        // Time is built up from deltaTime, and at most one creature spawns per frame. The first
        // spawns right away. At 60 fps the next one comes about six frames later, when time
        // reaches 0.1 or more.
        while (amount < totalAmount) {
            if (time >= nextSpawnTime) {
                Vector3 spawnPosition = autoSpawnArea.GetRandomPosition();
                SpawnPlayerCreature(spawnPosition, slot);
                
                switch (slot.CreatureFamily) {
                    case Creature.Family.Krill:
                        EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Creature_Spawn_A, spawnPosition);
                        break;
                    case Creature.Family.Crab:
                        EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Creature_Spawn_B, spawnPosition);
                        break;
                    case Creature.Family.Lobster:
                        EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Creature_Spawn_C, spawnPosition);
                        break;
                }
                
                nextSpawnTime = time + interval;
                amount += 1;
            }

            time += Time.deltaTime;

            // Yields once per frame, which is what limits spawning to one creature per frame.
            yield return new WaitForEndOfFrame();
        }
        
    }


    /// <summary>
    /// Retargets every listed creature to the monster that is active now. forceRetarget is passed
    /// through unchanged.
    /// </summary>
    public void RetargetAllToActiveMonster(bool forceRetarget = false) {
        Monster newMonster = MonsterSystem.Instance.ActiveMonster;
        
        for (int i = 0; i < allActiveCreatures.Count; i++) {
            allActiveCreatures[i].RetargetMonster(newMonster, forceRetarget);
        }
    }

    /// <summary>
    /// Loops over a copy, so the loop is not affected if Die changes the list. The list is cleared
    /// afterward either way.
    /// </summary>
    public void KillAllActive() {
        Creature[] allActiveCreaturesArray = allActiveCreatures.ToArray();
        
        foreach (Creature creature in allActiveCreaturesArray) {
            creature.Die();
        }
        
        allActiveCreatures.Clear();
    }
    
    /// <summary>
    /// The slot must already be in autoSpawnList, or the dictionary indexers throw. The sound plays
    /// and the spawner timer resets immediately. The creature only appears when the unlock effect
    /// finishes, and it stays frozen and invincible at first.
    /// </summary>
    public void UnlockAutoCreatureSpawn(AutoCreatureSlot slot) {
        Vector3 position = CreatureSpawnManager.Instance.queenUnlockArea.GetRandomPosition();

        // Families not listed keep the A unlock effect.
        EffectsManager.Effects queenUnlockEffect = EffectsManager.Effects.QueenUnlock_A;
        switch (slot.CreatureFamily) {
            case Creature.Family.Krill:
                queenUnlockEffect = EffectsManager.Effects.QueenUnlock_A;
                break;
            case Creature.Family.Crab:
                queenUnlockEffect = EffectsManager.Effects.QueenUnlock_B;
                break;
            case Creature.Family.Lobster:
                queenUnlockEffect = EffectsManager.Effects.QueenUnlock_C;
                break;
        }

        EffectsManager.Instance.PlayEffect(queenUnlockEffect, position, onCompleteHandler: () => {
            // Runs later, in the effect's completion callback, so the slot is looked up at that
            // point.
            Creature newAutoCreature = SpawnAutoCreature(position, autoSpawnList[slot].objectPool);
            newAutoCreature.DisableMovement();
            newAutoCreature.isInvincible = true;

            // Movement comes back one second after the creature appears. isInvincible is not reset
            // here.
            DOTween.Sequence()
                .AppendInterval(1)
                .AppendCallback(() => {
                    newAutoCreature.EnableMovement();
                });
        });
        
        AudioManager.Instance.PlaySoundEffect(Audio.QUEEN_UNLOCK);
        
        // Resets right away, before the unlocked creature has appeared.
        autoSpawnList[slot].ResetPreviousSpawnTime();
    }
    
    /// <summary>
    /// Same flow as UnlockAutoCreatureSpawn, but it uses the special dictionary and always plays
    /// the A unlock effect.
    /// </summary>
    public void UnlockSpecialCreatureSpawn(SpecialCreatureSlot slot) {
        Vector3 position = CreatureSpawnManager.Instance.queenUnlockArea.GetRandomPosition();

        EffectsManager.Instance.PlayEffect(EffectsManager.Effects.QueenUnlock_A, position, onCompleteHandler: () => {
            Creature newAutoCreature = SpawnAutoCreature(position, specialSpawnList[slot].objectPool);
            newAutoCreature.DisableMovement();
            newAutoCreature.isInvincible = true;

            DOTween.Sequence()
                .AppendInterval(1)
                .AppendCallback(() => {
                    newAutoCreature.EnableMovement();
                });
        });
        
        AudioManager.Instance.PlaySoundEffect(Audio.QUEEN_UNLOCK);
        
        specialSpawnList[slot].ResetPreviousSpawnTime();
    }

    public void EnableAllAutoSpawns() {
        foreach (var keyValuePair in autoSpawnList) {
            keyValuePair.Value.enabled = true;
        }
        
        foreach (var keyValuePair in specialSpawnList) {
            keyValuePair.Value.enabled = true;
        }
    }

    /// <summary>
    /// Only pauses the spawners. Components and pools stay, so EnableAllAutoSpawns can resume them.
    /// </summary>
    public void DisableAllAutoSpawns() {
        foreach (var keyValuePair in autoSpawnList) {
            keyValuePair.Value.enabled = false;
        }
        
        foreach (var keyValuePair in specialSpawnList) {
            keyValuePair.Value.enabled = false;
        }
    }

    /// <summary>
    /// A slot with no spawner is ignored silently. UnlockSpecialCreatureSpawn instead requires the
    /// slot to exist.
    /// </summary>
    public void SetAutoSpawnActive(SpecialCreatureSlot slot, bool active) {
        if (specialSpawnList.ContainsKey(slot)) {
            specialSpawnList[slot].enabled = active;
        }
    }
}
