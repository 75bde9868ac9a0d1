using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

// The scene builders: the first scene ("Loading", holding LoadingManager), "Main", "Blank" and the plugin demo scenes.
static class Scenes
{
	/// <summary>
	/// These are objects that later code refers to by name. Shared answers null for an unknown name
	/// or a destroyed object.
	/// </summary>
	static readonly Dictionary<string, Object> shared = new Dictionary<string, Object>();
	/// <summary>
	/// These are built with the first scene; BuildMain leaves them out, so each exists once.
	/// </summary>
	static readonly Type[] loadingSceneSingletons = { typeof(LoadingManager), typeof(AudioManager), typeof(CloudSaveManager) };

	public static Object Shared(string name) { return shared.TryGetValue(name, out var o) && o != null ? o : null; }

	public static void RegisterAll()
	{
		EngineHost.RegisterScene(GameHost.FirstScene, BuildLoading);
		EngineHost.RegisterScene("Main", BuildMain);
		EngineHost.RegisterScene("Blank", () => new GameObject("Blank").AddComponent<BlankScene>());
		EngineHost.RegisterScene("gameservicedemoscript", () => new GameObject("gameservicedemoscript").AddComponent<gameservicedemoscript>());
		EngineHost.RegisterScene("FBDemo", () => new GameObject("FBDemo").AddComponent<FBDemo>());
	}

	static void BuildLoading()
	{
		shared["LoadingCamera"] = NewCamera("LoadingCamera", Vector3.zero, false);
		// An AudioMapper already present is kept and not mapped again.
		if (Object.FindObjectOfType<AudioMapper>() == null) MapAudio(new GameObject("AudioMapper").AddComponent<AudioMapper>());
		foreach (var type in loadingSceneSingletons) Wiring.Add(new GameObject(type.Name), type, 0);
	}

	// The clip of every Audio, Music and LoopAudio id, as the editor fills AudioMapper (clips are placeholders).
	static void MapAudio(AudioMapper mapper)
	{
		// Ids and paths pair up by index: the clip of m_audioIds[i] is m_audioPaths[i].
		mapper.m_audioIds = (Audio[])Enum.GetValues(typeof(Audio));
		mapper.m_audioPaths = mapper.m_audioIds.Select(id => "Audio/" + id + ".wav").ToArray();
		mapper.m_musicIds = (Music[])Enum.GetValues(typeof(Music));
		mapper.m_musicPaths = mapper.m_musicIds.Select(id => "Music/" + id + ".ogg").ToArray();
		mapper.m_loopAudioIds = (LoopAudio[])Enum.GetValues(typeof(LoopAudio));
		mapper.m_loopAudioPaths = mapper.m_loopAudioIds.Select(id => "Audio/" + id + ".wav").ToArray();
	}

	static void BuildMain()
	{
		// This runs first, so the pools and pop-ups the previous "Main" made are gone before this
		// one wires new ones.
		Prefabs.DropSceneMade();
		var container = new GameObject("GameCameraContainer").transform;
		shared["GameCameraContainer"] = container;
		var gameCamera = NewCamera("GameCamera", new Vector3(0f, 0f, -10f), true);
		gameCamera.transform.SetParent(container, false);
		shared["GameCamera"] = gameCamera;
		var tapArea = new GameObject("TapArea").AddComponent<BoxCollider>();
		// The tap collider covers the whole 640 x 1136 screen and is 10 deep.
		tapArea.size = new Vector3(GameHost.ScreenWidth, GameHost.ScreenHeight, 10f);
		tapArea.transform.SetParent(container, false);
		shared["TapArea"] = tapArea;
		shared["UICamera"] = NewCamera("UICamera", new Vector3(0f, 0f, -10f), false);
		new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();

		// Every MonoSingleton of the game, the HUD first (the tutorial points at its buttons).
		var singletons = typeof(GameManager).Assembly.GetTypes()
			.Where(t => !t.IsAbstract && IsMonoSingleton(t) && !loadingSceneSingletons.Contains(t))
			.OrderBy(t => t == typeof(UIManager) ? 0 : 1).ThenBy(t => t.Name);
		// The order is UIManager first, then by class name, so the build order is the same on
		// every run.
		foreach (var type in singletons) Wiring.Add(new GameObject(type.Name), type, 0);
	}

