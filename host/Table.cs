using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// What the code cannot infer about the scenes: array lengths, concrete classes, companion components,
// settings to load, shared objects and the few values that matter. Keys are "Class.field" (base classes apply too).
static class Table
{
	public sealed class Leave { }
	static readonly Leave leave = new Leave();
	static Func<Component, object> V(Func<Component, object> f) { return f; }
	static Func<Component, object> Shared(string name) { return c => Scenes.Shared(name); }
	static Func<Component, object> Load<T>(string path) where T : Object { return c => Resources.Load<T>(path); }
	static Type[] Many(int n, Type t) { return Enumerable.Repeat(t, n).ToArray(); }
	static Func<Component, object> Self<T>() where T : Component { return c => c.GetComponent<T>() ?? c.gameObject.AddComponent<T>(); }
	static UIManager UI { get { return Object.FindObjectOfType<UIManager>(); } }
	static PlayerCreatureUpgradeList PlayerList { get { return UI.uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>(); } }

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
		{ "GameManager.testCreature", typeof(SpecialCreature) },
		{ "BackgroundManager.tileSize", V(c => 256f) },
		{ "BackgroundManager.backgroundTilePrefab", typeof(SpriteRenderer) },
		{ "ProgressRuler.numberOfMetrics", V(c => 5) },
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
		{ "NukePowerUp.crabTransform", new[] { typeof(SpecialCreature), typeof(tk2dSpriteAnimator) } },
		{ "NukePowerUp.crabClawTransform", typeof(tk2dSpriteAnimator) },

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
		{ "AllPlayerCreatureUpgradeListItem.extraUpgradeButtons", 3 },
		{ "AutoCreatureUpgradeListItem.extraUpgradeButtons", 3 },
		{ "CrystalManager.amethystCrystalSprites", 10 },
		{ "CrystalManager.emeraldCrystalSprites", 10 },
		{ "CrystalManager.garnetCrystalSprites", 10 },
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
		{ "EvolutionPopUp.tabButtons", 3 },
		{ "EvolutionPopUp.tabs", 3 },
		{ "NotEnoughGemPopUp.items", 3 },
		{ "AchievementListItem.starSprites", 5 },
		{ "HelpPopUp.bannerPrefabPath", V(c => "UI/HelpBanner") },
		{ "CreditsPopUp.logoPrefabPath", V(c => "UI/CreditsLogo") },
	};

	// Effects that EffectsManager hands to CFX_SpawnSystem are prefabs that switch themselves off.
	static Table()
	{
		foreach (var name in new[] { "creatureHitEffect", "creatureDeathEffect", "creatureSpawnEffectA", "creatureSpawnEffectB", "creatureSpawnEffectC",
			"monsterDeathEffect", "fairyActivateEffect", "creatureLevelUpEffect", "autoCreatureLevelUpEffect", "learnSkillEffect", "artifactLevelUpEffect",
			"artifactLevelUpEffect2", "goldenLeechTapEffect", "achievementCollectStarEffect", "specialPowerUpAutoTapEffect", "autoCreatureSpawnEffectA",
			"autoCreatureSpawnEffectB", "autoCreatureSpawnEffectC", "burrowEffect", "queenUnlockEffectA", "queenUnlockEffectB", "queenUnlockEffectC",
			"evolveEffectA", "evolveEffectB", "evolveEffectC", "creatureBloodStainEffect", "autoCreatureBloodStainEffect" })
		{
			string effect = name;
			Fields["EffectsManager." + name] = V(c => Prefabs.Effect(effect));
		}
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
		{ typeof(PowerUpTalentChoiceItem), new[] { typeof(tk2dUIItem), typeof(BoxCollider) } },
		{ typeof(PrestigeListItem), new[] { typeof(tk2dUILayout) } },
		{ typeof(Tongue), new[] { typeof(Animation) } },
		{ typeof(tk2dTextMesh), new[] { typeof(MeshRenderer) } },
		{ typeof(tk2dUIScrollableArea), new[] { typeof(tk2dUILayout) } },
	};

	// Stand-in classes whose references are wired like the game's.
	public static readonly HashSet<Type> WiredStubTypes = new HashSet<Type> { typeof(tk2dUIScrollableArea), typeof(tk2dUIScrollbar), typeof(tk2dUIMultipleProgressBar) };

	// Work done after a class is added and wired.
	public static readonly Dictionary<Type, Action<Component>> Setup = new Dictionary<Type, Action<Component>>
	{
		{ typeof(Tongue), c => Scenes.AddTongueClips(c.GetComponent<Animation>()) },
		{ typeof(UIManager), c => Scenes.Nest(((UIManager)c).layoutMenuContent, "uiPlayerCreatureList", "uiAutoCreatureList", "uiPowerUpList", "uiArtifactList", "uiShop") },
		{ typeof(MonsterAnimationController), c => Scenes.AddMonsterClips(((MonsterAnimationController)c).thisAnimation) },
	};

	public static Type Concrete(Type type)
	{
		for (var t = type; t != null; t = t.BaseType)
			if (concrete.TryGetValue(t, out var c) && (type.IsAbstract || t == type)) return c;
		return type;
	}

	public static IEnumerable<Type> CompanionsOf(Type type)
	{
		for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			if (companions.TryGetValue(t, out var list)) foreach (var c in list) yield return c;
	}

	public static object RuleFor(Type type, string field)
	{
		for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			if (Fields.TryGetValue(t.Name + "." + field, out var rule)) return rule;
		return null;
	}

	// Field types that share one scene object unless the table says otherwise.
	public static object TypeDefault(Type fieldType)
	{
		if (fieldType == typeof(Camera)) return Shared("UICamera");
		return null;
	}
}
