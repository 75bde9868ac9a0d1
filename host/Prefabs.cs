/*
 * Builds blank prefabs for the game from its settings files and from fixed lists in this class.
 * RegisterAll, run once a process from GameHost.Boot, registers creature, monster and background
 * prefabs at the Resources paths named in the JSON settings, plus two UI prefabs. PoolDefinitions
 * and PopUps build fresh prefabs for each Main scene and record them in perScene. DropSceneMade
 * destroys those when the next Main scene is built. Effect prefabs are cached by name instead, and
 * rebuilt only after one has been destroyed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// The prefabs the code instantiates or pools: creatures and monsters at their Resources paths (registered with the
// engine stand-in), the named pools of ObjectPoolManager, the pop-ups of PopUpManager and the effects. Art is blank.
static class Prefabs
{
	/// <summary>
	/// Drop prefabs live on this layer; the drops manager's mask for it is 1 &lt;&lt; 8, which is
	/// 256.
	/// </summary>
	public const int DropsLayer = 8;
	/// <summary>
	/// Cache of effect prefabs by name; an entry whose object was destroyed compares equal to null
	/// and is rebuilt.
	/// </summary>
	static readonly Dictionary<string, GameObject> effects = new Dictionary<string, GameObject>();
	/// <summary>
	/// Objects made for the current Main scene, destroyed by DropSceneMade.
	/// </summary>
	static readonly List<GameObject> perScene = new List<GameObject>();

	public static void RegisterAll()
	{
		// Each "creature" path in the creature settings becomes a prefab named after the path's
		// last segment.
		foreach (var path in SettingsStrings("Settings/CreatureSettings.json", "creature"))
			EngineHost.RegisterPrefab(path, CreaturePrefab(Path.GetFileName(path)));
		// Every JSON file under Settings/Areas is searched. A path ending in "Boss" gets a
		// 200-pixel body, and any other monster gets 120.
		foreach (var path in SettingsStrings("Settings/Areas", "monstersPrefabPath", "bossPrefabPath", "goldenMonsterPrefabPath"))
			EngineHost.RegisterPrefab(path, MonsterPrefab(Path.GetFileName(path), path.EndsWith("Boss") ? 200f : 120f));
		// A pixels-per-unit of 1 makes the sprite 640 by 1136 world units, exactly one screen.
		foreach (var path in SettingsStrings("Settings/Areas", "background")) // a screen-sized tile, BackgroundManager.tileSize tall
			EngineHost.RegisterPrefab(path, Sprite.Create(new Texture2D(GameHost.ScreenWidth, GameHost.ScreenHeight) { name = Path.GetFileName(path) },
				new Rect(0f, 0f, GameHost.ScreenWidth, GameHost.ScreenHeight), new Vector2(0.5f, 0.5f), 1f));
		EngineHost.RegisterPrefab("UI/HelpBanner", EngineHost.NewPrefab("HelpBanner"));
		EngineHost.RegisterPrefab("UI/CreditsLogo", EngineHost.NewPrefab("CreditsLogo"));
	}

	// Every string value of the named properties in the settings file(s) under the Resources folder.
	static IEnumerable<string> SettingsStrings(string relativePath, params string[] properties)
	{
		// The path may name a folder, searched for .json files at any depth, or a single file; if
		// neither exists, nothing is returned.
		string root = EngineHost.ResourcesRoot;
		string full = Path.Combine(root, relativePath);
		var files = Directory.Exists(full) ? Directory.GetFiles(full, "*.json", SearchOption.AllDirectories) : File.Exists(full) ? new[] { full } : new string[0];
		// Matching properties are found at any depth. An array gives each of its strings, empty or
		// null values are dropped, duplicates are removed, and ToList reads every file at once.
		return files.SelectMany(f => ((JContainer)JToken.Parse(File.ReadAllText(f))).Descendants().OfType<JProperty>())
			.Where(p => properties.Contains(p.Name))
			.SelectMany(p => p.Value.Type == JTokenType.Array ? p.Value.Values<string>() : new[] { (string)p.Value })
			.Where(s => !string.IsNullOrEmpty(s)).Distinct().ToList();
	}

	/// <summary>
	/// A bare prefab with the given components added in order through Wiring.
	/// </summary>
	static GameObject New(string name, params Type[] components)
	{
		var go = EngineHost.NewPrefab(name);
		foreach (var type in components) Wiring.Add(go, type, 0);
		return go;
	}

	static GameObject CreaturePrefab(string name)
	{
		// Creatures are tagged "Creature" with a 15-pixel collider, the same as the pooled nuke
		// crab and hidden crabs.
		var go = EngineHost.NewPrefab(name);
		go.tag = "Creature";
		go.AddComponent<CircleCollider2D>().radius = 15f;
		AddComponents(go, typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(Creature));
		return go;
	}

	static GameObject MonsterPrefab(string name, float radius)
	{
		var go = EngineHost.NewPrefab(name);
		go.AddComponent<CircleCollider2D>().radius = radius;
		AddComponents(go, typeof(Monster));
		// The monster's bodyRadius is kept equal to its collider radius.
		go.GetComponent<Monster>().bodyRadius = radius;
		return go;
	}

	static void AddComponents(GameObject go, params Type[] components)
	{
		foreach (var type in components) Wiring.Add(go, type, 0);
	}

	// An effect that CFX_SpawnSystem clones: a VisualEffect switches the clone off when it has played.
	public static GameObject Effect(string name)
	{
		// Names starting with "evolveEffect" get EvolveEffect and all others VisualEffect; a
		// cached prefab is reused unless it has been destroyed.
		if (!effects.TryGetValue(name, out var go) || go == null) effects[name] = go = New(name, name.StartsWith("evolveEffect") ? typeof(EvolveEffect) : typeof(VisualEffect));
		return go;
	}

	static GameObject DropPrefab(string name, Type drop, float radius)
	{
		var go = EngineHost.NewPrefab(name);
		// The layer is set so the drops manager's layer mask finds these colliders.
		go.layer = DropsLayer;
		go.AddComponent<CircleCollider2D>().radius = radius;
		AddComponents(go, typeof(tk2dSprite), typeof(ExplosionParticle), drop);
		if (drop == typeof(Fairy) || drop == typeof(OfferFairy)) ((Drop)go.GetComponent(drop)).autoPickupTime = 0f; // fairies fly their 25 s path until tapped
		return go;
	}

	// ObjectPoolManager.poolDefinitions: the named pools the game takes its texts, drops and effects from.
	public static ObjectPoolManager.PoolDefinition[] PoolDefinitions()
	{
		// Each call makes new prefabs, since every Main scene gets its own set; fairies get a
		// 60-pixel collider and other drops 30.
		var pools = new Dictionary<string, GameObject>
		{
			{ "DisplayText", New("DisplayText", typeof(DisplayTextWithTimer)) },
			{ "DamageNumber", New("DamageNumber", typeof(tk2dTextMesh), typeof(FloatingText)) },
			{ "CriticalDamageNumber", New("CriticalDamageNumber", typeof(tk2dTextMesh), typeof(FloatingText)) },
			{ "DodgeText", DodgeText() },
			{ "CoinAmount", New("CoinAmount", typeof(tk2dTextMesh), typeof(FloatingText)) },
			{ "ProgressRulerText", New("ProgressRulerText", typeof(tk2dTextMesh)) },
			{ "Coin", DropPrefab("Coin", typeof(Coin), 30f) },
			{ "Gem", DropPrefab("Gem", typeof(Gem), 30f) },
			{ "Relic", DropPrefab("Relic", typeof(Relic), 30f) },
			{ "Fairy", DropPrefab("Fairy", typeof(Fairy), 60f) },
			{ "OfferFairy", DropPrefab("OfferFairy", typeof(OfferFairy), 60f) },
			{ "CoinEffect", New("CoinEffect", typeof(tk2dSprite), typeof(ExplosionParticle), typeof(CoinParticle)) },
			{ "PrestigeRelicEffect", New("PrestigeRelicEffect", typeof(ExplosionParticle), typeof(RelicParticle)) },
			{ "RelicEffect", New("RelicEffect", typeof(ExplosionParticle), typeof(RelicParticle)) },
			{ "CrystalParticle", New("CrystalParticle", typeof(tk2dSprite), typeof(ExplosionParticle), typeof(CrystalParticle)) },
			{ "NukePowerUp_Child", NukeChild() },
		};
		// Effects that follow the object they are attached to, each with the same single
		// component.
		foreach (var name in new[] { "SpinningGlowEffect", "GeneticSplit_BubbleShield", "GeneticSplit_BubbleShield_Queen", "ColossalCrab_CommanderAura",
			"ColossalCrab_CommanderAura_Queen", "QueenFrenzy", "ShadowSwarm_AmethystSwarm", "ShadowSwarm_EmeraldSwarm", "ShadowSwarm_GarnetSwarm" })
			pools[name] = New(name, typeof(AttachedEffect));
		// Recorded before pooling, so the next Main scene destroys these prefabs.
		AddSceneMade(pools.Values);
		// Fairies fly their path around the top of the screen and the Colossal Crab's crablings run up the play field, so their pools move with the camera.
		var fairyArea = Scenes.Child((Transform)Scenes.Shared("GameCameraContainer"), "fairyArea", new Vector3(0f, GameHost.ScreenHeight / 2, 0f));
		// Every pool starts with three objects. Fairy and OfferFairy pool under fairyArea, 568
		// pixels above the camera's middle; the nuke crab pools under the camera container; the
		// rest have no parent.
		return pools.Select(p => new ObjectPoolManager.PoolDefinition { name = p.Key, prefab = p.Value, initialSize = 3, parent = p.Key.EndsWith("Fairy") ? fairyArea : p.Key == "NukePowerUp_Child" ? (Transform)Scenes.Shared("GameCameraContainer") : null }).ToArray();
	}

	static GameObject NukeChild()
	{
		// Pooled like a creature: tagged, with a 15-pixel collider, but driven by SpecialCreature.
		var go = EngineHost.NewPrefab("NukePowerUp_Child");
		go.tag = "Creature";
		go.AddComponent<CircleCollider2D>().radius = 15f;
		AddComponents(go, typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(SpecialCreature));
		return go;
	}

	// A scripted crab of the scene (the Colossal Crab, the charger crab): hidden until its skill shows it, it hits like a crab.
	public static Transform HiddenCrab(Component parent, string name, float radius, params Type[] components)
	{
		// The crab starts inactive under its parent; SpecialCreature is added before the other
		// components.
		var t = Scenes.Child(parent, name, Vector3.zero);
		t.gameObject.SetActive(false);
		t.gameObject.tag = "Creature";
		t.gameObject.AddComponent<CircleCollider2D>().radius = radius;
		AddComponents(t.gameObject, components.Prepend(typeof(SpecialCreature)).ToArray());
		return t;
	}

	// A dodge shows the same words each time: the prefab holds them.
	static GameObject DodgeText()
	{
		var go = New("DodgeText", typeof(tk2dTextMesh), typeof(FloatingText));
		// The words are set on the prefab, so each pooled copy starts with them.
		go.GetComponent<tk2dTextMesh>().text = "Dodge";
		return go;
	}

	// PopUpManager's keys, each with the class of its prefab.
	static readonly (PopUpManager.PopUpType type, Type popUp)[] popUps =
	{
		(PopUpManager.PopUpType.MENU, typeof(MenuPopUp)),
		(PopUpManager.PopUpType.SETTINGS, typeof(SettingsPopUp)),
		(PopUpManager.PopUpType.ACHIEVEMENTS, typeof(AchievementsPopUp)),
		(PopUpManager.PopUpType.EVOLUTIONS, typeof(EvolutionPopUp)),
		(PopUpManager.PopUpType.CRYSTAL, typeof(CrystalsPopUp)),
		(PopUpManager.PopUpType.STATISTICS, typeof(StatisticsPopUp)),
		(PopUpManager.PopUpType.CREDITS, typeof(CreditsPopUp)),
		(PopUpManager.PopUpType.HELP, typeof(HelpPopUp)),
		(PopUpManager.PopUpType.FOLLOW_US, typeof(FollowUsPopUp)),
		(PopUpManager.PopUpType.PLAYER_CREATURE_DETAILS, typeof(PlayerCreatureDetailsPopUp)),
		(PopUpManager.PopUpType.AUTO_CREATURE_DETAILS, typeof(AutoCreatureDetailsPopUp)),
		(PopUpManager.PopUpType.POWERUP_DETAILS, typeof(PowerUpDetailsPopUp)),
		(PopUpManager.PopUpType.ARTIFACT_DETAILS, typeof(ArtifactPopUp)),
		(PopUpManager.PopUpType.PRESTIGE, typeof(PrestigePopUp)),
		(PopUpManager.PopUpType.DAILY_DUNGEON, typeof(DailyDungeonPopUp)),
		(PopUpManager.PopUpType.NOT_ENOUGH_GEM, typeof(NotEnoughGemPopUp)),
		(PopUpManager.PopUpType.DAILY_DUNGEON_REWARD, typeof(DailyDungeonRewardsPopUp)),
		(PopUpManager.PopUpType.OFFLINE_GOLD, typeof(OfflineGoldPopUp)),
		(PopUpManager.PopUpType.MONSTER_GOLD_BOOST, typeof(MonsterGoldBoostPopUp)),
		(PopUpManager.PopUpType.FAIRY_AD, typeof(FairyAdPopUp)),
		(PopUpManager.PopUpType.GENERAL_MESSAGE, typeof(GeneralMessagePopUp)),
		(PopUpManager.PopUpType.WELCOME_MESSAGE, typeof(WelcomeMessagePopUp)),
		(PopUpManager.PopUpType.RATE_APP, typeof(RateAppPopUp)),
		(PopUpManager.PopUpType.RESTART, typeof(RestartPopUp)),
		(PopUpManager.PopUpType.CHANGE_ACCOUNT, typeof(ChangeAccountPopUp)),
		(PopUpManager.PopUpType.ERROR, typeof(GeneralMessagePopUp)),
		(PopUpManager.PopUpType.FAIRY_OFFER, typeof(FairyOfferPopUp)),
		(PopUpManager.PopUpType.INTERNET_REQUIRED, typeof(GeneralMessagePopUp)),
		(PopUpManager.PopUpType.TOURNAMENT, typeof(TournamentPopUp)),
		(PopUpManager.PopUpType.FAIRY_OFFER_SPECIAL, typeof(FairyOfferPopUp)),
		(PopUpManager.PopUpType.FAIRY_OFFER_CHARGER_CRAB, typeof(FairyOfferPopUp)),
		(PopUpManager.PopUpType.FAIRY_OFFER_IAP_DISCOUNT, typeof(FairyOfferPopUp)),
		(PopUpManager.PopUpType.FAIRY_OFFER_IAP_BUNDLE, typeof(FairyBundleOfferPopUp)),
		(PopUpManager.PopUpType.FAIRY_OFFER_CLAW_OF_MIDAS, typeof(FairyOfferPopUp)),
		(PopUpManager.PopUpType.SPECIAL_CREATURE_DETAILS, typeof(SpecialCreatureDetailsPopUp)),
		(PopUpManager.PopUpType.EVMEVAN_CRAB_LIMITED_OFFER, typeof(EvmevanCrabOfferPopUp)),
		(PopUpManager.PopUpType.RESTORE_SUCCESSFUL, typeof(GeneralMessagePopUp)),
		(PopUpManager.PopUpType.GIFT, typeof(GiftPopUp)),
	};

	/// <summary>
	/// The keys in table order; PopUpManager gets this order both as its keys and as its init
	/// order.
	/// </summary>
	public static PopUpManager.PopUpType[] PopUpTypes { get { return popUps.Select(p => p.type).ToArray(); } }

	// Buttons wired in the editor to a method of their pop-up through tk2dUIItem.sendMessageTarget (field or child name, method).
	static readonly Dictionary<Type, (string button, string method)[]> messageButtons = new Dictionary<Type, (string, string)[]>
	{
		{ typeof(MenuPopUp), new[] { ("settingsButton", "ShowSettingsPopUp"), ("achievementsButton", "ShowAchievementsPopUp"), ("evolutionButton", "ShowEvolutionPopUp"),
			("crystalsButton", "ShowCrystalsPopUp"), ("statisticsButton", "ShowStatisticsPopUp"), ("creditsButton", "ShowCreditsPopUp"), ("helpButton", "ShowHelpPopUp"),
			("followUsButton", "ShowFollowUsPopUp"), ("gameServiceAchievementsButton", "ShowGameServiceAchievementUI"), ("moreGamesButton", "ShowMoreGames"),
			("rateAppButton", "OpenRateAppUrl") } },
		{ typeof(FollowUsPopUp), new[] { ("facebookButton", "OpenFacebookUrl"), ("twitterButton", "OpenTwitterUrl"), ("youtubeButton", "OpenYoutubeUrl"), ("instagramButton", "OpenInstagramUrl") } },
		{ typeof(AutoCreatureDetailsPopUp), new[] { ("digStartButton", "DigStartButtonClickHandler"), ("digCollectButton", "DigCollectButtonClickHandler") } },
	};

	/// <summary>
	/// One prefab per table entry, in the same order as PopUpTypes, so keys and prefabs pair up by
	/// index. Keys that share a class still get separate prefabs, named after their key.
	/// </summary>
	public static PopUp[] PopUps()
	{
		var result = popUps.Select(p => PopUpPrefab(p.type.ToString(), p.popUp)).ToArray();
		AddSceneMade(result.Select(p => p.gameObject));
		return result;
	}

	static PopUp PopUpPrefab(string name, Type type)
	{
		var go = EngineHost.NewPrefab(name);
		go.SetActive(false); // saved inactive: PopUpManager's Init is then their only one (Awake waits for the first show)
		var popUp = (PopUp)Wiring.Add(go, type, 0);
		// Only the pop-up classes listed in messageButtons get editor-style send-message buttons.
		if (messageButtons.TryGetValue(type, out var buttons))
			foreach (var (button, method) in buttons) MessageButton(popUp, button, method);
		return popUp;
	}

	/// <summary>
	/// A public field of that name holding a component with a tk2dUIItem is reused. Otherwise a new
	/// child named after the button gets a fresh item, and the field is left unchanged.
	/// </summary>
	public static void MessageButton(Component target, string button, string method)
	{
		var field = target.GetType().GetField(button);
		var existing = field == null ? null : field.GetValue(target) as Component;
		var item = existing != null ? existing.GetComponent<tk2dUIItem>() : null;
		if (item == null)
		{
			var child = new GameObject(button);
			child.transform.SetParent(target.transform, false);
			item = child.AddComponent<tk2dUIItem>();
		}
		item.sendMessageTarget = target.gameObject;
		item.SendMessageOnClickMethodName = method;
	}

	// Prefabs made for one "Main" scene go when the next one is built.
	static void AddSceneMade(IEnumerable<GameObject> made)
	{
		// Destroyed objects are dropped first, so the list does not grow across scenes.
		perScene.RemoveAll(go => go == null);
		perScene.AddRange(made);
	}

	public static void DropSceneMade()
	{
		// Objects already destroyed are skipped, and the list is emptied for the next scene.
		foreach (var go in perScene) if (go != null) Object.Destroy(go);
		perScene.Clear();
	}
}
