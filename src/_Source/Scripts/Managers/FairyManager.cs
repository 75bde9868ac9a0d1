/*
 * Spawns collectable fairies on a repeating random timer, picks and grants their weighted random
 * bonuses, and runs a rarer offer fairy that opens a shop offer pop-up. A coroutine decides when
 * to spawn, and SpawnFairy decides which kind to spawn and whether a normal fairy carries an
 * ad-gated premium bonus. Both kinds fly the same mirrored tween path out of pooled objects.
 * Pick-up calls come back into PickUpFairy or PickUpOfferFairy, which draw a valid reward and
 * either grant it or route it through ad or purchase flows. The time of the last offer fairy is
 * the only state saved, and it drives the offer cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using DG.Tweening;
using GameAnalyticsSDK;
using System;

/// <summary>
/// Registers itself with the save system under the key "Fairy" during init, so one instance owns
/// the fairy save slot and its offer timer.
/// </summary>
public class FairyManager : MonoSingleton<FairyManager>, ISaveGameDataHandler
{
 /// <summary>
 /// Chooses which side the flight path starts on; Right keeps the path's x values as written and
 /// Left negates them.
 /// </summary>
 public enum FairyDirection { Left, Right }

 /// <summary>
 /// Holds the spawn intervals, chances, reward amounts and the bonus and offer tables with their
 /// weights, all read at call time.
 /// </summary>
 public FairySettings settings;

 /// <summary>
 /// Each pool is cached on first access through its property, so the pool manager must already have
 /// the named pool when the first fairy spawns.
 /// </summary>
 private ObjectPool _fairyPool;
 private ObjectPool _offerFairyPool;

 /// <summary>
 /// Stores the last bonus drawn at pick-up, so a bonus whose data forbids consecutive appearances
 /// is rejected on the next draw.
 /// </summary>
 [NonSerialized] private Fairy.Bonus previousBonus = Fairy.Bonus.Player_GemSmall;
 /// <summary>
 /// Starts at construction time and is overwritten by loaded save data; the offer cooldown and the
 /// unseen-time limit are both measured from it.
 /// </summary>
 [NonSerialized] private DateTime lastOfferFairyDate = DateTime.Now;

 #region Actions

 /// <summary>
 /// Raised once for every fairy or offer fairy actually launched, so a double spawn raises it
 /// twice.
 /// </summary>
 public event Action OnFairySpawned;

 #endregion
 #region Properties

 private ObjectPool FairyPool {
  get {
   if (_fairyPool == null) {
    _fairyPool = ObjectPoolManager.Instance.GetPool("Fairy");
   }
   return _fairyPool;
  }
 }

 private ObjectPool OfferFairyPool {
  get {
   if (_offerFairyPool == null) {
    _offerFairyPool = ObjectPoolManager.Instance.GetPool("OfferFairy");
   }
   return _offerFairyPool;
  }
 }

 /// <summary>
 /// Strictly greater than the threshold: at exactly the required progress only the basic bonus
 /// table is used and premium bonuses are never rolled.
 /// </summary>
 public bool HasAdvancedFairyBonuses {
  get {
   return PlayerSystem.Instance.Progress > FormulaSettings.Instance.gameVars.fairyAdvancedUnlockProgressRequirement;
  }
 }

 #endregion
 #region Initialization

 /// <summary>
 /// Base init runs first so the singleton is set up before the save system can call back into this
 /// instance.
 /// </summary>
 protected override void init() {
  base.init();
  SaveGameSystem.Instance.RegisterSaveGameData("Fairy", this);
 }

 #endregion
 #region Fairy Spawning

 public void StartGame() {
  StartSpawnFairyTimer();
 }

 /// <summary>
 /// Each call starts an extra independent coroutine, so calling this twice doubles the spawn rate.
 /// </summary>
 public void StartSpawnFairyTimer() {
  StartCoroutine(SpawnFairyIntervalCoroutine());
 }

 /// <summary>
 /// Loops while the component is enabled; the condition is checked only after each spawn attempt,
 /// so a disabled manager stops after its current wait.
 /// </summary>
 private IEnumerator SpawnFairyIntervalCoroutine() {
  while (enabled) {
   // Divides the random base interval by one plus the reduction percentage; for example min 30 and
   // max 60 with a reduction of 50 gives a random value between 30 and 60 divided by 1.5, so 20 to
   // 40 seconds.
   float interval = UnityEngine.Random.Range(settings.minInterval, settings.maxInterval) / (1f + MonoSingleton<GlobalStatSystem>.Instance.FairyIntervalReduce / 100f);
   yield return new WaitForSeconds(interval);
   // The wait still runs while progress is at or below the basic unlock threshold, and no fairy is
   // spawned in that case.
   if (PlayerSystem.Instance.Progress > FormulaSettings.Instance.gameVars.fairyBasicUnlockProgressRequirement) {
    SpawnFairy();
   }
  }
 }

 /// <summary>
 /// Spawns a fairy.
 /// </summary>
 /// <param name="isForceOfferFairy">If set to <c>true</c>, force spawn an offer fairy</param>
 public void SpawnFairy(bool isForceOfferFairy = false) {
  // Rolls the side once, so a double fairy always flies the mirrored path of the first one.
  bool isPremiumBonus = false;
  FairyDirection direction = RandomEx.SplitChance() ? FairyDirection.Left : FairyDirection.Right;
  // check spawning conditions
  bool isChanceSpawnOfferFairy = false;
  // Passes when the last offer fairy is older than the unseen-time limit; for example with a limit
  // of 30 minutes and a last offer 31 minutes ago, this is true without any roll.
  isChanceSpawnOfferFairy = lastOfferFairyDate.AddMinutes(settings.offerFairyMaxUnseenTime).CompareTo(DateTime.Now) < 0;
  if (!isChanceSpawnOfferFairy) {
   // Otherwise the offer needs both a base-chance roll out of 100 and an elapsed cooldown since
   // the last offer fairy.
   isChanceSpawnOfferFairy = RandomEx.Chance(settings.offerFairyBaseChance, 100) && lastOfferFairyDate.AddMinutes(settings.offerFairyCooldown).CompareTo(DateTime.Now) < 0;
  }
  // A forced call skips every condition; otherwise an offer fairy also needs more than 210 seconds
  // since startup and either enough progress or at least one prestige.
  if (isForceOfferFairy || (isChanceSpawnOfferFairy && Time.time > 210f && (PlayerSystem.Instance.Progress > settings.offerFairyUnlockProgressRequirement || PlayerSystem.Instance.PrestigeCount > 0))) {
   SpawnOfferFairyInternal(direction);
   // Resets the cooldown clock even when the offer pool returned nothing and no offer fairy
   // appeared.
   lastOfferFairyDate = DateTime.Now;
  } else {
   // Premium fairies require the advanced bonus tier and an available "fairy" video ad before the
   // premium chance is rolled.
   if (!HasAdvancedFairyBonuses) {
    isPremiumBonus = false;
   } else {
    if (MonoSingleton<AdManager>.Instance.CheckVideoAdsAvailable("fairy")) {
     isPremiumBonus = RandomEx.Chance(settings.premiumChance, 100);
    } else {
     isPremiumBonus = false;
    }
   }
   SpawnFairyInternal(isPremiumBonus, direction);
  }
  // extra fairy
  bool doubleFairy = RandomEx.Chance(MonoSingleton<GlobalStatSystem>.Instance.DoubleFairyChanceIncrease, 100);
  // A premium first fairy makes the second one normal, so one spawn never yields two premium
  // fairies; otherwise the second roll checks only ad availability, not the advanced tier.
  if (doubleFairy) {
   if (isPremiumBonus) {
    isPremiumBonus = false;
   } else {
    if (MonoSingleton<AdManager>.Instance.CheckVideoAdsAvailable("fairy")) {
     isPremiumBonus = RandomEx.Chance(settings.premiumChance, 100);
    } else {
     isPremiumBonus = false;
    }
   }
   // Sends the extra fairy along the mirrored path so the two do not overlap.
   direction = direction == FairyDirection.Left ? FairyDirection.Right : FairyDirection.Left;
   SpawnFairyInternal(isPremiumBonus, direction);
  }
 }

 /// <summary>
 /// Internal function that spawns a fairy.
 /// </summary>
 /// <param name="isPremiumBonus">If set to <c>true</c>, the fairy has premium bonus</param>
 /// <param name="direction">Fairy movement directing</param>
 private void SpawnFairyInternal(bool isPremiumBonus, FairyDirection direction) {
  // get a fairy from pool
  GameObject fairyObject = FairyPool.RequestObject();
  // The flag is set before activation so the fairy already knows its bonus type when it becomes
  // active.
  fairyObject.GetComponent<Fairy>().isPremiumBonus = isPremiumBonus;
  fairyObject.SetActive(true);
  // set its movement path
  Transform t = fairyObject.transform;
  // Mirrors the nine waypoints horizontally; for Left the first point 450,100 becomes -450,100 and
  // the last -450,100 becomes 450,100.
  float xDirectionMultiplier = direction == FairyDirection.Right ? 1f : -1f;
  Vector3[] path = new Vector3[] {
   new Vector3(450 * xDirectionMultiplier, 100, 0),
   new Vector3(100 * xDirectionMultiplier, -700, 0),
   new Vector3(-300 * xDirectionMultiplier, -900, 0),
   new Vector3(-400 * xDirectionMultiplier, -800, 0),
   new Vector3(0 * xDirectionMultiplier, -300, 0),
   new Vector3(400 * xDirectionMultiplier, -800, 0),
   new Vector3(300 * xDirectionMultiplier, -900, 0),
   new Vector3(-100 * xDirectionMultiplier, -700, 0),
   new Vector3(-450 * xDirectionMultiplier, 100, 0)
  };
  // Places the fairy on the first waypoint before tweening so it does not start the path from its
  // last pooled position.
  t.localPosition = path[0];
  // Flies the Catmull-Rom path over 25 seconds at linear speed while facing along it, then kills
  // the fairy when it finishes; the tween is tagged with the transform so it can be found by that
  // id.
  t.DOLocalPath(path, 25, PathType.CatmullRom, PathMode.TopDown2D, 10)
   .SetLookAt(0.01f, Vector3.back, Vector3.right)
   .SetEase(Ease.Linear)
   .OnComplete(() =>  {
    fairyObject.GetComponent<Fairy>().Kill();
   })
   .SetId(t);

  // Starts the fairy loop sound on every spawn, including the second fairy of a double spawn.
  MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.FAIRY_LOOP);

  if (OnFairySpawned != null) {
   OnFairySpawned();
  }
 }

 /// <summary>
 /// Spawns a special fairy that gives offer if coded to.
 /// </summary>
 /// <param name="direction">Fairy movement direction</param>
 private void SpawnOfferFairyInternal(FairyDirection direction) {
  // An empty offer pool silently skips the spawn and does not raise OnFairySpawned.
  GameObject fairyObject = OfferFairyPool.RequestObject();
  if (fairyObject == null) {
   return;
  }
  fairyObject.SetActive(true);
  // set its movement path
  Transform t = fairyObject.transform;
  float xDirectionMultiplier = direction == FairyDirection.Right ? 1f : -1f;
  Vector3[] path = new Vector3[] {
   new Vector3(450 * xDirectionMultiplier, 100, 0),
   new Vector3(100 * xDirectionMultiplier, -700, 0),
   new Vector3(-300 * xDirectionMultiplier, -900, 0),
   new Vector3(-400 * xDirectionMultiplier, -800, 0),
   new Vector3(0 * xDirectionMultiplier, -300, 0),
   new Vector3(400 * xDirectionMultiplier, -800, 0),
   new Vector3(300 * xDirectionMultiplier, -900, 0),
   new Vector3(-100 * xDirectionMultiplier, -700, 0),
   new Vector3(-450 * xDirectionMultiplier, 100, 0)
  };
  t.localPosition = path[0];
  t.DOLocalPath(path, 25, PathType.CatmullRom, PathMode.TopDown2D, 10)
   .SetLookAt(0.01f, Vector3.back, Vector3.right)
   .SetEase(Ease.Linear)
   .OnComplete(() =>  {
    // The object is null-checked before killing because the completion callback runs 25 seconds
    // after spawning.
    if (fairyObject != null) {
     fairyObject.GetComponent<OfferFairy>().Kill(); 
    }
   })
   .SetId(t);

  MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.FAIRY_LOOP);

  if (OnFairySpawned != null) {
   OnFairySpawned();
  }
 }

 /// <summary>
 /// Gets a randomized path for the fairy.
 /// </summary>
 /// <returns>An array of points representing a path.</returns>
 /// <param name="center">The center point of the path.</param>
 /// <param name="radius">The radius of the path.</param>
 /// <param name="numberOfPoints">The number of points in the returned path.</param>
 private Vector3[] GetHoveringPath(Vector3 center, float radius, int numberOfPoints) {
  // Allocates one slot beyond the requested count because the center occupies index zero.
  Vector3[] path = new Vector3[numberOfPoints + 1];
  // start with the center
  path[0] = center;
  // add the randomized points
  for (int i = 1; i <= numberOfPoints; i++) {
   // Rotates the up vector by a random angle about z and scales it by the radius, so each point
   // lies on the circle around the center; radius 10 with angle 90 gives center plus (-10, 0, 0).
   path[i] = center + Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f)) * Vector3.up * radius;
  }
  return path;
 }

 #endregion
 #region Bonus

 /// <summary>
 /// Boss, daily boss and mini-boss fights strip the premium flag so the bonus is granted at once;
 /// outside them a pending rating request replaces the bonus entirely, and otherwise the drawn
 /// bonus is stored as previousBonus even when it waits on an ad.
 /// </summary>
 public void PickUpFairy(Fairy fairy) {
  // giving fairy some love regarding boss fight
  if (MonsterSystem.Instance.ActiveMonster.type == Monster.Type.Boss || MonsterSystem.Instance.ActiveMonster.type == Monster.Type.DailyBoss || MonsterSystem.Instance.ActiveMonster.type == Monster.Type.MiniBoss) {
   // Clearing the flag here also changes which table is used below, switching an advanced premium
   // draw to the normal table.
   fairy.isPremiumBonus = false;
  }
  // check reminder
  else if (MonoSingleton<RewardManager>.Instance.ShouldAskForRating) {
   MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.RATE_APP);
   // Returns before any bonus is drawn, so this pick-up grants nothing and previousBonus is
   // unchanged.
   return;
  }
  // get random bonus
  Fairy.Bonus bonus;
  // Filled from the settings table that matches the tier and premium flag, with parallel arrays of
  // choices and weights.
  Fairy.Bonus[] bonuses;
  int[] weights;
  // Three tables: basic below the advanced tier, otherwise premium or normal by the fairy's flag.
  if (HasAdvancedFairyBonuses) {
   if (fairy.isPremiumBonus) {
    settings.GetPremiumBonuses(out bonuses, out weights);
    bonus = GetRandomFairyBonus(bonuses, weights);
   } else {
    settings.GetNormalBonuses(out bonuses, out weights);
    bonus = GetRandomFairyBonus(bonuses, weights);
   }
  } else {
   settings.GetBasicBonuses(out bonuses, out weights);
   bonus = GetRandomFairyBonus(bonuses, weights);
  }
  // show collection
  if (fairy.isPremiumBonus) {
   // The premium bonus is granted only after the ad result, from inside the collect pop-up
   // callback, not in this method.
   MonoSingleton<UIManager>.Instance.ShowFairyAdPopUp(bonus, () => {
    MonoSingleton<AdManager>.Instance.ShowVideoAds("fairy", (result) => {
     // A timeout counts as a watched ad and grants the bonus like a success.
     if (result == AdManager.VideoAdResult.SUCCESS || result == AdManager.VideoAdResult.TIMEOUT) {
      MonoSingleton<UIManager>.Instance.ShowFairyCollectPopUp(() => {
       GiveFairyBonus(fairy, bonus);
       MonoSingleton<PopUpManager>.Instance.HidePopUp(PopUpManager.PopUpType.FAIRY_AD);
      });
      // Logs the watched event when the collect pop-up is shown, before the player taps it to
      // receive the bonus.
      GameAnalytics.NewDesignEvent("Ads:Fairy:" + settings.GetBonusData(bonus).analyticsName + ":Watched");
     } else if (result == AdManager.VideoAdResult.NO_CONNECTION) {
      MonoSingleton<PopUpManager>.Instance.HidePopUp(PopUpManager.PopUpType.FAIRY_AD);
      MonoSingleton<UIManager>.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_noads_title", "Game"), Language.Get("ui_text_noads_desc", "Game"), MonoSingleton<SpriteSettingManager>.Instance.internetRequiredSprite);
     } else {
      MonoSingleton<PopUpManager>.Instance.HidePopUp(PopUpManager.PopUpType.FAIRY_AD);
      MonoSingleton<UIManager>.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_genericerror_title", "Game"), Language.Get("ui_text_genericerror_desc", "Game"), MonoSingleton<SpriteSettingManager>.Instance.internetRequiredSprite);
     }
    });
   });
   // Logs the shown event immediately, independent of whether the player later watches the ad.
   GameAnalytics.NewDesignEvent("Ads:Fairy:" + settings.GetBonusData(bonus).analyticsName + ":Shown");
  } else {
   // Normal fairies grant their bonus directly with no pop-up step.
   GiveFairyBonus(fairy, bonus);
  }
  // record previous bonus
  previousBonus = bonus;
 }

 /// <summary>
 /// Applies the bonus, builds its value text, and passes a remaining-duration callback only for
 /// timed power-ups; resource bonuses pass null so the display shows no timer.
 /// </summary>
 public void GiveFairyBonus(Fairy fairy, Fairy.Bonus bonus) {
  string bonusText = string.Empty;
  Func<float> getDurationRemainingFunc = null;
  switch (bonus) {
   case Fairy.Bonus.Player_GoldSmall:
    // The setting is a percentage of one normal monster's gold at the current level; a value of
    // 150 gives one and a half times that gold.
    float goldSmallMultiplier = settings.smallGoldMultiplier / 100f;
    double goldSmallReward = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress), Monster.Type.Normal) * goldSmallMultiplier;
    PlayerSystem.Instance.AddGold(goldSmallReward);
    MonoSingleton<CoinManager>.Instance.CreateCoinExplosion(goldSmallReward, 10, fairy.transform.position);
    bonusText = NumberUtils.ToGameDisplayString(goldSmallReward);
    break;
   case Fairy.Bonus.Player_GoldLarge:
    float goldLargeMultiplier = settings.largeGoldMultiplier / 100f;
    double goldLargeReward = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress), Monster.Type.Normal) * goldLargeMultiplier;
    PlayerSystem.Instance.AddGold(goldLargeReward);
    // Recomputes the same amount that was just added, so the coin effect matches the awarded gold.
    MonoSingleton<CoinManager>.Instance.CreateCoinExplosion(FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress), Monster.Type.Normal) * goldLargeMultiplier, 20, fairy.transform.position);
    bonusText = NumberUtils.ToGameDisplayString(goldLargeReward);
    break;
   case Fairy.Bonus.Player_GemSmall:
    int gemSmallAmount = settings.smallGemAmount;
    MonoSingleton<CoinManager>.Instance.CreateGemExplosion(gemSmallAmount, fairy.transform.position);
    PlayerSystem.Instance.AddGems(gemSmallAmount);
    bonusText = gemSmallAmount.ToString();
    AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", gemSmallAmount, "Fairy", "SmallGemReward");
    break;
   case Fairy.Bonus.Player_GemLarge:
    int gemLargeAmount = settings.largeGemAmount;
    MonoSingleton<CoinManager>.Instance.CreateGemExplosion(gemLargeAmount, fairy.transform.position);
    PlayerSystem.Instance.AddGems(gemLargeAmount);
    bonusText = gemLargeAmount.ToString();
    AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", gemLargeAmount, "Fairy", "LargeGemReward");
    break;
   // Skill bonuses activate the special state of the power-up and read its description value after
   // activation so the text reflects the active state.
   case Fairy.Bonus.Skill_AutoSpawn:
    MonoSingleton<PowerUpManager>.Instance.ActivatePowerUpSpecial(PowerUpManager.PowerUpType.AutoSpawn);
    bonusText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.AutoSpawn).GetDescriptionDynamicValueString();
    getDurationRemainingFunc = () => { return MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.AutoSpawn).DurationRemaining; };
    break;
   case Fairy.Bonus.Skill_Critical:
    MonoSingleton<PowerUpManager>.Instance.ActivatePowerUpSpecial(PowerUpManager.PowerUpType.Critical);
    bonusText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Critical).GetDescriptionDynamicValueString();
    getDurationRemainingFunc = () => { return MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Critical).DurationRemaining; };
    break;
   case Fairy.Bonus.Skill_ExtraAutoCreature:
    MonoSingleton<PowerUpManager>.Instance.ActivatePowerUpSpecial(PowerUpManager.PowerUpType.ExtraAutoCreature);
    bonusText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraAutoCreature).GetDescriptionDynamicValueString();
    getDurationRemainingFunc = () => { return MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraAutoCreature).DurationRemaining; };
    break;
   case Fairy.Bonus.Skill_ExtraPlayerCreature:
    MonoSingleton<PowerUpManager>.Instance.ActivatePowerUpSpecial(PowerUpManager.PowerUpType.ExtraPlayerCreature);
    bonusText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraPlayerCreature).GetDescriptionDynamicValueString();
    getDurationRemainingFunc = () => { return MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraPlayerCreature).DurationRemaining; };
    break;
   case Fairy.Bonus.Skill_Gold:
    MonoSingleton<PowerUpManager>.Instance.ActivatePowerUpSpecial(PowerUpManager.PowerUpType.Gold);
    // Shows gold per tap in the active-special state, which requires the Gold power-up to be a
    // GoldPowerUp.
    bonusText = NumberUtils.ToGameDisplayString(((GoldPowerUp)MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Gold)).GetCurrentGoldPerTap(PowerUp.State.ActiveSpecial));
    getDurationRemainingFunc = () => { return MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Gold).DurationRemaining; };
    break;
   case Fairy.Bonus.StatBoost_Speed:
    MonoSingleton<PowerUpManager>.Instance.speedBoostPowerUp.Activate();
    bonusText = MonoSingleton<PowerUpManager>.Instance.speedBoostPowerUp.GetDescriptionDynamicValueString();
    getDurationRemainingFunc = () => { return MonoSingleton<PowerUpManager>.Instance.speedBoostPowerUp.DurationRemaining; };
    break;
   case Fairy.Bonus.Modifier_GoldenMonster:
    MonoSingleton<PowerUpManager>.Instance.goldenMonsterBoostPowerUp.Activate();
    getDurationRemainingFunc = () => { return MonoSingleton<PowerUpManager>.Instance.goldenMonsterBoostPowerUp.DurationRemaining; };
    // immediately swap golden monster
    if (MonsterSystem.Instance.ActiveMonster.type == Monster.Type.Normal) {
     // Swaps only while a normal monster is active; during other monster types the boost is active
     // and no swap happens here.
     MonoSingleton<GameManager>.Instance.SwapGoldenMonster();
    }
    break;
  }

  // Golden monster leaves bonusText empty, so its format string gets an empty argument.
  FairyBonusData bonusData = settings.GetBonusData(bonus);
  string displayText = string.Format(bonusData.InfoTextFormat, bonusText);
  MonoSingleton<UIManager>.Instance.ShowDisplayText(displayText, bonusData.icon, getDurationRemainingFunc);
 }

 /// <summary>
 /// Redraws until IsBonusValid accepts a choice, so the table must always hold at least one valid
 /// bonus or this never returns.
 /// </summary>
 private Fairy.Bonus GetRandomFairyBonus(Fairy.Bonus[] bonuses, int[] weights) {
  Fairy.Bonus bonus;
  bool isValidBonus = false;
  do {
   bonus = RandomEx.WeightedChoice(bonuses, weights);
   isValidBonus = IsBonusValid(bonus);
  } while(!isValidBonus);
  return bonus;
 }

 /// <summary>
 /// Rejects a repeat of previousBonus when the data forbids consecutive appearances, and rejects
 /// any timed bonus whose power-up is already running, so a pick-up never restarts an active
 /// effect.
 /// </summary>
 private bool IsBonusValid(Fairy.Bonus bonus) {
  // check constraints specified in data
  if (!GetFairyBonusData(bonus).canAppearConsecutively && bonus == previousBonus) {
   return false;
  }
  // special conditions
  switch (bonus) {
   case Fairy.Bonus.Skill_AutoSpawn:
    if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.AutoSpawn)) {
     return false;
    }
    break;
   case Fairy.Bonus.Skill_Critical:
    if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.Critical)) {
     return false;
    }
    break;
   case Fairy.Bonus.Skill_ExtraAutoCreature:
    if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.ExtraAutoCreature)) {
     return false;
    }
    break;
   case Fairy.Bonus.Skill_ExtraPlayerCreature:
    if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.ExtraPlayerCreature)) {
     return false;
    }
    break;
   case Fairy.Bonus.Skill_Gold:
    if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.Gold)) {
     return false;
    }
    break;
   case Fairy.Bonus.StatBoost_Speed:
    if (MonoSingleton<PowerUpManager>.Instance.speedBoostPowerUp.IsActive) {
     return false;
    }
    break;
   case Fairy.Bonus.Modifier_GoldenMonster:
    if (MonoSingleton<PowerUpManager>.Instance.goldenMonsterBoostPowerUp.IsActive) {
     return false;
    }
    break;
  }
  return true;
 }

 /// <summary>
 /// Reads bonus data from settings; GiveFairyBonus and the text methods read the same data straight
 /// from settings.
 /// </summary>
 public FairyBonusData GetFairyBonusData(Fairy.Bonus bonus) {
  return settings.GetBonusData(bonus);
 }

 /// <summary>
 /// Produces the same text as GiveFairyBonus but without granting anything, so pop-ups can preview
 /// a bonus.
 /// </summary>
 public string GetFairyBonusText(Fairy.Bonus bonus) {
  string bonusText = string.Empty;
  switch (bonus) {
   case Fairy.Bonus.Player_GoldSmall:
    float goldSmallMultiplier = settings.smallGoldMultiplier / 100f;
    double goldSmallReward = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress), Monster.Type.Normal) * goldSmallMultiplier;
    bonusText = NumberUtils.ToGameDisplayString(goldSmallReward);
    break;
   case Fairy.Bonus.Player_GoldLarge:
    float goldLargeMultiplier = settings.largeGoldMultiplier / 100f;
    double goldLargeReward = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress), Monster.Type.Normal) * goldLargeMultiplier;
    bonusText = NumberUtils.ToGameDisplayString(goldLargeReward);
    break;
   case Fairy.Bonus.Player_GemSmall:
    int gemSmallAmount = settings.smallGemAmount;
    bonusText = gemSmallAmount.ToString();
    break;
   case Fairy.Bonus.Player_GemLarge:
    int gemLargeAmount = settings.largeGemAmount;
    bonusText = gemLargeAmount.ToString();
    break;
   case Fairy.Bonus.Skill_AutoSpawn:
    bonusText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.AutoSpawn).GetDescriptionDynamicValueString();
    break;
   case Fairy.Bonus.Skill_Critical:
    bonusText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Critical).GetDescriptionDynamicValueString();
    break;
   case Fairy.Bonus.Skill_ExtraAutoCreature:
    bonusText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraAutoCreature).GetDescriptionDynamicValueString();
    break;
   case Fairy.Bonus.Skill_ExtraPlayerCreature:
    bonusText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraPlayerCreature).GetDescriptionDynamicValueString();
    break;
   case Fairy.Bonus.Skill_Gold:
    bonusText = NumberUtils.ToGameDisplayString(((GoldPowerUp)MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Gold)).GetCurrentGoldPerTap(PowerUp.State.ActiveSpecial));
    break;
   case Fairy.Bonus.StatBoost_Speed:
    bonusText = MonoSingleton<PowerUpManager>.Instance.speedBoostPowerUp.GetDescriptionDynamicValueString();
    break;
   // No value text, so the format string receives an empty argument.
   case Fairy.Bonus.Modifier_GoldenMonster:
    break;
  }
  // Passes bonusText as argument zero to the bonus's info format.
  return string.Format(settings.GetBonusData(bonus).InfoTextFormat, bonusText);
 }

 /// <summary>
 /// Returns the configured title unchanged; only the description needs a computed value.
 /// </summary>
 public string GetFairyBonusAdTitle(Fairy.Bonus bonus) {
  return settings.GetBonusData(bonus).AdTitle;
 }

 /// <summary>
 /// Computes the same values as GetFairyBonusText but formats them into the ad description format
 /// instead of the info format.
 /// </summary>
 public string GetFairyBonusAdDescription(Fairy.Bonus bonus) {
  string adText = string.Empty;
  switch (bonus) {
   case Fairy.Bonus.Player_GoldSmall:
    float goldSmallMultiplier = settings.smallGoldMultiplier / 100f;
    double goldSmallReward = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress), Monster.Type.Normal) * goldSmallMultiplier;
    adText = NumberUtils.ToGameDisplayString(goldSmallReward);
    break;
   case Fairy.Bonus.Player_GoldLarge:
    float goldLargeMultiplier = settings.largeGoldMultiplier / 100f;
    double goldLargeReward = FormulaCalculations.CalculateMonsterGold(FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress), Monster.Type.Normal) * goldLargeMultiplier;
    adText = NumberUtils.ToGameDisplayString(goldLargeReward);
    break;
   case Fairy.Bonus.Player_GemSmall:
    int gemSmallAmount = settings.smallGemAmount;
    adText = gemSmallAmount.ToString();
    break;
   case Fairy.Bonus.Player_GemLarge:
    int gemLargeAmount = settings.largeGemAmount;
    adText = gemLargeAmount.ToString();
    break;
   case Fairy.Bonus.Skill_AutoSpawn:
    adText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.AutoSpawn).GetDescriptionDynamicValueString();
    break;
   case Fairy.Bonus.Skill_Critical:
    adText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Critical).GetDescriptionDynamicValueString();
    break;
   case Fairy.Bonus.Skill_ExtraAutoCreature:
    adText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraAutoCreature).GetDescriptionDynamicValueString();
    break;
   case Fairy.Bonus.Skill_ExtraPlayerCreature:
    adText = MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.ExtraPlayerCreature).GetDescriptionDynamicValueString();
    break;
   case Fairy.Bonus.Skill_Gold:
    adText = NumberUtils.ToGameDisplayString(((GoldPowerUp)MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Gold)).GetCurrentGoldPerTap(PowerUp.State.ActiveSpecial));
    break;
   case Fairy.Bonus.StatBoost_Speed:
    adText = MonoSingleton<PowerUpManager>.Instance.speedBoostPowerUp.GetDescriptionDynamicValueString();
    break;
   case Fairy.Bonus.Modifier_GoldenMonster:
    break;
  }
  // Golden monster and any bonus not listed above pass an empty string into the format.
  return string.Format(settings.GetBonusData(bonus).AdDescriptionFormat, adText);
 }

 #endregion
 #region Offer

 /// <summary>
 /// Draws a valid weighted offer, opens its configured pop-up and logs that it was shown; buying
 /// happens later through BuyFairyOffer.
 /// </summary>
 public void PickUpOfferFairy(OfferFairy fairy) {
  // random offer
  OfferFairy.Offer offer;
  OfferFairy.Offer[] offerChoices;
  int[] weights;
  // Offer choices and weights are parallel arrays read from settings on each pick-up.
  settings.GetOffers(out offerChoices, out weights);
  offer = GetRandomFairyOffer(offerChoices, weights);
  // The pop-up type comes from the offer data, so each offer can use its own pop-up.
  MonoSingleton<UIManager>.Instance.ShowFairyOfferPopUp(offer, GetFairyOfferData(offer).popUpType);
  GameAnalytics.NewDesignEvent("Offer:Fairy:" + GetFairyOfferData(offer).analyticsName + ":Shown");
 }

 /// <summary>
 /// Does nothing when the offer's shop item is missing; real-money items go through the store
 /// purchase and gem items are checked against the player's gems.
 /// </summary>
 public void BuyFairyOffer(OfferFairy.Offer offer) {
  FairyOfferData offerData = GetFairyOfferData(offer);
  ShopItem shopItem = MonoSingleton<ShopManager>.Instance.FindItem(offerData.shopItemIdentifier);
  if (shopItem != null) {
   // The pop-up is hidden only from the purchase callback, so it stays open until the purchase
   // result comes back.
   if (shopItem.currency == ShopItem.CurrencyType.RealMoney) {
    MonoSingleton<ShopManager>.Instance.RequestItemPurchase(shopItem, (string[] receiptValidationData) => {
     if (shopItem.isIAP) {
      AnalyticsManager.SendBusinessEvent(shopItem, receiptValidationData, "BlueButterfly", "Pearls");
     }
     if (shopItem.itemType == ShopItem.ItemType.Gems || shopItem.itemType == ShopItem.ItemType.GemCrystalBundle) {
      // Scales the effect count with quantity, clamped by Lerp; 6000 gems gives a factor of 0.5
      // and 30 particles, and 12000 or more gives 50.
      MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(shopItem.quantity, Mathf.FloorToInt(Mathf.Lerp(10f, 50f, shopItem.quantity / 12000f)), null, -40);
      MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.BUY_GEM);
     }
     MonoSingleton<PopUpManager>.Instance.HidePopUp(offerData.popUpType);
    });
   } else if (shopItem.currency == ShopItem.CurrencyType.Gem)  {
    // Both the displayed and the actual gem count must cover the price before the purchase is
    // requested.
    if (PlayerSystem.Instance.DisplayedGems >= shopItem.Price) {
     // When the displayed count covers the price but the actual count does not, no purchase and no
     // not-enough-gems pop-up happen.
     if ((int)PlayerSystem.Instance.Gems >= shopItem.Price) {
      MonoSingleton<ShopManager>.Instance.RequestItemPurchase(shopItem, (string[] receiptValidationData) => { MonoSingleton<PopUpManager>.Instance.HidePopUp(offerData.popUpType); });
     }
    } else {
     // The price is converted to int for the pop-up, rounding if it is fractional.
     MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(System.Convert.ToInt32(shopItem.Price));
     // Re-enables the offer pop-up's buttons so the player can try again after the not-enough-gems
     // pop-up.
     MonoSingleton<PopUpManager>.Instance.GetPopUp(offerData.popUpType).EnableButtons();
    }
   }
   // Logged once an item is found, before any purchase result, so it marks the attempt and not a
   // completed purchase.
   GameAnalytics.NewDesignEvent("Offer:Fairy:" + GetFairyOfferData(offer).analyticsName + ":Accepted");
  }
 }

 /// <summary>
 /// Redraws until IsOfferValid passes, so at least one configured offer must map to a priced,
 /// enabled shop item or this never returns.
 /// </summary>
 private OfferFairy.Offer GetRandomFairyOffer(OfferFairy.Offer[] offerChoices, int[] weights) {
  OfferFairy.Offer offer;
  bool isValidOffer = false;
  do {
   offer = RandomEx.WeightedChoice(offerChoices, weights);
   isValidOffer = IsOfferValid(offer);
  } while(!isValidOffer);
  return offer;
 }

 /// <summary>
 /// An offer is valid only if its shop item exists, has a price above zero, and its enable
 /// callback, when set, returns true.
 /// </summary>
 private bool IsOfferValid(OfferFairy.Offer offer) {
  FairyOfferData offerData = GetFairyOfferData(offer);
  ShopItem shopItem = MonoSingleton<ShopManager>.Instance.FindItem(offerData.shopItemIdentifier);
  if (shopItem == null) {
   return false;
  }
  if (shopItem.Price <= 0) {
   return false;
  }
  // A null callback means no extra condition, so the item counts as enabled.
  if (shopItem.enabledDelegate != null) {
   return shopItem.enabledDelegate();
  } else {
   return true;
  }
 }

 /// <summary>
 /// Offer data comes from settings; other offer methods in this class read it the same way.
 /// </summary>
 public FairyOfferData GetFairyOfferData(OfferFairy.Offer offer) {
  return settings.GetOfferData(offer);
 }

 public string GetFairyOfferTitle(OfferFairy.Offer offer) {
  return settings.GetOfferData(offer).OfferTitle;
 }

 /// <summary>
 /// Builds the offer description in two steps: first an optional value for the golden ray and
 /// prestige offers, then the format, filled with that value or with highlight colors.
 /// </summary>
 public string GetFairyOfferDescription(OfferFairy.Offer offer) {
  string offerText = string.Empty, offerDescriptionText = string.Empty;
  switch (offer) {
   case OfferFairy.Offer.Gem_GoldenRay:
    offerText = MonoSingleton<PowerUpManager>.Instance.massiveGoldSpecialPowerUp.GetDescriptionDynamicValueString();
    break;
   case OfferFairy.Offer.Gem_PrestigeNoReset:
    // Computes relics from total creature levels and current progress at the moment the
    // description is built.
    int relicAmount = FormulaCalculations.CalculateTotalRelicsAmount(AutoCreatureSystem.Instance.GetTotalLevels(), PlayerSystem.Instance.Progress);
    offerText = relicAmount.ToString();
    break;
  }
  // Gem bundle and gem offer formats take two color codes, highlight then white, instead of a
  // value.
  switch (offer) {
   case OfferFairy.Offer.IAP_GemBundle1:
   case OfferFairy.Offer.IAP_GemBundle2:
   case OfferFairy.Offer.IAP_GemBundle3:
   case OfferFairy.Offer.IAP_GemOffer1:
   case OfferFairy.Offer.IAP_GemOffer2:
    offerDescriptionText = string.Format(settings.GetOfferData(offer).OfferDescriptionFormat, MonoSingleton<ColorSettingManager>.Instance.uiOfferHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
    break;
   default:
    // Every other offer gets the value from the first switch, or an empty string when it set none.
    offerDescriptionText = string.Format(settings.GetOfferData(offer).OfferDescriptionFormat, offerText);
    break;
  }
  return offerDescriptionText;
 }

 #endregion
 #region Save & Load

 /// <summary>
 /// Saves only the last offer fairy time, serialized as JSON.
 /// </summary>
 public string GetSaveGameData() {
  FairyManagerSaveData saveData = new FairyManagerSaveData();
  saveData.OfferFairy = lastOfferFairyDate;
  return JsonConvert.SerializeObject(saveData);
 }

 /// <summary>
 /// The version number is not used; the saved time replaces the default set at construction.
 /// </summary>
 public void LoadSaveGameData(int versionNumber, string dataString) {
  FairyManagerSaveData saveData = JsonConvert.DeserializeObject<FairyManagerSaveData>(dataString);
  // Restoring this time keeps the offer cooldown and unseen-time limit running across sessions.
  lastOfferFairyDate = saveData.OfferFairy;
 }

 #endregion
}
