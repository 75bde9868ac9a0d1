using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// What the code cannot infer about the scenes: array lengths, concrete classes, companion components,
// settings to load, shared objects and the few values that matter. Keys are "Class.field" (base classes apply too).
static class Table
{
	/// <summary>
	/// This marks a field that wiring leaves as it is.
	/// </summary>
	public sealed class Leave { }
	static readonly Leave leave = new Leave();
	/// <summary>
	/// This gives each lambda a Func type, since the dictionary holds plain objects.
	/// </summary>
	static Func<Component, object> V(Func<Component, object> f) { return f; }
	/// <summary>
	/// The lookup happens when the field is wired, not when the table is built, so objects made by
	/// each scene build are found.
	/// </summary>
	static Func<Component, object> Shared(string name) { return c => Scenes.Shared(name); }
	static Func<Component, object> Load<T>(string path) where T : Object { return c => Resources.Load<T>(path); }
	static Type[] Many(int n, Type t) { return Enumerable.Repeat(t, n).ToArray(); }
	/// <summary>
	/// This reuses the component already on the same object, or adds one.
	/// </summary>
	static Func<Component, object> Self<T>() where T : Component { return c => c.GetComponent<T>() ?? c.gameObject.AddComponent<T>(); }
	/// <summary>
	/// UIManager is found anew on each use. Rules that read it (the tutorial's buttons, the monster
	/// gold boost) need it already built, and Scenes builds it first.
	/// </summary>
	static UIManager UI { get { return Object.FindObjectOfType<UIManager>(); } }
	static PlayerCreatureUpgradeList PlayerList { get { return UI.uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>(); } }