	static bool IsMonoSingleton(Type t)
	{
		// Any base at any depth that is a MonoSingleton<> counts.
		for (var b = t.BaseType; b != null; b = b.BaseType)
			if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(MonoSingleton<>)) return true;
		return false;
	}

	static Camera NewCamera(string name, Vector3 position, bool main)
	{
		var camera = new GameObject(name).AddComponent<Camera>();
		camera.orthographic = true;
		// Half the screen height, 568, makes one world unit one screen pixel.
		camera.orthographicSize = GameHost.ScreenHeight / 2f;
		camera.transform.localPosition = position;
		if (main) camera.gameObject.tag = "MainCamera";
		return camera;
	}

	public static Transform Child(Component parent, string name, Vector3 localPosition)
	{
		var t = new GameObject(name).transform;
		t.SetParent(parent.transform, false);
		t.localPosition = localPosition;
		return t;
	}

	public static RectangleArea Area(Component parent, string name, Vector3 localPosition, float width, float height)
	{
		var area = Child(parent, name, localPosition).gameObject.AddComponent<RectangleArea>();
		area.width = width;
		area.height = height;
		area.view = View2D.XY;
		return area;
	}

	// Moves the objects of the named fields of the parent's owner under the parent (as the scene nested them).
	public static void Nest(Component parent, params string[] fields)
	{
		// The owner is the first component on the parent's parent that declares every named field;
		// if there is none, this throws.
		var owner = parent.transform.parent.GetComponents<Component>().First(c => fields.All(f => c.GetType().GetField(f) != null));
		foreach (var field in fields)
		{
			// An array moves each of its objects. Null entries, and values that are neither a
			// GameObject nor a Component, stay where they are.
			var value = owner.GetType().GetField(field).GetValue(owner);
			foreach (var item in value is Array array ? array.Cast<object>() : new[] { value })
			{
				var t = item is GameObject go ? go.transform : (item as Component)?.transform;
				if (t != null) t.SetParent(parent.transform, false);
			}
		}
	}

	// The evolution book: each family's tab holds an item for every evolution of that family's crab, keyed by its creature;
	// the info panel holds the tapped evolution's name and stats.
	public static void EvolutionBook(EvolutionPopUp book)
	{
		var families = new[] { book.amethystItems, book.emeraldItems, book.garnetItems };
		for (int i = 0; i < families.Length; i++)
		{
			// Tab i is family i, so amethyst, emerald and garnet are PlayerCreatures 0, 1 and 2.
			// Each family needs at least as many keys as items (6), or keys[j] throws.
			var keys = EvolutionKeys(CreatureSettings.Instance.PlayerCreatures[i].evolutions).ToArray();
			for (int j = 0; j < families[i].Length; j++)
			{
				families[i][j].shortKey = keys[j];
				families[i][j].transform.SetParent(book.tabs[i], false);
			}
		}
		Nest(book.evolutionDataInfoObject.transform, "evolutionDataInfoSprite", "evolutionDataInfoNameText", "evolutionDataInfoStatsText");
	}

	static IEnumerable<string> EvolutionKeys(EvolutionSettings evolutions)
	{
		// Tier choices come first, then each branch's keys in turn, depth first.
		return evolutions.tiers.SelectMany(t => t.evolutionChoices).Select(e => e.creatureData.shortKey)
			.Concat(evolutions.branches.SelectMany(EvolutionKeys));
	}

	// The tongue's attack clips; each ends with the TongueAttackEnd event.
	public static void AddTongueClips(Animation animation)
	{
		// There are five clips, TongueAttack1 to TongueAttack5, each 1.5 s with TongueAttackEnd at
		// its very end.
		for (int i = 1; i <= 5; i++)
			animation.AddClip(new AnimationClip("TongueAttack" + i, 1.5f, AnimationClip.Event("TongueAttackEnd", 1.5f)), "TongueAttack" + i);
	}

	public static void AddTrigger(Component c, Vector2 size, Vector2 offset)
	{
		var box = c.gameObject.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = size;
		box.offset = offset;
	}

	public static void AddMonsterClips(Animation animation)
	{
		// A controller with no Animation gets no clips. Otherwise idle lasts 2 s and each hit 0.3
		// s.
		if (animation == null) return;
		foreach (var name in new[] { "idle", "hit_left", "hit_right" })
			animation.AddClip(new AnimationClip(name, name == "idle" ? 2f : 0.3f), name);
	}
}

// The tongue's animation would swing the catch areas out over the crabs during an attack only (clips here have no curves).
public class TongueReach : MonoBehaviour
{
	void LateUpdate()
	{
		var tongue = GetComponent<Tongue>();
		// The catch areas are enabled only while the tongue attacks.
		foreach (var detector in tongue.detectors) detector.GetComponent<Collider2D>().enabled = tongue.IsAttacking;
	}
}

// What the "Blank" scene's script did: drop the static singletons and go back to the first scene.
public class BlankScene : MonoBehaviour
{
	void Start()
	{
		foreach (var type in typeof(GameManager).Assembly.GetTypes())
		{
			// Only a public static DestroyInstance that takes no arguments is called.
			var drop = type.IsGenericTypeDefinition ? null : type.GetMethod("DestroyInstance", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
			if (drop != null) drop.Invoke(null, null);
		}
		// This runs last, after every singleton is dropped.
		SceneManager.LoadScene(GameHost.FirstScene);
	}
}
