/*
 * Lazily created singleton that loads monster prefabs for each area and spawns one active monster
 * at a time, taking level, health and gold from FormulaCalculations. It raises events when a
 * monster spawns, settles, is damaged, dies or is deactivated. Each spawn destroys the previous
 * active monster first. Once a boss, mini boss or daily boss settles, a countdown coroutine
 * starts; if it runs out, OnBossTimerExpired fires and GameManager leaves the boss. A registered
 * Tongue gets a looping attack coroutine, and a saved monster's stats are restored on a later
 * automatic spawn of the same type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MonsterSystem
{
    /// <summary>
    /// Number of progress steps in one area; each multiple of it spawns a boss, and it drives the
    /// monster-set rotation in GetPrefabPath.
    /// </summary>
    private const int AREA_LENGTH = 50;
    /// <summary>
    /// Every tenth step that is not an area boundary spawns a mini boss.
    /// </summary>
    private const int MINI_BOSS_INTERVAL = 10;
    /// <summary>
    /// Percent chance, to which GoldenMonsterChanceIncrease is added.
    /// </summary>
    private const int GOLDEN_MONSTER_BASE_CHANCE = 2;
    private const float BOSS_TIME = 30f;
    private const float DAILY_BOSS_TIME = 30f;
    private const float TONGUE_ATTACK_MIN_INTERVAL = 5f;
    private const float TONGUE_ATTACK_MAX_INTERVAL = 10f;
    private const float BOSS_TONGUE_ATTACK_MIN_INTERVAL = 3f;
    private const float BOSS_TONGUE_ATTACK_MAX_INTERVAL = 6f;

    /// <summary>
    /// Snapshot of one monster's type, level, health, gold and prefab path, restored by
    /// SpawnNextMonster.
    /// </summary>
    private class SavedMonster
    {
        public Monster.Type type;
        public int level;
        public double maxHealth;
        public double health;
        public double goldAmount;
        public string prefabPath;
    }

    private static MonsterSystem instance;

    public static MonsterSystem Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MonsterSystem();
            }
            return instance;
        }
    }

    /// <summary>
    /// The next Instance access creates a fresh system with no cached prefabs, saved monster or
    /// tongue.
    /// </summary>
    public static void DestroyInstance()
    {
        instance = null;
    }

    public event Action<Monster> OnMonsterSpawned;
    public event Action<Monster> OnMonsterSettled;
    public event Action<Monster, double> OnMonsterDamaged;
    public event Action<Monster> OnMonsterDied;
    public event Action<Monster> OnMonsterDeactivated;
    public event Action<Monster> OnBossTimerExpired;

    public Monster ActiveMonster { get; private set; }

    public bool IsMonsterPaused { get; set; }

    /// <summary>
    /// Prefabs cached by resource path; this class never clears it, so prefabs from earlier areas
    /// stay loaded.
    /// </summary>
    private readonly Dictionary<string, GameObject> loadedPrefabs = new Dictionary<string, GameObject>();
    /// <summary>
    /// Records which prefab each spawned monster came from, so SaveCurrentMonster can store it;
    /// RemoveMonster drops the entry.
    /// </summary>
    private readonly Dictionary<Monster, string> monsterPrefabPaths = new Dictionary<Monster, string>();
    private AreaSetting currentAreaSetting;
    private SavedMonster savedMonster;
    private Tongue tongue;
    /// <summary>
    /// Clearing this ends a running timer loop on its next frame; while it is set,
    /// TriggerMonsterSettled does not start a second timer.
    /// </summary>
    private bool isBossTimerRunning;

    #region Loading

    /// <summary>
    /// Loads the current and preload areas' prefabs at once, but only current is used for later
    /// prefab lookups.
    /// </summary>
    public void LoadAreaMonster(AreaSettingManager owner, AreaSetting current, AreaSetting preload)
    {
        currentAreaSetting = current;
        foreach (string path in GetPrefabPaths(current, preload))
        {
            LoadPrefab(path);
        }
    }

    public IEnumerator LoadAreaMonsterAsyncCoroutine(AreaSettingManager owner, AreaSetting current, AreaSetting preload)
    {
        currentAreaSetting = current;
        foreach (string path in GetPrefabPaths(current, preload))
        {
            // Loads at most one new prefab per frame, and already cached paths are passed without
            // waiting.
            if (!loadedPrefabs.ContainsKey(path))
            {
                LoadPrefab(path);
                yield return null;
            }
        }
    }

    private List<string> GetPrefabPaths(params AreaSetting[] areaSettings)
    {
        List<string> paths = new List<string>();
        foreach (AreaSetting areaSetting in areaSettings)
        {
            if (areaSetting == null)
            {
                continue;
            }
            if (areaSetting.monsterSets != null)
            {
                foreach (AreaSetting.MonsterSet monsterSet in areaSetting.monsterSets)
                {
                    if (monsterSet != null && monsterSet.monstersPrefabPath != null)
                    {
                        paths.AddRange(monsterSet.monstersPrefabPath);
                    }
                }
            }
            // Null boss or golden paths are added here and then removed by RemoveAll; duplicate
            // paths remain but hit the cache.
            paths.Add(areaSetting.bossPrefabPath);
            paths.Add(areaSetting.goldenMonsterPrefabPath);
        }
        paths.RemoveAll(string.IsNullOrEmpty);
        return paths;
    }

    private GameObject LoadPrefab(string path)
    {
        GameObject prefab;
        // A cached prefab that Unity has since destroyed compares equal to null and is reloaded.
        if (loadedPrefabs.TryGetValue(path, out prefab) && prefab != null)
        {
            return prefab;
        }
        prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            Debug.LogWarning("MonsterSystem: no monster prefab at " + path);
            // Failures are not cached, so a missing path is retried and warned about on every
            // call.
            return null;
        }
        loadedPrefabs[path] = prefab;
        return prefab;
    }

    #endregion

    #region Spawning

    // A monster put straight in the charger crab's way: it can be hit at once.
    public Monster SpawnMonster(Vector3 position, Monster.Type type)
    {
        // Unlike SpawnNextMonster, the monster is activated at once, with no tongue animation and
        // formula health.
        Monster monster = Spawn(position, type, null, 0);
        if (monster != null)
        {
            monster.Activate();
        }
        return monster;
    }

    public Monster SpawnNextMonster(Vector3 position, Monster.Type? type = null, AnimationState tongueAnimation = null, int customHealth = 0)
    {
        // An explicit type skips the random choice and never restores the saved monster.
        Monster.Type monsterType = type ?? GetNextMonsterType();

        // savedMonster is not cleared here, so every later matching automatic spawn restores it
        // again until ClearSavedMonster or PrestigeReset.
        if (type == null && savedMonster != null && savedMonster.type == monsterType)
        {
            Monster monster = Spawn(position, monsterType, tongueAnimation, 0, savedMonster.prefabPath);
            if (monster != null)
            {
                monster.level = savedMonster.level;
                monster.maxHealth = savedMonster.maxHealth;
                monster.goldAmount = savedMonster.goldAmount;
                // These saved values overwrite those Spawn computed; customHealth is ignored on
                // this path.
                monster.CurrentHealth = savedMonster.health;
            }
            return monster;
        }

        return Spawn(position, monsterType, tongueAnimation, customHealth);
    }

    private Monster.Type GetNextMonsterType()
    {
        // In Stuck mode boss and mini boss steps are skipped, so only golden or normal monsters
        // come. Otherwise progress 100 gives Boss, because that check runs first, and progress 30
        // gives MiniBoss.
        bool isStuck = MonoSingleton<GameManager>.isInstanceReady && GameManager.Instance.CurrentGameMode == GameManager.GameMode.Stuck;
        int progress = PlayerSystem.Instance.Progress;

        if (!isStuck)
        {
            if (progress % AREA_LENGTH == 0)
            {
                return Monster.Type.Boss;
            }
            if (progress % MINI_BOSS_INTERVAL == 0)
            {
                return Monster.Type.MiniBoss;
            }
        }

        // Golden monsters appear only after the unlock progress, using the base chance plus
        // GoldenMonsterChanceIncrease against 100.
        if (progress >= FormulaSettings.Instance.gameVars.goldenMonsterUnlockProgressRequirement &&
            RandomEx.Chance(GOLDEN_MONSTER_BASE_CHANCE + GlobalStatSystem.Instance.GoldenMonsterChanceIncrease, 100))
        {
            return Monster.Type.Golden;
        }

        return Monster.Type.Normal;
    }

    private Monster Spawn(Vector3 position, Monster.Type type, AnimationState tongueAnimation, int customHealth, string prefabPath = null)
    {
        if (prefabPath == null)
        {
            prefabPath = GetPrefabPath(type);
        }
        // If the type's prefab is missing, a normal monster prefab is used, but the monster still
        // gets the requested type and its stats.
        GameObject prefab = string.IsNullOrEmpty(prefabPath) ? null : LoadPrefab(prefabPath);
        if (prefab == null)
        {
            prefabPath = GetPrefabPath(Monster.Type.Normal);
            prefab = string.IsNullOrEmpty(prefabPath) ? null : LoadPrefab(prefabPath);
        }
        if (prefab == null)
        {
            Debug.LogError("MonsterSystem: no monster prefab to spawn a " + type + " monster");
            return null;
        }

        // The old active monster is destroyed first, so this system keeps at most one spawned
        // monster alive.
        RemoveMonster(ActiveMonster);

        Transform parent = MonoSingleton<GameManager>.isInstanceReady ? GameManager.Instance.monstersContainer : null;
        GameObject monsterObject = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity, parent);
        monsterObject.transform.position = position;
        monsterObject.SetActive(true);

        Monster monster = monsterObject.GetComponent<Monster>();
        monsterPrefabPaths[monster] = prefabPath;

        int level = FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress);
        // A daily boss uses the stored daily dungeon level when it is positive; otherwise it uses
        // the progress level.
        if (type == Monster.Type.DailyBoss && PlayerSystem.Instance.DailyDungeonBossLevel > 0)
        {
            level = PlayerSystem.Instance.DailyDungeonBossLevel;
        }

        monster.type = type;
        monster.level = level;
        // A positive customHealth replaces the formula health; gold always comes from the formula.
        monster.maxHealth = customHealth > 0 ? customHealth : FormulaCalculations.CalculateMonsterHealth(level, type);
        monster.goldAmount = FormulaCalculations.CalculateMonsterGold(level, type);
        monster.CurrentMovementState = Monster.MovementState.Entering;
        monster.PreEnable();

        ActiveMonster = monster;
        // Each new monster starts with no timer; TriggerMonsterSettled starts one for timed types.
        isBossTimerRunning = false;

        if (MonoSingleton<UIManager>.isInstanceReady)
        {
            UIManager.Instance.UpdateMonsterHealthUI(monster);
            if (IsTimedMonster(monster))
            {
                // The bar shows empty and the text shows the full time until the countdown begins.
                UIManager.Instance.UpdateMonsterTimerBar(0f);
                UIManager.Instance.UpdateMonsterTimerText(GetBossTime(monster));
            }
        }

        if (tongue != null)
        {
            tongue.ChangeTongueTexture(monster.tongueTexture);
            // A passed animation wins; otherwise a random one is chosen only if the tongue already
            // had an attack animation.
            if (tongueAnimation != null)
            {
                tongue.SetTongueAttackAnimation(tongueAnimation);
            }
            else if (tongue.GetCurrentAttackAnimation() != null)
            {
                tongue.RandomizeTongueAttackAnimation();
            }
        }

        if (OnMonsterSpawned != null)
        {
            OnMonsterSpawned(monster);
        }

        return monster;
    }

    private string GetPrefabPath(Monster.Type type)
    {
        if (currentAreaSetting == null)
        {
            return null;
        }

        switch (type)
        {
            case Monster.Type.Boss:
            case Monster.Type.DailyBoss:
                return currentAreaSetting.bossPrefabPath;
            case Monster.Type.Golden:
                return currentAreaSetting.goldenMonsterPrefabPath;
        }

        List<AreaSetting.MonsterSet> sets = currentAreaSetting.monsterSets;
        if (sets == null || sets.Count == 0)
        {
            return null;
        }

        // The area's monster sets follow one another over its 50 steps
        int step = (Mathf.Max(PlayerSystem.Instance.Progress, 1) - 1) % AREA_LENGTH;
        // Example with 3 sets: progress 34 gives step 33 and set 33*3/50 = 1; progress 50 gives
        // set 2; progress 51 wraps to step 0 and set 0.
        AreaSetting.MonsterSet set = sets[step * sets.Count / AREA_LENGTH];
        if (set == null || set.monstersPrefabPath == null || set.monstersPrefabPath.Length == 0)
        {
            return null;
        }
        return RandomEx.Choice(set.monstersPrefabPath);
    }

    private void RemoveMonster(Monster monster)
    {
        if (monster == null)
        {
            return;
        }
        monsterPrefabPaths.Remove(monster);
        // Tweens are killed before Destroy so none keeps running on the removed object.
        DOTween.Kill(monster.transform);
        UnityEngine.Object.Destroy(monster.gameObject);
    }

    public IEnumerator RetreatActiveMonsterCoroutine(float targetY, float duration)
    {
        Monster monster = ActiveMonster;
        if (monster == null || !monster.gameObject.activeSelf)
        {
            yield break;
        }

        // The timer stops so a retreating boss cannot expire during the move.
        isBossTimerRunning = false;
        monster.CurrentMovementState = Monster.MovementState.Exiting;
        DOTween.Kill(monster.transform);
        // Once the move finishes, the monster is deactivated and hidden, not destroyed; it stays
        // ActiveMonster until the next spawn replaces it.
        yield return monster.transform.DOMoveY(targetY, duration).SetEase(Ease.InOutSine).WaitForCompletion();

        // Unity's null check covers the monster being destroyed during the tween, for example by a
        // new spawn.
        if (monster != null)
        {
            monster.Deactivate();
            monster.gameObject.SetActive(false);
        }
    }

    #endregion

    #region Saved boss

    public void SaveCurrentMonster()
    {
        Monster monster = ActiveMonster;
        if (monster == null)
        {
            return;
        }

        string prefabPath;
        // If the monster is not found, prefabPath stays null, and a restoring spawn then picks a
        // path by type.
        monsterPrefabPaths.TryGetValue(monster, out prefabPath);
        savedMonster = new SavedMonster
        {
            type = monster.type,
            level = monster.level,
            maxHealth = monster.maxHealth,
            health = monster.CurrentHealth,
            goldAmount = monster.goldAmount,
            prefabPath = prefabPath,
        };
    }

    public void ClearSavedMonster()
    {
        savedMonster = null;
    }

    #endregion

    #region Tongue and boss timer

    public void RegisterTongue(Tongue tongue)
    {
        // Registering the same tongue again does not start a second attack loop.
        if (this.tongue == tongue)
        {
            return;
        }
        this.tongue = tongue;
        if (tongue != null)
        {
            // The coroutine runs on the tongue's own object, so it stops when that object is
            // deactivated or destroyed.
            tongue.StartCoroutine(TongueAttackCoroutine(tongue));
        }
    }

    private IEnumerator TongueAttackCoroutine(Tongue attackingTongue)
    {
        // After another tongue is registered, this loop exits at its next check, which can come
        // after its current wait.
        while (attackingTongue == tongue)
        {
            // Any type other than Normal or Golden counts as a boss here, including mini and daily
            // bosses, giving 3–6 second waits instead of 5–10.
            bool isBoss = ActiveMonster != null && ActiveMonster.type != Monster.Type.Normal && ActiveMonster.type != Monster.Type.Golden;
            float wait = isBoss
                ? UnityEngine.Random.Range(BOSS_TONGUE_ATTACK_MIN_INTERVAL, BOSS_TONGUE_ATTACK_MAX_INTERVAL)
                : UnityEngine.Random.Range(TONGUE_ATTACK_MIN_INTERVAL, TONGUE_ATTACK_MAX_INTERVAL);
            yield return new WaitForSeconds(wait);

            // After the random wait, this waits frame by frame until an attack is allowed; the
            // wait is not redrawn.
            while (!CanTongueAttack(attackingTongue))
            {
                yield return null;
            }

            attackingTongue.StartTongueAttack();

            // The clip's events end the attack; stop it ourselves if they never come
            AnimationState attackAnimation = attackingTongue.GetCurrentAttackAnimation();
            // A 1.5-second clip gives a 3.5-second timeout; with no clip the timeout is 2 seconds.
            float timeout = (attackAnimation != null ? attackAnimation.length : 0f) + 2f;
            float startTime = Time.time;
            while (attackingTongue != null && attackingTongue.IsAttacking && Time.time - startTime < timeout)
            {
                yield return null;
            }
            if (attackingTongue != null && attackingTongue.IsAttacking)
            {
                attackingTongue.StopTongueAttack();
                attackingTongue.TongueAttackEnd();
            }
        }
    }

    private bool CanTongueAttack(Tongue attackingTongue)
    {
        // Attacks only on a live, stationary active monster, while unpaused and while the tongue
        // is enabled and idle.
        return attackingTongue != null && attackingTongue.isActiveAndEnabled && !attackingTongue.IsAttacking && !IsMonsterPaused &&
               ActiveMonster != null && ActiveMonster.CurrentState == Monster.State.Alive &&
               ActiveMonster.CurrentMovementState == Monster.MovementState.Stationary;
    }

    private bool IsTimedMonster(Monster monster)
    {
        return monster.type == Monster.Type.Boss || monster.type == Monster.Type.MiniBoss || monster.type == Monster.Type.DailyBoss;
    }

    private float GetBossTime(Monster monster)
    {
        float time = monster.type == Monster.Type.DailyBoss ? DAILY_BOSS_TIME : BOSS_TIME;
        if (MonoSingleton<GlobalStatSystem>.isInstanceReady)
        {
            time += GlobalStatSystem.Instance.BossTimeIncrease;
        }
        return time;
    }

    private IEnumerator BossTimerCoroutine(Monster monster)
    {
        isBossTimerRunning = true;
        // The total is read once, so changes to BossTimeIncrease do not affect a timer that is
        // already running.
        float totalTime = GetBossTime(monster);
        float elapsed = 0f;

        // The loop ends without firing when the flag is cleared or the monster is destroyed or
        // replaced.
        while (isBossTimerRunning && monster != null && monster == ActiveMonster)
        {
            if (monster.CurrentState == Monster.State.Dead || monster.CurrentState == Monster.State.Inactive)
            {
                yield break;
            }

            // Paused time does not count, but the UI is still refreshed each frame.
            if (!IsMonsterPaused)
            {
                float speed = 1f;
                if (MonoSingleton<GlobalStatSystem>.isInstanceReady)
                {
                    // A reduce of 30 runs the clock at 0.7, so 30 seconds lasts about 43; at 90 or
                    // more the clock runs at 0.1.
                    speed = Mathf.Max(0.1f, 1f - GlobalStatSystem.Instance.BossTimerSpeedReduce / 100f);
                }
                elapsed += Time.deltaTime * speed;
            }

            if (MonoSingleton<UIManager>.isInstanceReady)
            {
                UIManager.Instance.UpdateMonsterTimerBar(elapsed / totalTime);
                UIManager.Instance.UpdateMonsterTimerText(Mathf.Max(0f, totalTime - elapsed));
            }

            if (elapsed >= totalTime)
            {
                // The flag is cleared before the event fires, so handlers see no timer running.
                isBossTimerRunning = false;
                if (OnBossTimerExpired != null)
                {
                    OnBossTimerExpired(monster);
                }
                if (MonoSingleton<GameManager>.isInstanceReady)
                {
                    GameManager.Instance.LeaveBoss();
                }
                yield break;
            }

            yield return null;
        }
    }

    #endregion

    #region Monster events

    public void TriggerMonsterSettled(Monster monster)
    {
        bool isScripted = MonoSingleton<GameManager>.isInstanceReady &&
                          GameManager.Instance.CurrentGameMode == GameManager.GameMode.Special_MonsterProvoke;
        // The timer starts only for the active timed monster and only once. It does not start in
        // MonsterProvoke mode, or while the monster is inactive, since a coroutine cannot start on
        // an inactive object.
        if (monster == ActiveMonster && IsTimedMonster(monster) && !isBossTimerRunning && !isScripted && monster.gameObject.activeInHierarchy)
        {
            monster.StartCoroutine(BossTimerCoroutine(monster));
        }

        if (OnMonsterSettled != null)
        {
            OnMonsterSettled(monster);
        }
    }

    public void TriggerMonsterDamaged(Monster monster, double damage)
    {
        if (OnMonsterDamaged != null)
        {
            OnMonsterDamaged(monster, damage);
        }
    }

    public void TriggerMonsterDied(Monster monster)
    {
        // Only the active monster's death stops the timer; every death is still forwarded.
        if (monster == ActiveMonster)
        {
            isBossTimerRunning = false;
        }

        if (OnMonsterDied != null)
        {
            OnMonsterDied(monster);
        }
    }

    public void TriggerMonsterDeactivated(Monster monster)
    {
        if (monster == ActiveMonster)
        {
            isBossTimerRunning = false;
        }

        if (OnMonsterDeactivated != null)
        {
            OnMonsterDeactivated(monster);
        }
    }

    #endregion

    public void PrestigeReset()
    {
        // Clears the saved monster, timer and pause flag, and hides the active monster without
        // destroying it; cached prefabs and the tongue are kept.
        savedMonster = null;
        isBossTimerRunning = false;
        IsMonsterPaused = false;
        if (ActiveMonster != null && ActiveMonster.gameObject.activeSelf)
        {
            ActiveMonster.Deactivate();
            ActiveMonster.gameObject.SetActive(false);
        }
    }
}