	/// <summary>
	/// A Func is called with the component being wired, a Leave keeps the field, and an int gives
	/// an array length. A "Class.field" key also applies to subclasses, so "MonoBehaviour." keys
	/// reach every script with such a field.
	/// </summary>
	public static readonly Dictionary<string, object> Fields = new Dictionary<string, object>
	{
		// Cameras and input
		{ "LoadingManager.loadingCamera", Shared("LoadingCamera") },
		{ "GameManager.gameCamera", Shared("GameCamera") },
		{ "GameManager.gameCameraContainerTransform", Shared("GameCameraContainer") },
		{ "InputManager.mainCamera", Shared("GameCamera") },
		{ "InputManager.tapCollider", Shared("TapArea") },
		{ "InputManager.uiLayer", V(c => (LayerMask)(1 << (int)ObjectLayer.UI)) },
		{ "BackgroundManager.mainCamera", Shared("GameCamera") },
		{ "IntroductionController.cameraTransform", Shared("GameCamera") },
		{ "CameraAnchor.mainCamera", leave },
		{ "UIManager.uiLayer", V(c => ObjectLayer.UI) },
		{ "DropsManager.dropsLayerMask", V(c => (LayerMask)(1 << Prefabs.DropsLayer)) },
		{ "DropsManager.pickUpRadius", V(c => 150f) },

		// The play field (world units are screen pixels; the monster waits above the middle)
		{ "GameManager.distancePerProgress", V(c => 200f) },
		{ "GameManager.progressTweenDuration", V(c => 1f) },
		{ "GameManager.bossHeight", V(c => 400f) },
		{ "GameManager.bossSpawnPosition", V(c => Scenes.Child(c, "bossSpawnPosition", new Vector3(0f, 250f, 0f))) },
		{ "GameManager.monsterDeathExplosionEffect", typeof(MonsterDeathExplosion) },
		// The monster's tongue stays with the play field, at the settled monster's mouth (250 px above the camera's middle)
		{ "GameManager.tongue", V(c => Wiring.Add(Scenes.Child((Transform)Scenes.Shared("GameCameraContainer"), "tongue", new Vector3(0f, 250f, 0f)).gameObject, typeof(Tongue), 1)) },
		{ "GameManager.testCreature", V(c => Prefabs.HiddenCrab(c, "testCreature", 15f)) }, // the charger crab: ChargeCoroutine shows it
		{ "BackgroundManager.tileSize", V(c => (float)GameHost.ScreenHeight) }, // the background sprites' height: a screen a tile
		{ "BackgroundManager.backgroundTilePrefab", typeof(SpriteRenderer) },
		{ "ProgressRuler.numberOfMetrics", V(c => 5) },
		{ "GameVersion.versionNumber", V(c => Application.version) },
		{ "CoinManager.coinSpawnArea", V(c => Scenes.Area(c, "coinSpawnArea", new Vector3(0f, 250f, 0f), 300f, 200f)) },
		{ "CoinManager.coinDropArea", V(c => Scenes.Area(c, "coinDropArea", new Vector3(0f, -200f, 0f), 500f, 300f)) },
		{ "CreatureSpawnManager.autoSpawnArea", V(c => Scenes.Area(c, "autoSpawnArea", new Vector3(0f, -450f, 0f), 500f, 100f)) },
		{ "CreatureSpawnManager.queenUnlockArea", V(c => Scenes.Area(c, "queenUnlockArea", new Vector3(0f, -450f, 0f), 500f, 100f)) },
		{ "AutoSpawnPowerUp.spawnArea", V(c => Scenes.Area(c, "spawnArea", new Vector3(0f, -450f, 0f), 500f, 100f)) },
		{ "IntroductionController.creatures", Many(6, typeof(Creature)) },
		{ "IntroductionController.evolvedCreatures", Many(6, typeof(Creature)) },
		{ "MonsterDeathExplosion.explosionTweenEasing", V(c => AnimationCurve.Linear(0f, 0f, 1f, 1f)) },

		// Settings data (src/Resources)
		{ "AreaSettingManager.startingAreaSettings", V(c => Resources.LoadAll<AreaSetting>("Settings/Areas").Take(1).ToArray()) },
		{ "AreaSettingManager.allAreaSettings", V(c => Resources.LoadAll<AreaSetting>("Settings/Areas")) },
		{ "ArtifactManager.settings", Load<ArtifactSettings>("Settings/ArtifactSettings") },
		{ "FairyManager.settings", Load<FairySettings>("Settings/FairySettings") },
		{ "PowerUp.powerUpData", V(c => Resources.Load<PowerUpData>("Settings/PowerUps/" + c.GetType().Name.Replace("SpecialPowerUp", "").Replace("PowerUp", ""))) },
		{ "tk2dSpriteData.Collection", Load<tk2dSpriteCollectionData>("SpriteCollections/GameIcons") },
		{ "tk2dBaseSprite.collection", Load<tk2dSpriteCollectionData>("SpriteCollections/GameIcons") },
		{ "ObjectPoolManager.poolDefinitions", V(c => Prefabs.PoolDefinitions()) },
		{ "PopUpManager.popUpListKeys", V(c => Prefabs.PopUpTypes) },
		{ "PopUpManager.initOrderList", V(c => Prefabs.PopUpTypes) },
		{ "PopUpManager.popUpListValues", V(c => Prefabs.PopUps()) },

		// Power-ups, in PowerUpManager.PowerUpType order
		{ "PowerUpManager.powerUps", new[] { typeof(NukePowerUp), typeof(AutoSpawnPowerUp), typeof(CriticalPowerUp), typeof(ExtraAutoCreaturePowerUp), typeof(ExtraPlayerCreaturePowerUp), typeof(GoldPowerUp) } },
		{ "PowerUpManager.skillButtons", 6 },
		{ "PowerUpManager.speedBoostPowerUp", typeof(SpeedBoostPowerUp) },
		{ "PowerUpManager.massiveGoldSpecialPowerUp", typeof(MassiveGoldSpecialPowerUp) },
		{ "PowerUpManager.instantKillSpecialPowerUp", typeof(InstantKillSpecialPowerUp) },
		{ "PowerUpManager.refreshSkillSpecialPowerUp", typeof(RefreshSkillSpecialPowerUp) },
		{ "PowerUpManager.monsterGoldBoostSpecialPowerUp", V(c => ((MonsterGoldBoostButton)UI.monsterGoldBoostButton).powerUp) }, // the HUD button's own
		{ "NukePowerUp.crabTransform", V(c => Prefabs.HiddenCrab(Scenes.Shared("GameCameraContainer") as Transform, "crabTransform", 60f, typeof(tk2dSpriteAnimator))) }, // runs up the play field with the camera
		{ "NukePowerUp.crabClawTransform", typeof(tk2dSpriteAnimator) },
		// Skill durations and cooldowns in seconds (prefab values)
		{ "NukePowerUp.defaultDuration", V(c => 3f) }, { "NukePowerUp.defaultCooldown", V(c => 600f) },
		{ "AutoSpawnPowerUp.defaultDuration", V(c => 30f) }, { "AutoSpawnPowerUp.defaultCooldown", V(c => 600f) },
		{ "CriticalPowerUp.defaultDuration", V(c => 30f) }, { "CriticalPowerUp.defaultCooldown", V(c => 900f) },
		{ "ExtraAutoCreaturePowerUp.defaultDuration", V(c => 30f) }, { "ExtraAutoCreaturePowerUp.defaultCooldown", V(c => 1200f) },
		{ "ExtraPlayerCreaturePowerUp.defaultDuration", V(c => 30f) }, { "ExtraPlayerCreaturePowerUp.defaultCooldown", V(c => 1800f) },
		{ "GoldPowerUp.defaultDuration", V(c => 30f) }, { "GoldPowerUp.defaultCooldown", V(c => 3600f) },
		// Skill strengths (prefab values): percentages are whole numbers for int fields and fractions (0.5 = +50%) for float fields
		{ "NukePowerUp.damageMultiplierBase", V(c => 10) }, // the giant crab hits for 10x the average crab damage
		{ "NukePowerUp.damageMultiplierIncreasePerLevel", V(c => 2) },
		{ "NukePowerUp.talentMotherCrablingCount", V(c => 10) }, // crablings over 0.75 s (a divisor)
		{ "NukePowerUp.talentCommanderSpeedIncrease", V(c => 0.5f) },
		{ "NukePowerUp.talentCommanderDamageIncrease", V(c => 0.5f) },
		{ "NukePowerUp.talentGuardianDodgeIncrease", V(c => 0.2f) },
		{ "NukePowerUp.talentGuardianDamageMultiplier", V(c => 5) }, // added to the damage multiplier
		{ "AutoSpawnPowerUp.spawnsPerSecondBase", V(c => 5) }, // shadow crabs a second (the per-level step stays 0: levels raise their damage)
		{ "AutoSpawnPowerUp.damageIncreaseBase", V(c => 50) }, // % damage of the shadow crabs
		{ "AutoSpawnPowerUp.damageIncreasePerLevel", V(c => 10) },
		{ "CriticalPowerUp.criticalRateBase", V(c => 10) }, // % critical chance
		{ "CriticalPowerUp.criticalRateIncreasePerLevel", V(c => 1) },
		{ "CriticalPowerUp.talentConstantDamagePerSecond", V(c => 1f) }, // average crab damages a second on the monster
		{ "CriticalPowerUp.talentSlowAttackCooldownSpeed", V(c => 0.5f) }, // boss timer speed while the cloud lasts (0 would stop it)
		{ "CriticalPowerUp.talentCriticalDamageIncreaseAmount", V(c => 1f) },
		{ "ExtraAutoCreaturePowerUp.damageIncreaseBase", V(c => 2) }, // critical hits add this many times the queens' DPS
		{ "ExtraAutoCreaturePowerUp.damageIncreasePerLevel", V(c => 1) },
		{ "ExtraAutoCreaturePowerUp.talentIncreasedSpawnSpeedMultiplier", V(c => 0.5f) },
		{ "ExtraAutoCreaturePowerUp.talentIncreasedDurationMultiplier", V(c => 0.5f) },
		{ "ExtraAutoCreaturePowerUp.talentIncreasedVsBossMultiplier", V(c => 0.5f) },
		{ "ExtraPlayerCreaturePowerUp.damageIncreaseBase", V(c => 20) }, // % damage of the crabs while doubled
		{ "ExtraPlayerCreaturePowerUp.damageIncreasePerLevel", V(c => 5) },
		{ "ExtraPlayerCreaturePowerUp.talentIncreasedDurationMultiplier", V(c => 0.5f) },
		{ "ExtraPlayerCreaturePowerUp.talentSpeedMultiplier", V(c => 50) }, // % speed
		{ "GoldPowerUp.goldMultiplierBase", V(c => 0.1f) }, // a tap gives 10% of a monster's gold
		{ "GoldPowerUp.goldMultiplierIncreasePerLevel", V(c => 0.02f) },
		{ "GoldPowerUp.tapCooldown", V(c => 0.1f) }, // seconds between taps that count
		{ "GoldPowerUp.activateSpecialMinimumMultiplier", V(c => 0.25f) }, // a fairy's leech gives at least this
		{ "GoldPowerUp.talentIncreasedGoldMultiplier", V(c => 0.5f) },
		{ "GoldPowerUp.talentGoldOnMonsterDieMultiplier", V(c => 1f) }, // monsters' gold per monster killed
		{ "GoldPowerUp.talentDamageByGoldMultiplier", V(c => 1f) }, // damage per gold gathered
		// Special power-ups: fairy bonuses and shop items last a while; the instant ones stay at 0 (a longer activation would swallow a second purchase)
		{ "SpeedBoostPowerUp.defaultDuration", V(c => 30f) },
		{ "GoldenMonsterBoostPowerUp.defaultDuration", V(c => 60f) },
		{ "AutoTapSpecialPowerUp.defaultDuration", V(c => 30f) },
		{ "MonsterGoldBoostSpecialPowerUp.defaultDuration", V(c => 3600f) }, // after a watched ad (bought: superDuration, a day)
		{ "MassiveGoldSpecialPowerUp.defaultDuration", V(c => 0f) },
		{ "InstantKillSpecialPowerUp.defaultDuration", V(c => 0f) },
		{ "RefreshSkillSpecialPowerUp.defaultDuration", V(c => 0f) },

		// HUD and menus
		{ "UIManager.uiMenuTabButtons", 5 },
		{ "UIManager.uiPlayerCreatureList", typeof(PlayerCreatureUpgradeList) },
		{ "UIManager.uiAutoCreatureList", typeof(AutoCreatureUpgradeList) },
		{ "UIManager.uiPowerUpList", typeof(PowerUpUpgradeList) },
		{ "UIManager.uiArtifactList", typeof(ArtifactUpgradeList) },
		{ "UIManager.uiShop", typeof(ShopMenuList) },
		{ "UIManager.offlineGoldButton", typeof(SpriteButton) },
		{ "UIManager.upgradeMenuButton", new[] { typeof(SpriteButton), typeof(tk2dUILayout) } },
		{ "UIManager.dailyDungeonButton", typeof(SpriteButton) },
		{ "UIManager.monsterGoldBoostButton", typeof(MonsterGoldBoostButton) },
		{ "EffectsManager.offlineGoldEffect", V(c => UI.offlineGoldEffect.gameObject) }, // the one UIManager gives the amount to
		{ "TutorialManager.openUpgradeMenuButton", V(c => UI.upgradeMenuButton.transform) },
		{ "TutorialManager.openSettingsMenuButton", V(c => UI.settingsMenuButton.transform) },
		{ "TutorialManager.openQueenTabButton", V(c => UI.uiMenuTabButtons[1].transform) },
		{ "TutorialManager.openPowerUpTabButton", V(c => UI.uiMenuTabButtons[2].transform) },
		{ "TutorialManager.openShopTabButton", V(c => UI.uiMenuTabButtons[4].transform) },
		{ "TutorialManager.prestigeButton", V(c => PlayerList.prestigeLayout.GetComponent<PrestigeListItem>().prestigeButton.GetUIItem()) },
		{ "TutorialManager.upgradeFirstCrabButtonUiItem", V(c => PlayerList.allItemsUpgradeLayout.GetComponent<AllPlayerCreatureUpgradeListItem>().upgradeButton.GetUIItem()) },
		{ "EffectsManager.achievementCollectGemEffect", typeof(ClaimAchievementGemEffect) },
		{ "EffectsManager.prestigeEffect", typeof(PrestigeEffect) },
		{ "UpgradeButton.upgradeLevels", V(c => 1) },
		{ "UIManager.showFloatingText", V(c => true) }, // damage, dodge and gold numbers
		{ "UIManager.playerGemTextShowDuration", V(c => 3f) }, // seconds the pearl count stays after a change
		{ "UIManager.menuHeight", V(c => 600f) }, // the open menu's height in pixels
		{ "DisplayTextWithTimer.fadeOutTime", V(c => 3f) }, // a message without a timer fades over this many seconds (0 hides it at once)
		{ "Creature.moveSpeed", V(c => c.name.StartsWith("evolvedCreatures") ? 200f : 0f) }, // only creatures without a slot use it: the intro's evolved crabs run up
		{ "AllPlayerCreatureUpgradeListItem.extraUpgradeButtons", 3 },
		{ "AutoCreatureUpgradeListItem.extraUpgradeButtons", 3 },
		// The upgrade button's own item tells a double tap or a long press (it shows the x10 / x100 / x1000 / max buttons)
		{ "AllPlayerCreatureUpgradeListItem.upgradeButtonUiItemEx", V(c => Wiring.Add(((AllPlayerCreatureUpgradeListItem)c).upgradeButton.gameObject, typeof(tk2dUIItemEx), 1)) },
		{ "AutoCreatureUpgradeListItem.upgradeButtonUiItemEx", V(c => Wiring.Add(((AutoCreatureUpgradeListItem)c).upgradeButton.gameObject, typeof(tk2dUIItemEx), 1)) },
		{ "PlayerCreatureUpgradeListItem.evolutionChoices", 2 },
		{ "PlayerCreatureEvolutionChoiceItem.evolutionBonusStats", 2 },
		{ "CrystalManager.amethystCrystalSprites", 10 },
		{ "CrystalManager.emeraldCrystalSprites", 10 },
		{ "CrystalManager.garnetCrystalSprites", 10 },
		{ "CrystalsPopUp.set1Items", 10 },
		{ "CrystalsPopUp.set2Items", 10 },
		{ "CrystalsPopUp.set3Items", 10 },
		{ "CoinManager.randomCoinSprite", 3 },
		{ "Tongue.tongueTextures", 4 },
		{ "Tongue.detectors", 1 },
		{ "MonsterAnimationController.eyesHitSpriteAnimation", 2 },
		{ "tk2dUIItem.sendMessageTarget", leave },
		{ "MonoBehaviour.thisTransform", V(c => c.transform) },
		{ "MonoBehaviour.uiLayout", Self<tk2dUILayout>() },
		{ "MonoBehaviour.listItem", Self<tk2dUIItem>() },
		{ "MonoBehaviour.parentList", leave },
		{ "AllPlayerCreatureUpgradeListItem.playerCreatureUpgradeList", V(c => c.GetComponentInParent<PlayerCreatureUpgradeList>()) },
		{ "PlayerCreatureUpgradeList.allItemsUpgradeLayout", new[] { typeof(tk2dUILayout), typeof(tk2dUIItem), typeof(AllPlayerCreatureUpgradeListItem) } },
		{ "PlayerCreatureUpgradeList.prestigeLayout", new[] { typeof(tk2dUILayout), typeof(PrestigeListItem) } },
		{ "AutoCreatureUpgradeListItem.skillIconPrefab", typeof(tk2dSprite) },
		{ "PowerUpDetailsPopUp.talentItemPrefab", new[] { typeof(PowerUpDetailsPopUpTalentItem), typeof(tk2dUIItem) } },
		{ "AutoCreatureDetailsPopUp.skillItemPrefab", typeof(AutoCreatureDetailsPopUpSkillItem) },
		{ "TournamentPopUp.leaderboardItemPrefab", typeof(TournamentLeaderboardItem) },
		{ "ArtifactItem.enabledLayerLayout", new[] { typeof(tk2dUILayout) } },
		{ "ArtifactItem.disabledLayerLayout", new[] { typeof(tk2dUILayout) } },
		{ "EvolutionPopUp.tabButtons", 3 },
		// One text per family (crab slot), one item per creature of the family's evolution tree, two stats per evolution
		{ "EvolutionPopUp.familyCountText", 3 },
		{ "EvolutionPopUp.familyBonusDamageText", 3 },
		{ "EvolutionPopUp.amethystItems", 6 },
		{ "EvolutionPopUp.emeraldItems", 6 },
		{ "EvolutionPopUp.garnetItems", 6 },
		{ "EvolutionPopUp.evolutionDataInfoStatsText", 2 },
		// A crab's chosen evolution of each tier, two stats per evolution
		{ "PlayerCreatureDetailsPopUp.evolutionItems", 2 },
		{ "PlayerCreatureDetailsPopUp.evolutionDetailsStatsText", 2 },
		{ "EvolutionPopUp.tabs", 3 },
		{ "NotEnoughGemPopUp.items", 2 },
		{ "DailyDungeonRewardsPopUp.crystalParticles", 2 },
		{ "AchievementListItem.starSprites", 5 },
		{ "HelpPopUp.bannerPrefabPath", V(c => "UI/HelpBanner") },
		{ "CreditsPopUp.logoPrefabPath", V(c => "UI/CreditsLogo") },
		{ "CreditsPopUp.creditData", V(c => new[] { new CreditsPopUp.CreditData { titleLocalizedId = "ui_popup_credits_title_developedby", names = new[] { "Evmevan" } } }) },
	};

