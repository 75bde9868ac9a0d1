/*
 * Drives one play session of an idle monster-fighting game, from loading through play. It reacts
 * to monster spawns and deaths by paying gold, advancing progress, moving the camera and spawning
 * the next monster. StartLoad must finish before StartGame, which either plays the intro or goes
 * straight to StartGameInternal; that is where saving and autosave are switched on and the game
 * systems start. A private game mode decides how each death is handled: Normal advances progress,
 * Stuck holds the player before a boss, and the special modes run the daily dungeon, the scripted
 * provoke fight, the charge run and prestige. Monster placement rests on
 * currentMonsterSpawnPosition, which grows by 200 units per progress step while the camera
 * container moves distancePerProgress per step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Newtonsoft.Json;
using CloudResult = CloudSaveManager.CloudResult;
using UnityEngine.SceneManagement;

/// <summary>
/// Manages game setup/tick/clean-up and game state
/// </summary>
public class GameManager : MonoSingleton<GameManager>
{
    /// <summary>
    /// Game modes. Only Stuck survives a save, because the CurrentGameMode setter stores every
    /// other value as Normal.
    /// </summary>
    public enum GameMode
    {
        Normal = 1,
        Stuck = 2,
        Disconnected = 3,
        Special_DailyDungeon = 4,
        Prestige = 5,
        Special_MonsterProvoke = 6,
        Special_Charge = 7
    }

    /// <summary>
    /// Raised by the intro's delayed UI restore, two seconds after the intro completes.
    /// </summary>
    public event Action OnIntroComplete;
    /// <summary>
    /// Raised at the end of LeaveBossCoroutine, after the replacement monster has started entering.
    /// </summary>
    public event Action OnLeaveBoss;
    /// <summary>
    /// Raised at the end of FightBossCoroutine, after the boss has been asked to re-enter.
    /// </summary>
    public event Action OnFightBoss;

    /// <summary>
    /// Mode to return to when the daily dungeon ends by a kill or by leaving; it is captured when a
    /// dungeon fight starts.
    /// </summary>
    private GameMode previousGameMode = GameMode.Normal;
    private GameMode currentGameMode = GameMode.Normal;

    public GameMode CurrentGameMode {
        get {
            return currentGameMode;
        }
        // Mirrors the mode into the saved mode. Stuck is stored as Stuck and every other mode, the
        // special ones included, as Normal, so a reload resumes either stuck before the boss or in
        // normal play.
        private set {
            currentGameMode = value;
            if (value == GameMode.Stuck) {
                PlayerSystem.Instance.SavedGameMode = GameMode.Stuck;
            } else {
                PlayerSystem.Instance.SavedGameMode = GameMode.Normal;
            }
        }
    }

    /// <summary>
    /// Gates the interval save in Update and the save on pause. It is false from init until
    /// StartGameInternal.
    /// </summary>
    public bool AutoSaveGameEnabled { get; set; }

    public LayerMask creatureLayerMask;
    public Transform bossSpawnPosition;
    /// <summary>
    /// Height above the spawn point at which monsters appear. Entry tweens move them down by this
    /// amount, and retreats send them back up to it.
    /// </summary>
    public float bossHeight;
    public float bossExplodeRadius = 1f;
    public float bossExplodeForce = 100f;
    public GameObject monsterDeathExplosionEffect;

    public Camera gameCamera;
    public Transform gameCameraContainerTransform;

    /// <summary>
    /// Camera container travel per progress step. MoveToNextMonsterCoroutine moves
    /// distancePerProgress × progress, so a double step moves twice this.
    /// </summary>
    public float distancePerProgress;
    /// <summary>
    /// Base duration of a step's camera move and monster entry. Monster swaps split it: a third for
    /// the retreat and two thirds for the new entry.
    /// </summary>
    public float progressTweenDuration;

    public IntroductionController introductionController;

    public Transform creaturesContainer;
    public Transform monstersContainer;
    public Tongue tongue;

    public tk2dUIItem uiWaitForClick;
    public tk2dBaseSprite cinematicTextBackground;
    public tk2dTextMesh cinematicText;
  
    /// <summary>
    /// Object flown upward by ChargeCoroutine; it must carry a SpecialCreature component, and
    /// testCreatureEasing shapes its first leg.
    /// </summary>
    public GameObject testCreature;
    public AnimationCurve testCreatureEasing;

    /// <summary>
    /// Autosave interval. Update converts it to seconds, so the default of 1 saves once more than
    /// 60 seconds have passed since the last save or load.
    /// </summary>
    public float saveGameIntervalMinutes = 1f;

    private AreaSetting currentAreaSetting;

    private Tweener cameraShakeTween;

    /// <summary>
    /// Time of the last milestone cloud save. Starting at float.MinValue makes the first milestone
    /// always upload.
    /// </summary>
    private float previousBossCloudSaveTime = float.MinValue;
    
    /// <summary>
    /// Created in init. MoveToNextMonster hands its camera-move coroutines to this queue instead of
    /// starting them directly.
    /// </summary>
    private CoroutineQueue coroutineQueue;

    /// <summary>
    /// True while a Prestige sequence runs. Further Prestige calls return at once until the final
    /// callback clears it.
    /// </summary>
    private bool isPrestigeProcess;

    /// <summary>
    /// World point where the current monster settles. It advances 200 units per progress step after
    /// deaths, and is reset to 200 above bossSpawnPosition at start, after prestige and after the
    /// provoke fight.
    /// </summary>
    private Vector3 currentMonsterSpawnPosition;

    /// <summary>
    /// Priority of the shake that is playing or played last; ShakeCamera compares new requests
    /// against it.
    /// </summary>
    private int previousCameraShakePriority;

    /// <summary>
    /// UTC time of the last pause, or null before any pause; used on resume to measure how long the
    /// app was away.
    /// </summary>
    private DateTime? applicationPauseTime;
    /// <summary>
    /// Cloud save flag captured at pause, put back when the absence was short.
    /// </summary>
    private bool wasCloudSaveEnabled;

    /// <summary>
    /// Deaths during a charge run. It is reset to zero when ChargeCoroutine starts, and MonsterDied
    /// uses it to choose what to spawn next.
    /// </summary>
    private int chargeMonsterKillCount;

    /// <summary>
    /// Keeps autosave off until play actually starts, and creates the queue used for camera moves.
    /// </summary>
    protected override void init()
    {
        base.init();
        AutoSaveGameEnabled = false;
        coroutineQueue = new CoroutineQueue(this);
    }

    /// <summary>
    /// Loads data and managers in a fixed order, with the game camera, input and tk2d UI disabled
    /// meanwhile. It yields a frame between most steps to spread the work. Later steps depend on
    /// earlier ones: the area lookup needs the loaded save's progress, and the creature systems
    /// start after the save and the area assets are in place.
    /// </summary>
    public IEnumerator StartLoad()
    {
        gameCamera.enabled = false;
        MonoSingleton<InputManager>.Instance.enabled = false;

        tk2dUIManager.Instance.enabled = false;

        // Audio loading starts only when the manager is not ready yet. The callback plays the
        // intro music, then switches to the looping track 15.07 seconds later.
        if (!MonoSingleton<AudioManager>.Instance.IsAudioManagerReady)
        {
            MonoSingleton<AudioManager>.Instance.startLoadData(() =>
            {
                MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.BGM_INTRO, 0.6f, 0.6f);
                DOTween.Sequence().AppendCallback(() =>
                {
                    MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.BGM_LOOP, 0f, 0f, false);
                }).SetDelay(15.07f);
            });
        }

        yield return null;

        // Loads the save only when it is not loaded yet, so progress is available to the area
        // lookup below.
        if (!SaveGameSystem.Instance.IsGameDataLoaded)
        {
            SaveGameSystem.Instance.LoadGame();
        }

        yield return null;

        yield return StartCoroutine(ObjectPoolManager.Instance.LoadAsyncCoroutine());

        // Area assets load only when no area is current. The loop keeps asking for the area 50
        // progress steps ahead until it differs from the current one, so on exit the preload
        // target is a different area.
        if (MonoSingleton<AreaSettingManager>.Instance.CurrentAreaSetting == null)
        {
            AreaSetting areaSetting =
                    MonoSingleton<AreaSettingManager>.Instance.GetAreaSettingByProgress(PlayerSystem.Instance.Progress, true);
            AreaSetting preloadAreaSetting;
            do
            {
                preloadAreaSetting =
                    MonoSingleton<AreaSettingManager>.Instance.GetAreaSettingByProgress(PlayerSystem.Instance.Progress + 50, false, false);
            } while (preloadAreaSetting == areaSetting);

            yield return StartCoroutine(MonoSingleton<AreaSettingManager>.Instance.LoadAsyncCoroutine(areaSetting, preloadAreaSetting));

            yield return null;
        }

        PlayerCreatureSystem.Init();
        AutoCreatureSystem.Init();
        SpecialCreatureSystem.Init();

        yield return null;

        MonoSingleton<ArtifactManager>.Instance.Load();

        yield return null;

        MonoSingleton<PowerUpManager>.Instance.Load();

        yield return null;

        MonoSingleton<ShopManager>.Instance.Load();

        yield return null;

        MonoSingleton<EvolutionManager>.Instance.Load();

        yield return null;

        MonoSingleton<CrystalManager>.Instance.Load();

        yield return null;

        MonoSingleton<TutorialManager>.Instance.Load();

        yield return null;

        MonoSingleton<AnalyticsManager>.Instance.Load();

        yield return null;

        yield return StartCoroutine(MonoSingleton<UIManager>.Instance.LoadAsyncCoroutine());

        yield return null;

        yield return StartCoroutine(MonoSingleton<PopUpManager>.Instance.LoadAsyncCoroutine());

        yield return null;

        // Once every manager is loaded, runs the anti-cheat checks and sets up the analytics and
        // attribution agents.
        AntiCheatHelper.CheckAll();

        CBAgent.createInstanceIfNeed();
        CBAgent.Instance.cacheInitials();

        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
        AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");
        AppsFlyer.trackAppLaunch();

        yield break;
    }

    /// <summary>
    /// Subscribes once, at scene start, to the monster, progress and save events; MonsterSpawned
    /// and MonsterDied drive the fight loop. The audio check repeats the one in StartLoad and has
    /// no effect once audio is ready.
    /// </summary>
    private void Start()
    {
        if (!MonoSingleton<AudioManager>.Instance.IsAudioManagerReady)
        {
            MonoSingleton<AudioManager>.Instance.startLoadData(() =>
            {
                MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.BGM_INTRO, 0.6f, 0.6f);
                DOTween.Sequence().AppendCallback(() =>
                {
                    MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.BGM_LOOP, 0f, 0f, false);
                }).SetDelay(15.07f);
            });
        }

        MonsterSystem.Instance.OnMonsterSpawned += MonsterSpawned;
        MonsterSystem.Instance.OnMonsterDied += MonsterDied;

        PlayerSystem.Instance.OnProgressUpdated += PlayerProgressUpdatedHandler;

        SaveGameSystem.Instance.OnBeforeGameSaved += BeforeGameSavedHandler;
    }

    /// <summary>
    /// If the tutorial state says the game has never started, the intro plays with input and UI
    /// hidden, and IntroCompletedHandler starts play afterwards. Otherwise play starts at once.
    /// </summary>
    public void StartGame()
    {
        if (!MonoSingleton<TutorialManager>.Instance.HasStartedGame)
        {
            InputManager.Instance.enabled = false;

            UIManager.Instance.uiCamera.enabled = false;
            UIManager.Instance.ToggleUI(false, 0f);
            introductionController.Init();
            introductionController.Play(IntroCompletedHandler);
        }
        else
        {
            StartGameInternal();
        }
    }

    /// <summary>
    /// Starts play under the intro's cover. It then disables input and tk2d UI again for two
    /// seconds, undoing StartGameInternal's enabling, before restoring the UI camera, UI and input
    /// and raising OnIntroComplete.
    /// </summary>
    private void IntroCompletedHandler()
    {
        StartGameInternal();

        introductionController.gameObject.SetActive(false);

        InputManager.Instance.enabled = false;
        tk2dUIManager.Instance.enabled = false;

        DOTween.Sequence()
            .AppendInterval(2f)
            .AppendCallback(() =>
            {
                UIManager.Instance.uiCamera.enabled = true;
                MonoSingleton<UIManager>.Instance.ToggleUI(true, 0f);

                InputManager.Instance.enabled = true;
                tk2dUIManager.Instance.enabled = true;

                if (OnIntroComplete != null)
                {
                    OnIntroComplete();
                }
            });
    }

    /// <summary>
    /// Begins play. It restores the saved mode, places the first monster, schedules the DPS
    /// readout, runs the offline gold, dungeon, boost, offer and gift checks, pays any unclaimed
    /// dungeon reward, and enables saving. Saving must be switched on here, because SaveGame does
    /// nothing while IsSaveEnabled is false.
    /// </summary>
    private void StartGameInternal()
    {
        gameCamera.enabled = true;

        InputManager.Instance.enabled = true;
        tk2dUIManager.Instance.enabled = true;

        CurrentGameMode = PlayerSystem.Instance.SavedGameMode;

        UIManager.Instance.HideAllGameModeButton();

        MonsterSystem.Instance.RegisterTongue(tongue);

        // A player with no prestige at exactly progress 20 gets the scripted provoke fight instead
        // of the saved mode. MonsterDied applies the same rule when progress reaches 20.
        if (PlayerSystem.Instance.PrestigeCount == 0 && PlayerSystem.Instance.Progress == 20)
        {
            CurrentGameMode = GameMode.Special_MonsterProvoke;
        }

        // The first monster settles 200 units above the boss spawn point, matching the
        // 200-per-step spacing used after each death.
        currentMonsterSpawnPosition = bossSpawnPosition.position + new Vector3(0f, 200f, 0f);

        MoveToNextMonster(1);

        if (CurrentGameMode == GameMode.Stuck)
        {
            UIManager.Instance.ShowBossObstacle(progressTweenDuration);
            UIManager.Instance.ShowFightBossButton();
        }

        // Starts a two-second damage sample every second, so the samples overlap and the readout
        // refreshes each second. The string must match the method name.
        InvokeRepeating("StartDPSCalculation", 0.001f, 1f);
        MonoSingleton<UIManager>.Instance.UpdateTotalDPS(0d);

        CheckOfflineGold();

        CheckDailyDungeon();

        CheckMonsterGoldBoost();
        
		CheckEvmevanCrabOfferButton();

        CheckGift();

        // A dungeon reward that was earned but left unpaid when the game was closed is paid here,
        // then cleared so it cannot be paid twice.
        if (PlayerSystem.Instance.UncollectedDailyDungeonReward != null)
        {
            MonoSingleton<DailyDungeonManager>.Instance.GiveReward(PlayerSystem.Instance.UncollectedDailyDungeonReward);
            PlayerSystem.Instance.SyncDisplayedGems();
            PlayerSystem.Instance.UncollectedDailyDungeonReward = null;
        }

        MonoSingleton<PowerUpManager>.Instance.CheckAllSkillActive();

        AutoSaveGameEnabled = true;
        SaveGameSystem.Instance.IsSaveEnabled = true;

        FairyManager.Instance.StartGame();
        CreatureSpawnManager.Instance.StartGame();
        CoinManager.Instance.StartGame();
        MonoSingleton<BackgroundManager>.Instance.StartGame();

        UIManager.Instance.RefreshAllUI();

        // The ruler starts one step behind progress; the MoveToNextMonster(1) queued above also
        // asks UIManager to move it by one step.
        UIManager.Instance.progressRuler.SetProgress(PlayerSystem.Instance.Progress - 1);

        TutorialManager.Instance.StartGameCheck();

        // CheckOfflineGold returns early until server time is synced, so a sync re-runs it. A
        // purchase restore refreshes the offer button.
        TimeManager.Instance.OnServerTimeSynced += ServerTimeSyncedHandler;

        ShopManager.Instance.OnPurchasesRestored += ShopManagerPurchasesRestoredHandler;
    }

    public void CheckGift()
    {
        MonoSingleton<CloudSaveManager>.Instance.GetUserGifts(CheckGiftCallback);
    }

    /// <summary>
    /// Deserialises the gift list and sums the amounts of Pearl gifts only; for example, Pearl 5,
    /// Pearl 10 and one gift of another type give 15 gems. The total is added, the game is saved
    /// with cloud upload, and the popup shows the total and message type, even when the total is
    /// zero.
    /// </summary>
    private void CheckGiftCallback(string giftData, int messageType)
    {
        UserGiftData[] gifts = JsonConvert.DeserializeObject<UserGiftData[]>(giftData);
        int giftValue = 0;
        for (int i = 0; i < gifts.Length; i++)
        {
            if (gifts[i].type == UserGiftData.GiftType.Pearl)
            {
                giftValue += gifts[i].amount;
            }
        }
        
        PlayerSystem.Instance.AddGems(giftValue);
        SaveGame(true);

        GiftPopUp giftPopUp = MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.GIFT) as GiftPopUp;
        giftPopUp.SetGift(giftValue, messageType);
        giftPopUp.ShowPopUp();
    }

    /// <summary>
    /// Autosave timer with cloud upload. With the default interval, a save at 100 s triggers the
    /// next one once Time.time passes 160 s.
    /// </summary>
    private void Update()
    {
        if (AutoSaveGameEnabled && Time.time - saveGameIntervalMinutes * 60f > SaveGameSystem.Instance.LastSaveLoadTime)
        {
            SaveGame();
        }
    }

    /// <summary>
    /// Just before each save, adds the seconds since the last save or load to the accumulated play
    /// time statistic.
    /// </summary>
    private void BeforeGameSavedHandler()
    {
        float seconds = Time.time - SaveGameSystem.Instance.LastSaveLoadTime;
        StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPlayTime, seconds);
    }

    /// <summary>
    /// A change in progress can make the daily dungeon, the gold boost or the offer drop available,
    /// so all three are rechecked.
    /// </summary>
    private void PlayerProgressUpdatedHandler()
    {
        CheckDailyDungeon();
        CheckMonsterGoldBoost();
        CheckEvmevanCrabOfferButtonDrop();
    }

    /// <summary>
    /// Bosses and mini-bosses show the leave button, the obstacle and the timer; daily bosses show
    /// only the timer; other types hide the timer. In provoke mode the obstacle also appears for
    /// the scripted monster.
    /// </summary>
    private void MonsterSpawned(Monster monster)
    {
        switch (monster.type)
        {
            case Monster.Type.MiniBoss:
            case Monster.Type.Boss:
                UIManager.Instance.ShowLeaveBossButton();
                UIManager.Instance.ShowBossObstacle(progressTweenDuration);
                UIManager.Instance.ToggleMonsterTimerUI(true);
                break;
            case Monster.Type.DailyBoss:
                UIManager.Instance.ToggleMonsterTimerUI(true);
                break;
            default:
                UIManager.Instance.ToggleMonsterTimerUI(false);
                break;
        }

        if (CurrentGameMode == GameMode.Special_MonsterProvoke)
        {
            UIManager.Instance.ShowBossObstacle(progressTweenDuration);
        }
    }

    /// <summary>
    /// Handles every death in one place. It pays gold, counts statistics, advances progress in
    /// Normal mode, ends a won dungeon, clears boss UI, moves the spawn point, and then either
    /// continues the charge run or plays the death explosion and moves on. progress stays 0 outside
    /// Normal, so those deaths move neither the camera nor the spawn point.
    /// </summary>
    private void MonsterDied(Monster monster)
    {
        int progress = 0;

        if (monster.goldAmount > 0d)
        {
            // In Normal and Stuck, gold is added at once with a coin burst sized by type: 10
            // coins, 15, 50, or 3 to 5 for the rest, since an int Range excludes its maximum.
            // Other modes play only a particle burst, mapped from the monster's screen position
            // into UI camera space, and add no gold here.
            if (CurrentGameMode == GameMode.Normal || CurrentGameMode == GameMode.Stuck)
            {
                PlayerSystem.Instance.AddGold(monster.goldAmount);
                if (monster.type == Monster.Type.MiniBoss)
                {
                    CoinManager.Instance.CreateCoinExplosion(monster.goldAmount, 10);
                } else if (monster.type == Monster.Type.Boss)
                {
                    CoinManager.Instance.CreateCoinExplosion(monster.goldAmount, 15);
                } else if (monster.type== Monster.Type.Golden)
                {
                    CoinManager.Instance.CreateCoinExplosion(monster.goldAmount, 50);
                } else
                {
                    CoinManager.Instance.CreateCoinExplosion(monster.goldAmount, UnityEngine.Random.Range(3, 6));
                }
            }
            else
            {
                Vector3 coinStartPosition = gameCamera.WorldToScreenPoint(monster.GetBodyPosition());
                coinStartPosition = MonoSingleton<UIManager>.Instance.uiCamera.ScreenToWorldPoint(coinStartPosition);
                CoinManager.Instance.CreateCoinParticleExplosion(monster.goldAmount, 10, coinStartPosition, 3500f, 0f);
            }
        }

        switch (monster.type)
        {
            case Monster.Type.MiniBoss:
            case Monster.Type.Boss:
            case Monster.Type.DailyBoss:
                StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedBossKills);
                break;
            case Monster.Type.Golden:
                StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGoldenMonstersKilled);
                break;
            case Monster.Type.Normal:
                StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills);
                break;
        }

        if (CurrentGameMode == GameMode.Normal)
        {
            // Checked before progress rises, so the next area loads on the kill made at a multiple
            // of 50, such as progress 100.
            if (PlayerSystem.Instance.Progress % 50 == 0)
            {
                AreaSettingManager.Instance.LoadNextArea();
            }

            // The step is 2 when progress within the current ten is even and below twice
            // ProgressDistanceReduced. With ProgressDistanceReduced at 2: at 12, 2 < 4 and even,
            // so step 2; at 18, 8 is not below 4, so step 1; at 13, odd, so step 1. With 0 the
            // step is always 1.
            if (((PlayerSystem.Instance.Progress) % 10) < GlobalStatSystem.Instance.ProgressDistanceReduced * 2 && (PlayerSystem.Instance.Progress) % 2 == 0)
            {
                progress = 2;
            }
            else
            {
                progress = 1;
            }
            
            PlayerSystem.Instance.IncreaseProgress(progress);

            // Progress minus the step is the value before this kill, so this fires when leaving a
            // multiple of 10, as in 30 to 31. Cloud upload happens at most once per 60 seconds;
            // other milestone saves stay local.
            if (((PlayerSystem.Instance.Progress - progress) % 10) == 0)
            {
                if (Time.time - 60f > previousBossCloudSaveTime)
                {
                    SaveGame(true);
                    previousBossCloudSaveTime = Time.time;
                }
                else
                {
                    SaveGame(false);
                }
            }

            // Reaching exactly 20 with no prestige switches to provoke mode, so the following
            // MoveToNextMonster spawns the scripted monster.
            if (PlayerSystem.Instance.PrestigeCount == 0 && PlayerSystem.Instance.Progress == 20)
            {
                CurrentGameMode = GameMode.Special_MonsterProvoke;
            }
        }
        else if (CurrentGameMode == GameMode.Special_DailyDungeon && monster.type == Monster.Type.DailyBoss)
        {
            // A daily boss kill restores the previous mode and records the clear. The reward is
            // stored as uncollected and saved, so StartGameInternal pays it on a later start if it
            // is still set. progress stays 0, so nothing advances.
            CurrentGameMode = previousGameMode;
            PlayerSystem.Instance.ClearedDailyDungeon();
            PlayerSystem.Instance.UncollectedDailyDungeonReward = 
                MonoSingleton<DailyDungeonManager>.Instance.GetReward(PlayerSystem.Instance.DailyDungeonConsecutiveDays);
            SaveGame();
            UIManager.Instance.ShowDailyDungeonRewardsPopUp();
            progress = 0;
        }

        // A boss death clears the saved boss and its UI. A daily boss death hides the
        // leave-dungeon button and, when the restored mode is Stuck, shows the fight button again.
        switch (monster.type)
        {
            case Monster.Type.MiniBoss:
            case Monster.Type.Boss:
                UIManager.Instance.HideBossObstacle();
                UIManager.Instance.HideLeaveBossButton();
                MonsterSystem.Instance.ClearSavedMonster();
                break;
            case Monster.Type.DailyBoss:
                UIManager.Instance.HideLeaveDungeonButton();
                if (CurrentGameMode == GameMode.Stuck)
                {
                    UIManager.Instance.ShowFightBossButton();
                }
                break;
        }

        // The spawn point follows the step; for example, a double step moves it 400 units.
        if (CurrentGameMode == GameMode.Normal || CurrentGameMode == GameMode.Stuck || CurrentGameMode == GameMode.Special_MonsterProvoke)
        {
            currentMonsterSpawnPosition = currentMonsterSpawnPosition + new Vector3(0f, 200f * progress, 0f);
        }

        // Charge run. Kills 1 to 8 each spawn a normal monster 600 units further up per kill (200
        // × count × 3), worth triple normal gold; the first kill also clears boss UI and the saved
        // boss. Kill 9 advances the spawn point by 5800 units (29 steps) and spawns a boss worth
        // 16 times normal gold. Kill 10 adds one more step, 30 in all, returns to Normal and moves
        // on after the explosion. Tiles are rechecked after every kill.
        if (CurrentGameMode == GameMode.Special_Charge)
        {
            DoMonsterExplosion(monster);
            chargeMonsterKillCount++;
            Monster activeMonster;
            if (chargeMonsterKillCount <= 8)
            {
                if (chargeMonsterKillCount == 1)
                {
                    UIManager.Instance.HideBossObstacle();
                    UIManager.Instance.HideLeaveBossButton();
                    UIManager.Instance.HideFightBossButton();
                    MonsterSystem.Instance.ClearSavedMonster();
                }

                activeMonster = MonsterSystem.Instance.SpawnMonster(
                        currentMonsterSpawnPosition + new Vector3(0f, 200f * chargeMonsterKillCount * 3f, 0f), Monster.Type.Normal);
                activeMonster.goldAmount = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress),
                        Monster.Type.Normal) * 3d;
                activeMonster.CurrentMovementState = Monster.MovementState.Entering;
                UIManager.Instance.UpdateMonsterHealthUI(activeMonster);

                UIManager.Instance.ToggleMonsterTimerUI(false);
            }
            else if (chargeMonsterKillCount == 9)
            {
                currentMonsterSpawnPosition = currentMonsterSpawnPosition + new Vector3(0f, 200f * 29f, 0f);
                activeMonster = MonsterSystem.Instance.SpawnMonster(
                        currentMonsterSpawnPosition, Monster.Type.Boss);
                activeMonster.goldAmount = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress),
                        Monster.Type.Normal) * 16d;
                activeMonster.CurrentMovementState = Monster.MovementState.Entering;
                UIManager.Instance.UpdateMonsterHealthUI(activeMonster);

                UIManager.Instance.ToggleMonsterTimerUI(false);
            }
            else
            {
                currentMonsterSpawnPosition = currentMonsterSpawnPosition + new Vector3(0f, 200f, 0f);
                CurrentGameMode = GameMode.Normal;
                DoMonsterExplosion(monster, () =>
                {
                    MoveToNextMonster(1);
                });
            }

            MonoSingleton<BackgroundManager>.Instance.CheckTiles();
        } else
        {
            // Outside a charge run, the next monster is requested half a second after the death
            // explosion starts.
            DoMonsterExplosion(monster, () =>
            {
                MoveToNextMonster(progress);
            });
        }
    }

    /// <summary>
    /// The monster's position is read now, so the effect plays where the body was even if it moves
    /// afterwards. A given callback runs 0.5 s after the effect starts.
    /// </summary>
    private void DoMonsterExplosion(Monster monster, TweenCallback onFinishedCallback = null)
    {
        Vector3 monsterPosition = monster.GetBodyPosition();
        Sequence explosionSequence = DOTween.Sequence();
        explosionSequence.AppendCallback(() =>
        {
            EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Monster_Death_Explosion, monsterPosition);
            monsterDeathExplosionEffect.transform.position = monsterPosition;
            monsterDeathExplosionEffect.SetActive(true);
        });

        if (onFinishedCallback != null)
        {
            explosionSequence.AppendInterval(0.5f);
            explosionSequence.AppendCallback(() =>
            {
                onFinishedCallback();
            });
        }

        explosionSequence.Play();
    }

    /// <summary>
    /// Routes each step's spawn and camera move through coroutineQueue rather than StartCoroutine.
    /// </summary>
    private void MoveToNextMonster(int progress)
    {
        coroutineQueue.AddCoroutine(MoveToNextMonsterCoroutine(progress));
    }

    /// <summary>
    /// In fighting modes, spawns the next monster bossHeight above the spawn point and tweens it
    /// down by bossHeight, so it settles exactly at currentMonsterSpawnPosition. It then marks the
    /// monster stationary, raises the settled event, and retargets creatures 0.6 s in. Provoke mode
    /// instead spawns a DailyBoss-type monster with 10 health and the fifth tongue attack, and
    /// schedules EndMonsterProvoke 13.5 s after it settles. In every mode, the ruler and camera
    /// then move by the step count, and the coroutine ends when the camera tween finishes.
    /// </summary>
    private IEnumerator MoveToNextMonsterCoroutine(int progress)
    {
        if (CurrentGameMode == GameMode.Normal || CurrentGameMode == GameMode.Stuck || CurrentGameMode == GameMode.Special_MonsterProvoke ||
            CurrentGameMode == GameMode.Special_Charge)
        {
            Monster activeMonster;
            if (CurrentGameMode == GameMode.Special_MonsterProvoke)
            {
                activeMonster = MonsterSystem.Instance.SpawnNextMonster(currentMonsterSpawnPosition + new Vector3(0f, bossHeight, 0f), Monster.Type.DailyBoss, 
                        tongueAnimation: tongue.GetComponent<Animation>()["TongueAttack5"], customHealth: 10);
            }
            else
            {
                activeMonster = MonsterSystem.Instance.SpawnNextMonster(currentMonsterSpawnPosition + new Vector3(0f, bossHeight, 0f));
            }

            if (activeMonster != null)
            {
                activeMonster.CurrentMovementState = Monster.MovementState.Entering;
                MonsterSystem.Instance.ActiveMonster.transform.DOMoveY(-bossHeight, progressTweenDuration)
                    .SetRelative()
                    .SetEase(Ease.InOutSine)
                    .OnComplete(() =>
                    {
                        activeMonster.CurrentMovementState = Monster.MovementState.Stationary;
                        MonsterSystem.Instance.TriggerMonsterSettled(activeMonster);
                        if (CurrentGameMode == GameMode.Special_MonsterProvoke)
                        {
                            Invoke("EndMonsterProvoke", 13.5f);
                        }
                    });

                DOTween.Sequence()
                    .AppendInterval(0.6f)
                    .AppendCallback(() =>
                    {
                        CreatureSpawnManager.Instance.RetargetAllToActiveMonster();
                    });
            }
        }

        MonoSingleton<UIManager>.Instance.MoveProgressRuler(progress, progressTweenDuration);

        yield return gameCameraContainerTransform.DOMoveY(distancePerProgress * progress, progressTweenDuration)
            .SetRelative()
            .SetEase(Ease.InOutSine).WaitForCompletion();
    }

    /// <summary>
    /// While another shake is playing, a new one runs only with strictly higher priority, and the
    /// running shake is completed first; equal priority is ignored. The shake moves the camera
    /// along x only, by the given strength.
    /// </summary>
    public void ShakeCamera(float duration = 0.2f, float strength = 15f, int vibrato = 20, float randomness = 40f, int priority = 0)
    {
        bool performShake = true;

        if (cameraShakeTween != null)
        {
            if (cameraShakeTween.IsPlaying())
            {
                if (priority > previousCameraShakePriority)
                {
                    cameraShakeTween.Complete();
                    performShake = true;
                } else
                {
                    performShake = false;
                }
            } else
            {
                performShake = true;
            }
        } else
        {
            performShake = true;
        }

        if (performShake)
        {
            cameraShakeTween = gameCamera.DOShakePosition(duration, new Vector3(strength, 0f, 0f), vibrato, randomness);
            previousCameraShakePriority = priority;
        }
    }

    /// <summary>
    /// On pause, cloud saving is switched off, a local save is made if autosave is on, and the time
    /// is noted. On resume after more than 120 s, offline gold and the dungeon are rechecked, and
    /// two seconds later cloud data is compared with the last save. Success re-enables cloud
    /// saving, a restart result shows the restart popup, and anything else leaves it off. A shorter
    /// absence just restores the earlier flag.
    /// </summary>
    private void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            wasCloudSaveEnabled = CloudSaveManager.Instance.IsCloudSaveEnabled;
            CloudSaveManager.Instance.IsCloudSaveEnabled = false;
            if (AutoSaveGameEnabled)
            {
                SaveGame(false);
            }
            applicationPauseTime = DateTime.UtcNow;
        }
        else if (applicationPauseTime != null)
        {
            if (DateTime.UtcNow.Subtract((DateTime) applicationPauseTime).TotalSeconds > 120f)
            {
                // Clearing the flag lets CheckOfflineGold run again, since it returns early once
                // checked.
                PlayerSystem.Instance.IsOfflineGoldChecked = false;
                CheckOfflineGold();
                CheckDailyDungeon();
                DOTween.Sequence().InsertCallback(2f,() =>
                {
                    CloudSaveManager.Instance.CheckCloudData(SaveGameSystem.Instance.LastSaveGameData, (result) => 
                    {
                        switch (result)
                        {
                            case CloudResult.SUCCESS:
                                CloudSaveManager.Instance.IsCloudSaveEnabled = true;
                                break;
                            case CloudResult.REQUIRE_RESTART:
                                CloudSaveManager.Instance.IsCloudSaveEnabled = false;
                                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.RESTART);
                                break;
                            default:
                                CloudSaveManager.Instance.IsCloudSaveEnabled = false;
                                break;
                        }
                    });
                });
            }
            else
            {
                CloudSaveManager.Instance.IsCloudSaveEnabled = wasCloudSaveEnabled;
            }
        }
    }

    /// <summary>
    /// Runs only with synced server time, and only while the checked flag is false. An absence of
    /// more than 120 s since the last login earns gold from progress, auto creature DPS and
    /// duration, added to any uncollected amount and rounded; profits under 1 are dropped. If time
    /// is not synced the flag stays false, so ServerTimeSyncedHandler can retry.
    /// </summary>
    public void CheckOfflineGold()
    {
        if (!TimeManager.Instance.IsServerTimeSync || PlayerSystem.Instance.IsOfflineGoldChecked)
            return;
  
        double offlineDuration = TimeManager.Instance.ServerUtcTime.Subtract(PlayerSystem.Instance.LastLoginDate).TotalSeconds;

        if (offlineDuration > 120f)
        {
            double offlineProfit = FormulaCalculations.CalculateOfflineGold(PlayerSystem.Instance.Progress, AutoCreatureSystem.Instance.TotalAutoCreatureDPS, offlineDuration);
           
            if (offlineProfit >= 1d)
            {
                PlayerSystem.Instance.UncollectedOfflineGold = Math.Round(PlayerSystem.Instance.UncollectedOfflineGold + offlineProfit);
            }
        }

        PlayerSystem.Instance.IsOfflineGoldChecked = true;

        if (PlayerSystem.Instance.UncollectedOfflineGold >= 1d)
        {
            UIManager.Instance.ShowOfflineGoldButton();
        }
        else
        {
            UIManager.Instance.HideOfflineGoldButton(false);
        }
    }

    /// <summary>
    /// Shows the effect with the amount before it is zeroed, then pays it, clears it and hides the
    /// button.
    /// </summary>
    public void CollectOfflineGold()
    {
        UIManager.Instance.ShowOfflineGoldEffect(PlayerSystem.Instance.UncollectedOfflineGold);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLLECT_QUEEN_GOLD);
        PlayerSystem.Instance.AddGold(PlayerSystem.Instance.UncollectedOfflineGold);
        PlayerSystem.Instance.UncollectedOfflineGold = 0d;
        UIManager.Instance.HideOfflineGoldButton();
    }

    /// <summary>
    /// Leaves the button alone during a dungeon fight.
    /// </summary>
    public void CheckDailyDungeon()
    {
        if (CurrentGameMode == GameMode.Special_DailyDungeon)
            return;

        if (PlayerSystem.Instance.IsDailyDungeonAvailable)
        {
            PlayerSystem.Instance.CheckDailyDungeonBossLevel();
            UIManager.Instance.ShowDailyDungeonButton(true);
        }
        else
        {
            UIManager.Instance.HideDailyDungeonButton(false);
        }
    }

    /// <summary>
    /// Does nothing until StartGameInternal enables saving. Otherwise it saves locally and, by
    /// default, uploads the returned data under the player's cloud save id and name.
    /// </summary>
    public void SaveGame(bool withCloudSave = true)
    {
        if (!SaveGameSystem.Instance.IsSaveEnabled)
            return;

        string data = SaveGameSystem.Instance.SaveGame();
        if (withCloudSave)
        {
            CloudSaveManager.Instance.UploadToCloud(PlayerSystem.Instance.CloudSaveId, data, PlayerSystem.Instance.Name);
        }
    }

    /// <summary>
    /// Retreating from a boss or mini-boss is allowed only in Normal mode; from a daily boss it
    /// leaves the dungeon instead.
    /// </summary>
    public void LeaveBoss()
    {
        if (MonsterSystem.Instance.ActiveMonster.type == Monster.Type.Boss || MonsterSystem.Instance.ActiveMonster.type == Monster.Type.MiniBoss)
        {
            if (CurrentGameMode == GameMode.Normal)
            {
                StartCoroutine(LeaveBossCoroutine(true));
            }
        } else if (MonsterSystem.Instance.ActiveMonster.type == Monster.Type.DailyBoss)
        {
            LeaveDailyDungeon();
        }
    }

    /// <summary>
    /// Sets Stuck and, when asked, saves the current boss in MonsterSystem. It retreats the boss to
    /// bossHeight above the spawn point in a third of the tween duration, swaps the buttons, and
    /// brings in the monster MonsterSystem picks next over the remaining two thirds.
    /// </summary>
    private IEnumerator LeaveBossCoroutine(bool isSaveMonster)
    {
        CurrentGameMode = GameMode.Stuck;
        if (isSaveMonster)
        {
            MonsterSystem.Instance.SaveCurrentMonster();
        }
        
        yield return StartCoroutine(MonsterSystem.Instance.RetreatActiveMonsterCoroutine(currentMonsterSpawnPosition.y + bossHeight, progressTweenDuration / 3f));

        UIManager.Instance.ShowFightBossButton(false);
        UIManager.Instance.HideLeaveBossButton(false);

        Monster activeMonster = MonsterSystem.Instance.SpawnNextMonster(currentMonsterSpawnPosition + new Vector3(0f, bossHeight, 0f));
        activeMonster.CurrentMovementState = Monster.MovementState.Entering;

        activeMonster.transform.DOMoveY(-bossHeight, progressTweenDuration * 2f / 3f)
            .SetRelative()
            .SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                activeMonster.CurrentMovementState = Monster.MovementState.Stationary;
                MonsterSystem.Instance.TriggerMonsterSettled(activeMonster);
            });

        DOTween.Sequence()
            .AppendInterval(0.6f)
            .AppendCallback(() =>
            {
                CreatureSpawnManager.Instance.RetargetAllToActiveMonster();
            });

        if (OnLeaveBoss != null)
        {
            OnLeaveBoss();
        }
    }

    /// <summary>
    /// Acts only when Stuck.
    /// </summary>
    public void FightBoss()
    {
        if (CurrentGameMode == GameMode.Stuck)
        {
            StartCoroutine(FightBossCoroutine());
        }
    }

    /// <summary>
    /// Sets Normal before the retreat. It then brings in the monster MonsterSystem picks next with
    /// the same one-third and two-thirds timing, and swaps the fight button for the leave button.
    /// </summary>
    private IEnumerator FightBossCoroutine()
    {
        CurrentGameMode = GameMode.Normal;

        yield return StartCoroutine(MonsterSystem.Instance.RetreatActiveMonsterCoroutine(currentMonsterSpawnPosition.y + bossHeight, progressTweenDuration / 3f));

        UIManager.Instance.HideFightBossButton(false);
        UIManager.Instance.ShowLeaveBossButton(false);

        Monster activeMonster = MonsterSystem.Instance.SpawnNextMonster(currentMonsterSpawnPosition + new Vector3(0f, bossHeight, 0f));
        if (activeMonster != null)
        {
            activeMonster.CurrentMovementState = Monster.MovementState.Entering;
            activeMonster.transform.DOMoveY(-bossHeight, progressTweenDuration * 2f / 3f)
                .SetRelative()
                .SetEase(Ease.InOutSine)
                .OnComplete(() =>
                {
                    activeMonster.CurrentMovementState = Monster.MovementState.Stationary;
                    MonsterSystem.Instance.TriggerMonsterSettled(activeMonster);
                });

            DOTween.Sequence()
                .AppendInterval(0.6f)
                .AppendCallback(() =>
                {
                    CreatureSpawnManager.Instance.RetargetAllToActiveMonster();
                });
        }

        if (OnFightBoss != null)
        {
            OnFightBoss();
        }
    }

    public void SwapGoldenMonster()
    {
        StartCoroutine(SwapGoldenMonsterCoroutine());
    }
 
    /// <summary>
    /// Replaces only a Normal monster: it retreats, and a Golden one enters at the same spot. Any
    /// other type is left as it is.
    /// </summary>
    private IEnumerator SwapGoldenMonsterCoroutine()
    {
        if (MonsterSystem.Instance.ActiveMonster.type == Monster.Type.Normal)
        {
            yield return StartCoroutine(MonsterSystem.Instance.RetreatActiveMonsterCoroutine(currentMonsterSpawnPosition.y + bossHeight, progressTweenDuration / 3f));

            Monster activeMonster = MonsterSystem.Instance.SpawnNextMonster(currentMonsterSpawnPosition + new Vector3(0f, bossHeight, 0f), Monster.Type.Golden);
            activeMonster.CurrentMovementState = Monster.MovementState.Entering;
            activeMonster.transform.DOMoveY(-bossHeight, progressTweenDuration * 2f / 3f)
                .SetRelative()
                .SetEase(Ease.InOutSine)
                .OnComplete(() =>
                {
                    activeMonster.CurrentMovementState = Monster.MovementState.Stationary;
                    MonsterSystem.Instance.TriggerMonsterSettled(activeMonster);
                });

            DOTween.Sequence()
                .AppendInterval(0.6f)
                .AppendCallback(() =>
                {
                    CreatureSpawnManager.Instance.RetargetAllToActiveMonster();
                });
        } else
        {
            yield break;
        }
    }

    /// <summary>
    /// Ignored while already in the dungeon.
    /// </summary>
    public void FightDailyDungeon()
    {
        if (CurrentGameMode != GameMode.Special_DailyDungeon)
        {
            StartCoroutine(FightDailyDungeonCoroutine());
        }
    }

    /// <summary>
    /// Stores the current mode so the dungeon can return to it, and hides the boss and dungeon
    /// buttons. It then retreats the current monster and brings in a daily boss, with a roar effect
    /// and sound at the spawn point.
    /// </summary>
    private IEnumerator FightDailyDungeonCoroutine()
    {
        previousGameMode = CurrentGameMode;
        CurrentGameMode = GameMode.Special_DailyDungeon;
        UIManager.Instance.HideDailyDungeonButton();
        UIManager.Instance.HideFightBossButton();
        UIManager.Instance.HideLeaveBossButton();

        yield return StartCoroutine(MonsterSystem.Instance.RetreatActiveMonsterCoroutine(currentMonsterSpawnPosition.y + 
                bossHeight, progressTweenDuration / 3f));

        UIManager.Instance.ShowLeaveDungeonButton();

        Monster activeMonster = MonsterSystem.Instance.SpawnNextMonster(currentMonsterSpawnPosition + new Vector3(0f, bossHeight, 0f), 
                Monster.Type.DailyBoss);

        activeMonster.CurrentMovementState = Monster.MovementState.Entering;
        activeMonster.transform.DOMoveY(-bossHeight, progressTweenDuration * 2f / 3f)
            .SetRelative()
            .SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                activeMonster.CurrentMovementState = Monster.MovementState.Stationary;
                MonsterSystem.Instance.TriggerMonsterSettled(activeMonster);
            });

        DOTween.Sequence()
            .AppendInterval(0.6f)
            .AppendCallback(() =>
            {
                CreatureSpawnManager.Instance.RetargetAllToActiveMonster();
            });

        EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Monster_Roar, currentMonsterSpawnPosition);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.DAILY_BOSS_ROAR);
    }

    /// <summary>
    /// Acts only while a daily boss is active in dungeon mode.
    /// </summary>
    public void LeaveDailyDungeon()
    {
        if (MonsterSystem.Instance.ActiveMonster.type == Monster.Type.DailyBoss && CurrentGameMode == GameMode.Special_DailyDungeon)
        {
            StartCoroutine(LeaveDailyDungeonCoroutine());
        }
    }

    /// <summary>
    /// Restores the stored mode and its buttons before the retreat, then brings in the next
    /// monster. The leave-boss button comes back only when that monster is a boss or mini-boss.
    /// </summary>
    private IEnumerator LeaveDailyDungeonCoroutine()
    {
        CurrentGameMode = previousGameMode;
        
        UIManager.Instance.ShowDailyDungeonButton();
        UIManager.Instance.HideLeaveDungeonButton();
        if (CurrentGameMode == GameMode.Stuck)
        {
            UIManager.Instance.ShowFightBossButton();
        }

        yield return StartCoroutine(MonsterSystem.Instance.RetreatActiveMonsterCoroutine(currentMonsterSpawnPosition.y + bossHeight, 
                progressTweenDuration / 3f));

        Monster activeMonster = MonsterSystem.Instance.SpawnNextMonster(currentMonsterSpawnPosition + new Vector3(0f, bossHeight, 0f));

        activeMonster.CurrentMovementState = Monster.MovementState.Entering;

        activeMonster.transform.DOMoveY(-bossHeight, progressTweenDuration * 2f / 3f)
            .SetRelative()
            .SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                activeMonster.CurrentMovementState = Monster.MovementState.Stationary;
                MonsterSystem.Instance.TriggerMonsterSettled(activeMonster);
            });

        DOTween.Sequence()
            .AppendInterval(0.6f)
            .AppendCallback(() =>
            {
                CreatureSpawnManager.Instance.RetargetAllToActiveMonster();
            });

        if (activeMonster.type == Monster.Type.MiniBoss || activeMonster.type == Monster.Type.Boss)
        {
            UIManager.Instance.ShowLeaveBossButton();
        }
        
    }

    /// <summary>
    /// Builds one DOTween timeline. With isReset: effect and relic burst, 6.5 s, white fade-in,
    /// Prestige mode with drops cleared, 0.3 s, count increased, creatures killed, PrestigeReset,
    /// relics added and saved, 2.5 s, particles sent to the icon, 0.2 s, fade-out, first monster
    /// placed again. Without reset, the fade and reset are skipped, cooldowns reset after 0.5 s,
    /// and particles fly 0.5 s later. Both end by re-enabling auto spawns and input and clearing
    /// the guard.
    /// </summary>
    public void Prestige(bool isReset = true)
    {
        if (isPrestigeProcess)
            return;

        isPrestigeProcess = true;

        // The relic total is computed once, from levels and progress before any reset, and is used
        // for both the particles and AddRelics.
        int relicsAmount = FormulaCalculations.CalculateTotalRelicsAmount(AutoCreatureSystem.Instance.GetTotalLevels(), PlayerSystem.Instance.Progress);
        List<ExplosionParticle> relicExplosionParticles = new List<ExplosionParticle>();

        Sequence prestigeSequence = DOTween.Sequence();

        prestigeSequence.AppendCallback(() =>
        {
            UIManager.Instance.ShowBlackOverlay();
            PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.PRESTIGE);
            UIManager.Instance.HideMenu();
            CreatureSpawnManager.Instance.DisableAllAutoSpawns();
            InputManager.Instance.enabled = false;

            EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Prestige, onCompleteHandler: () =>
            {
                ObjectPool pool = ObjectPoolManager.Instance.GetPool("PrestigeRelicEffect");
                // Spreads the relics over at most 20 particles, with one extra for each of the
                // first ones. For example, 47 relics give 20 particles: 47 / 20 is 2 remainder 7,
                // so 7 particles carry 3 and 13 carry 2, and 21 + 26 = 47. With 5 relics there are
                // 5 particles of 1.
                int relicExplosionCount = 20;
                if (relicExplosionCount > relicsAmount)
                {
                    relicExplosionCount = relicsAmount;
                }

                int relicPerExplosion = relicsAmount / relicExplosionCount;
                int remainder = relicsAmount % relicExplosionCount;

                Vector3 position = MonoSingleton<EffectsManager>.Instance.prestigeEffect.transform.position;
                // The particles start at the prestige effect's position with z reduced by 0.5.
                position.z = position.z - 0.5f;

                for (int i = 0; i < relicExplosionCount; i++)
                {
                    GameObject relicParticleObject = pool.RequestObject();

                    RelicParticle relicParticleScript = relicParticleObject.GetComponent<RelicParticle>();
                    relicParticleScript.amount = relicPerExplosion;
                    if (i < remainder)
                    {
                        relicParticleScript.amount++;
                    }

                    // Each particle pays its amount into the displayed relics when it reaches its
                    // target. The handler unsubscribes itself, so a reused pooled object does not
                    // pay twice.
                    relicParticleScript.explosionParticle.OnTargetReached += RelicParticleTargetReached;

                    relicParticleScript.explosionParticle.transform.position = position;
                    relicParticleScript.explosionParticle.transform.rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.forward);
                    relicExplosionParticles.Add(relicParticleScript.explosionParticle);

                    Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.forward);
                    Vector3 direction = (rotation * Vector3.up);
                    // Each particle flies out in a random direction at a random speed between 1000
                    // and 2500.
                    relicParticleScript.explosionParticle.SetExplosion(direction, UnityEngine.Random.Range(1000f, 2500f));

                    relicParticleObject.SetActive(true);
                }
            });
        })
        .AppendInterval(6.5f);

        if (isReset)
        {
            // The fade-in tween is appended, so the mode switch after it waits for the fade to
            // finish.
            prestigeSequence.Append(UIManager.Instance.FadeInWhiteOverlay(0.5f))
            .AppendCallback(() =>
            {
                CurrentGameMode = GameMode.Prestige;
                DropsManager.Instance.KillAllActive();
                CoinManager.Instance.ClearPooledGold();
            });
        }

        prestigeSequence.AppendInterval(0.3f)
        .AppendCallback(() =>
        {
            // The prestige count rises before the reset; relics are added and the game is saved
            // after it.
            PlayerSystem.Instance.IncreasePrestigeCount();
            UIManager.Instance.UpdatePrestigeText(PlayerSystem.Instance.PrestigeCount);
            if (isReset)
            {
                CreatureSpawnManager.Instance.KillAllActive();
                CurrentGameMode = GameMode.Normal;
                PrestigeReset();
            }
            PlayerSystem.Instance.AddRelics(relicsAmount);
            StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedRelicsCollected, relicsAmount);
            SaveGame();
            if (isReset)
            {
                UIManager.Instance.HideBlackOverlay();
            }
            else
            {
                UIManager.Instance.FadeOutBlackOverlay(0.5f);
            }
        });

        if (isReset)
        {
            prestigeSequence.AppendInterval(2.5f)
            .AppendCallback(() =>
            {
                // The particles stay in relicExplosionParticles from the burst until here, when
                // they are sent to the relic icon and the list is cleared.
                for (int i = 0; i < relicExplosionParticles.Count; i++)
                {
                    relicExplosionParticles[i].SetTarget(CoinManager.Instance.relicIcon);
                }
                relicExplosionParticles.Clear();

                UIManager.Instance.HideOfflineGoldButton(false);
            }).AppendInterval(0.2f).Append(UIManager.Instance.FadeOutWhiteOverlay(0.5f));
        }
        else
        {
            prestigeSequence.AppendInterval(0.5f)
                .AppendCallback(() =>
                {
                    for(int i=0; i < PowerUpManager.Instance.powerUps.Length; i ++)
                    {
                        PowerUpManager.Instance.powerUps[i].ResetCooldown();
                    }
                })
                .AppendInterval(0.5f)
                .AppendCallback(() =>
                {
                    for (int i = 0; i < relicExplosionParticles.Count; i++)
                    {
                        relicExplosionParticles[i].SetTarget(CoinManager.Instance.relicIcon);
                    }
                    relicExplosionParticles.Clear();
                }).AppendInterval(0.2f);
        }

        prestigeSequence.AppendCallback(() =>
        {
            if (isReset)
            {
                // After a reset, the spawn point and the first monster are placed as at game
                // start.
                currentMonsterSpawnPosition = bossSpawnPosition.position + new Vector3(0f, 200f, 0f);
                MoveToNextMonster(1);
            }
            CreatureSpawnManager.Instance.EnableAllAutoSpawns();
            InputManager.Instance.enabled = true;
            isPrestigeProcess = false;
        });
    }

    /// <summary>
    /// Unsubscribes itself, credits the particle's relic amount to the displayed count, and
    /// deactivates it.
    /// </summary>
    private void RelicParticleTargetReached(ExplosionParticle particle)
    {
        particle.OnTargetReached -= RelicParticleTargetReached;
        PlayerSystem.Instance.AddDisplayedRelics(particle.GetComponent<RelicParticle>().amount);
        particle.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets every gameplay system and returns the camera container to the origin, keeping its z.
    /// It reloads area settings for the new progress, preloading a different area 50 steps ahead as
    /// StartLoad does, and sets the ruler one step behind progress.
    /// </summary>
    public void PrestigeReset()
    {
        PlayerSystem.Instance.PrestigeReset();
        GlobalStatSystem.Instance.PrestigeReset();
        PlayerCreatureSystem.Instance.PrestigeReset();
        AutoCreatureSystem.Instance.PrestigeReset();
        SpecialCreatureSystem.Instance.PrestigeReset();
        MonoSingleton<PowerUpManager>.Instance.PrestigeReset();
        MonoSingleton<ArtifactManager>.Instance.PrestigeReset();
        MonoSingleton<EvolutionManager>.Instance.PrestigeReset();

        gameCameraContainerTransform.position = new Vector3(0f, 0f, gameCameraContainerTransform.position.z);
        MonsterSystem.Instance.PrestigeReset();
        UIManager.Instance.PrestigeReset();
        MonoSingleton<BackgroundManager>.Instance.PrestigeReset();
        AreaSetting areaSetting = MonoSingleton<AreaSettingManager>.Instance.GetAreaSettingByProgress(PlayerSystem.Instance.Progress, true, false);
        AreaSetting preloadAreaSetting;
        do
        {
            preloadAreaSetting = MonoSingleton<AreaSettingManager>.Instance.GetAreaSettingByProgress(PlayerSystem.Instance.Progress + 50, false, false);
        } while (preloadAreaSetting == areaSetting);
        MonoSingleton<AreaSettingManager>.Instance.PrestigeReset();
        MonoSingleton<AreaSettingManager>.Instance.LoadAreaSetting(areaSetting, preloadAreaSetting);

        UIManager.Instance.progressRuler.SetProgress(PlayerSystem.Instance.Progress - 1);
    }

    private void StartDPSCalculation()
    {
        StartCoroutine(StartDPSCalculationCoroutine(2f));
    }

    /// <summary>
    /// Sums the damage reported by OnMonsterDamaged during the window and shows the average; for
    /// example, 300 damage in 2 s shows 150. The handler is removed after the wait, so each window
    /// counts only its own damage.
    /// </summary>
    private IEnumerator StartDPSCalculationCoroutine(float duration)
    {
        double totalDamage = 0d;
        Action<Monster, double> calculateFunction = (Monster m, double damage) => 
        {
            totalDamage += damage; 
        };
        MonsterSystem.Instance.OnMonsterDamaged += calculateFunction;
        yield return new WaitForSeconds(duration);
        MonsterSystem.Instance.OnMonsterDamaged -= calculateFunction;
        MonoSingleton<UIManager>.Instance.UpdateTotalDPS(totalDamage / duration);
    }

    /// <summary>
    /// A server time sync lets the pending offline gold check run.
    /// </summary>
    private void ServerTimeSyncedHandler()
    {
        CheckOfflineGold();
    }

    /// <summary>
    /// The boost button follows the power-up's availability.
    /// </summary>
    public void CheckMonsterGoldBoost()
    {
        if (PowerUpManager.Instance.monsterGoldBoostSpecialPowerUp.IsAvailable)
        {
            UIManager.Instance.ShowMonsterGoldBoostButton(true);
        } else
        {
            UIManager.Instance.HideMonsterGoldBoostButton();
        }
    }

    private void EndMonsterProvoke()
    {
        StartCoroutine(EndMonsterProvokeCoroutine());
    }

    /// <summary>
    /// Scripted end of the provoke fight. Input stops, monsters pause and most UI hides while a
    /// translated tutorial line types over a half-alpha background in 2 s and stays for 5 s. The
    /// text then fades, the obstacle goes and the monster retreats. Progress rises by 1, the mode
    /// returns to Normal and is saved, and the first monster is placed again 200 units above the
    /// boss spawn point.
    /// </summary>
    private IEnumerator EndMonsterProvokeCoroutine()
    {
        InputManager.Instance.enabled = false;

        MonsterSystem.Instance.IsMonsterPaused = true;

        cinematicTextBackground.SetAlpha(0f);
        cinematicText.text = string.Empty;
        cinematicText.SetAlpha(1f);
        cinematicTextBackground.gameObject.SetActive(true);

        UIManager.Instance.ToggleUI(false, 0.5f, false, true, true, true, false);

        yield return cinematicTextBackground.DOToAlpha(0.5f, 0.5f).WaitForCompletion();
        yield return cinematicText.DOText(Language.Get("tutorial_specialprovoke", "Tutorial"), 2f).WaitForCompletion();

        yield return new WaitForSeconds(5f);

        UIManager.Instance.ToggleUI(true);

        cinematicTextBackground.DOToAlpha(0f, 0.5f);
        yield return cinematicText.DOToAlpha(0f, 0.5f).WaitForCompletion();

        UIManager.Instance.HideBossObstacle();

        yield return StartCoroutine(MonsterSystem.Instance.RetreatActiveMonsterCoroutine(currentMonsterSpawnPosition.y + bossHeight, progressTweenDuration / 3f));
        cinematicTextBackground.gameObject.SetActive(false);

        InputManager.Instance.enabled = true;
        MonsterSystem.Instance.IsMonsterPaused = false;
        PlayerSystem.Instance.IncreaseProgress(1);
        CurrentGameMode = GameMode.Normal;
        SaveGame();

        currentMonsterSpawnPosition = bossSpawnPosition.position + new Vector3(0f, 200f, 0f);

        MoveToNextMonster(1);
    }
    /// <summary>
    /// Kills every tween first so no pending callback runs during the scene change, then loads the
    /// scene named "Blank".
    /// </summary>
    public void RestartGame()
    {
        DOTween.KillAll();
        SceneManager.LoadScene("Blank");
    }

    /// <summary>
    /// Starts the charge run. It switches to Special_Charge, locks input, hides UI, stops auto
    /// spawns, adds 30 progress, pays 40 times a normal monster's gold at the new level, saves, and
    /// starts the flight. The flight and camera distances are worked out from progress.
    /// </summary>
    public void Charge()
    {
        CurrentGameMode = GameMode.Special_Charge;

        int progress = 30;

        InputManager.Instance.enabled = false;
        UIManager.Instance.ToggleUI(false, 0.5f, false, true, true, true, false);
        CreatureSpawnManager.Instance.DisableAllAutoSpawns();

        PlayerSystem.Instance.IncreaseProgress(progress);

        double goldAmount = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress), Monster.Type.Normal);
        goldAmount *= 20 * 2;
        PlayerSystem.Instance.AddGold(goldAmount);

        SaveGame();

        StartCoroutine(ChargeCoroutine(progress));
    }

    private IEnumerator ChargeCoroutine(int progress)
    {
        // Waits frame by frame until the active monster is alive before the flight starts.
        while (MonsterSystem.Instance.ActiveMonster.CurrentState != Monster.State.Alive)
        {
            yield return null;
        }

        Sequence chargeSequence = DOTween.Sequence();
        chargeMonsterKillCount = 0;

        // The creature stays active through collisions on the first leg and is disabled after a
        // collision from the second leg on. It is deactivated when the last leg ends in any case.
        GameObject creatureObject = testCreature;
        SpecialCreature creature = creatureObject.GetComponent<SpecialCreature>();
        creature.disableAfterCollision = false;
        creatureObject.SetActive(true);

        TransformExtensions.SetPositionY(creatureObject.transform, gameCameraContainerTransform.position.y - 1000);

        // With progress 30, the first leg climbs 1800 + 23 × 200 = 6400 units in 1 + 23 × 0.2 =
        // 5.6 s, starting 1000 units below the camera container. The second leg climbs 1800 units
        // in 2.5 s.
        chargeSequence.Append(creatureObject.transform.DOMoveY(1800f + (progress - 7) * 200f, 1f + (progress - 7) * 0.2f).SetRelative().SetEase(testCreatureEasing));
        chargeSequence.AppendCallback(() =>
        {
            creature.disableAfterCollision = true;
        });
        chargeSequence.Append(creatureObject.transform.DOMoveY(1800f, 2.5f)
            .SetRelative().SetEase(Ease.InCubic)
            .OnComplete(() =>
            {
                creatureObject.SetActive(false);
            }));

        // From 0.9 s, the camera container climbs (30 − 1) × 200 = 5800 units in 5.8 s, and the
        // ruler moves 29 steps over the same time. The final step comes from MoveToNextMonster(1)
        // after the tenth charge kill.
        chargeSequence.Insert(0.9f, gameCameraContainerTransform.DOMoveY((progress - 1) * 200f, (progress - 1) * 0.2f).SetRelative().SetEase(Ease.InOutSine));
        chargeSequence.InsertCallback(0.9f, () =>
        {
            UIManager.Instance.MoveProgressRuler(progress - 1, (progress - 1) * 0.2f);
        });

        // When the whole sequence ends, the loop sound stops and input, UI and auto spawns come
        // back.
        chargeSequence.OnComplete(() =>
        {
            MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.SPECIAL_CHARGER_CRAB_LOOP);
            InputManager.Instance.enabled = true;
            UIManager.Instance.ToggleUI(true, 0.5f, false, true, true, true, false);
            CreatureSpawnManager.Instance.EnableAllAutoSpawns();
        });

        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SPECIAL_CHARGER_CRAB_ACTIVATE);
        AudioClip soundEffectClip = MonoSingleton<AudioManager>.Instance.GetSoundEffectClip(Audio.SPECIAL_CHARGER_CRAB_ACTIVATE);
        // The loop sound starts when the activation clip ends, timed from the sequence start. It
        // is skipped when no clip is found.
        if (soundEffectClip != null)
        {
            chargeSequence.InsertCallback(soundEffectClip.length, () => 
            {
                MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.SPECIAL_CHARGER_CRAB_LOOP);
            });
        }

        yield return chargeSequence.WaitForCompletion();
    }

    public void TriggerTutorial()
    {
        TutorialManager.Instance.Trigger();
    }

    /// <summary>
    /// The offer button follows the offer's availability.
    /// </summary>
    public void CheckEvmevanCrabOfferButton()
    {
        if (PlayerSystem.Instance.IsEvmevanCrabOfferAvailable)
        {
            UIManager.Instance.ShowEvmevanCrabOfferButton(true);
        }
        else
        {
            UIManager.Instance.HideEvmevanCrabOfferButton(false);
        }
    }

    /// <summary>
    /// The drop animation plays only at exactly progress 351, with no prestige, while the offer is
    /// available.
    /// </summary>
    public void CheckEvmevanCrabOfferButtonDrop()
    {
        if (PlayerSystem.Instance.IsEvmevanCrabOfferAvailable && PlayerSystem.Instance.Progress == 351 &&
                PlayerSystem.Instance.PrestigeCount == 0)
        {
            UIManager.Instance.ShowEvmevanCrabOfferButtonDrop();
        }
    }

    /// <summary>
    /// Restored purchases can change the offer's availability, so the button is rechecked.
    /// </summary>
    private void ShopManagerPurchasesRestoredHandler()
    {
        CheckEvmevanCrabOfferButton();
    }
}