	// Effects that EffectsManager hands to CFX_SpawnSystem are prefabs that switch themselves off.
	static Table()
	{
		// Each lambda keeps its own name, since a foreach variable is fresh on every pass.
		foreach (var name in new[] { "creatureHitEffect", "creatureDeathEffect", "creatureSpawnEffectA", "creatureSpawnEffectB", "creatureSpawnEffectC",
			"monsterDeathEffect", "fairyActivateEffect", "creatureLevelUpEffect", "autoCreatureLevelUpEffect", "learnSkillEffect", "artifactLevelUpEffect",
			"artifactLevelUpEffect2", "goldenLeechTapEffect", "achievementCollectStarEffect", "specialPowerUpAutoTapEffect", "autoCreatureSpawnEffectA",
			"autoCreatureSpawnEffectB", "autoCreatureSpawnEffectC", "burrowEffect", "queenUnlockEffectA", "queenUnlockEffectB", "queenUnlockEffectC",
			"evolveEffectA", "evolveEffectB", "evolveEffectC", "creatureBloodStainEffect", "autoCreatureBloodStainEffect" })
			Fields["EffectsManager." + name] = V(c => Prefabs.Effect(name));
	}

	// Abstract field types and the class the scenes use for them.
	static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
	{
		{ typeof(Area), typeof(RectangleArea) },
		{ typeof(tk2dBaseSprite), typeof(tk2dSprite) },
		{ typeof(Collider), typeof(BoxCollider) },
		{ typeof(Collider2D), typeof(CircleCollider2D) },
		{ typeof(Renderer), typeof(MeshRenderer) },
	};

	// Components that go with a class on the same object.
	static readonly Dictionary<Type, Type[]> companions = new Dictionary<Type, Type[]>
	{
		{ typeof(SpriteButton), new[] { typeof(tk2dUIItem) } },
		{ typeof(ToggleSprite), new[] { typeof(tk2dSprite) } },
		{ typeof(ThreeModeSprite), new[] { typeof(tk2dSprite) } },
		{ typeof(EvolutionPopUpItem), new[] { typeof(tk2dUIItem) } },
		{ typeof(PlayerCreatureDetailsPopUpEvolutionItem), new[] { typeof(tk2dUIItem) } },
		{ typeof(PowerUpTalentChoiceItem), new[] { typeof(tk2dUIItem), typeof(BoxCollider) } },
		{ typeof(PrestigeListItem), new[] { typeof(tk2dUILayout) } },
		{ typeof(CrystalParticle), new[] { typeof(tk2dSprite), typeof(ExplosionParticle) } },
		{ typeof(RestorePurchasesListItem), new[] { typeof(tk2dUILayout) } },
		{ typeof(Tongue), new[] { typeof(Animation), typeof(TongueReach) } },
		{ typeof(tk2dTextMesh), new[] { typeof(MeshRenderer) } },
		{ typeof(tk2dUIScrollableArea), new[] { typeof(tk2dUILayout) } },
	};

	// Stand-in classes whose references are wired like the game's.
	public static readonly HashSet<Type> WiredStubTypes = new HashSet<Type> { typeof(tk2dUIScrollableArea), typeof(tk2dUIScrollbar), typeof(tk2dUIMultipleProgressBar) };

	// Work done after a class is added and wired.
	public static readonly Dictionary<Type, Action<Component>> Setup = new Dictionary<Type, Action<Component>>
	{
		{ typeof(Tongue), c => Scenes.AddTongueClips(c.GetComponent<Animation>()) },
		// The tongue's catch area: 200 px wide, from the mouth 500 px down over the crabs' way up
		{ typeof(TongueColliderDetection), c => Scenes.AddTrigger(c, new Vector2(200f, 500f), new Vector2(0f, -250f)) },
		// The blast grows (scale 0 to 1) to 250 px around the dead monster's body
		{ typeof(MonsterDeathExplosion), c => { var blast = c.gameObject.AddComponent<CircleCollider2D>(); blast.isTrigger = true; blast.radius = 250f; } },
		// Effects are saved inactive: VisualEffect.PlayEffect shows them, OnFinished and Hide hide them again
		{ typeof(VisualEffect), c => c.gameObject.SetActive(false) },
		// The intro is saved inactive: IntroductionController.Play shows it on the first run only
		{ typeof(IntroductionController), c => c.gameObject.SetActive(false) },
		{ typeof(UIManager), c => Scenes.Nest(((UIManager)c).layoutMenuContent, "uiPlayerCreatureList", "uiAutoCreatureList", "uiPowerUpList", "uiArtifactList", "uiShop") },
		// The artifact tab shows the family damage summary; the shop list holds the restore purchases row (ShopMenuList.InitListItems keeps it)
		{ typeof(ArtifactUpgradeList), c => Wiring.Add(Scenes.Child(c, "artifactDamageListItem", Vector3.zero).gameObject, typeof(ArtifactDamageListItem), 1) },
		{ typeof(ShopMenuList), c => ((ShopMenuList)c).scrollableArea.ContentLayoutContainer.AddLayout(
			Wiring.Add(Scenes.Child(c, "restorePurchasesListItem", Vector3.zero).gameObject, typeof(RestorePurchasesListItem), 1).GetComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem()) },
		{ typeof(ArtifactItem), c => { Scenes.Nest(((ArtifactItem)c).enabledLayerLayout, "thumbnailIcon", "nameText", "levelText", "upgradeButton"); Scenes.Nest(((ArtifactItem)c).disabledLayerLayout, "nameTextDisabled"); } },
		{ typeof(MonsterAnimationController), c => Scenes.AddMonsterClips(((MonsterAnimationController)c).thisAnimation) },
		{ typeof(AllPlayerCreatureUpgradeListItem), c => Scenes.Nest(((AllPlayerCreatureUpgradeListItem)c).extraUpgradeButtonsContainer.transform, "extraUpgradeButtons") },
		{ typeof(AutoCreatureUpgradeListItem), c => Scenes.Nest(((AutoCreatureUpgradeListItem)c).extraUpgradeButtonsContainer.transform, "extraUpgradeButtons") },
		{ typeof(EvolutionPopUp), c => Scenes.EvolutionBook((EvolutionPopUp)c) },
		{ typeof(AutoCreatureDetailsPopUp), c => { var p = (AutoCreatureDetailsPopUp)c; Scenes.Nest(p.digAvailableGroup.transform, "digStartButton"); Scenes.Nest(p.digCompleteGroup.transform, "digCollectButton"); Scenes.Nest(p.digProgressGroup.transform, "digRemainingTimeText"); } },
	};

	/// <summary>
	/// A mapped type applies to the type itself, or to a subclass only when that subclass is
	/// abstract. A Collider2D field gets a CircleCollider2D; a field of a concrete subclass keeps
	/// its own type.
	/// </summary>
	public static Type Concrete(Type type)
	{
		for (var t = type; t != null; t = t.BaseType)
			if (concrete.TryGetValue(t, out var c) && (type.IsAbstract || t == type)) return c;
		return type;
	}

	/// <summary>
	/// This walks the class and its bases up to MonoBehaviour, the class's own companions first. A
	/// CrystalParticle, for example, brings a tk2dSprite and an ExplosionParticle.
	/// </summary>
	public static IEnumerable<Type> CompanionsOf(Type type)
	{
		for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			if (companions.TryGetValue(t, out var list)) foreach (var c in list) yield return c;
	}

	/// <summary>
	/// The most derived class's rule wins. Keys use the bare class name, so classes with the same
	/// name share rules. Null means there is no rule.
	/// </summary>
	public static object RuleFor(Type type, string field)
	{
		for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			if (Fields.TryGetValue(t.Name + "." + field, out var rule)) return rule;
		return null;
	}

	// Field types that share one scene object unless the table says otherwise.
	public static object TypeDefault(Type fieldType)
	{
		// A Camera field without a rule gets the UI camera; every other type gets nothing.
		if (fieldType == typeof(Camera)) return Shared("UICamera");
		return null;
	}
}
