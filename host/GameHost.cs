using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

// The command interpreter of the start: boots the engine stand-in with the game's scenes and runs the
// commands listed in README.md, for the console (Program) and for the tests alike.
public class GameHost : IDisposable
{
	/// <summary>
	/// The scene Boot loads when no other is named, and the scene BlankScene goes back to.
	/// </summary>
	public const string FirstScene = "Loading";
	/// <summary>
	/// Portrait screen size in pixels; world units are pixels too, so the play field's middle works
	/// out to (320, 628).
	/// </summary>
	public const int ScreenWidth = 640;
	public const int ScreenHeight = 1136;
	// The middle of the play field, in screen pixels.
	public static readonly Vector2 PlayFieldMiddle = new Vector2(ScreenWidth / 2, ScreenHeight / 2 + 60);

	/// <summary>
	/// Static, so it outlives each host: Prefabs.RegisterAll runs only on the first Boot in a
	/// process, and later boots reuse those registrations.
	/// </summary>
	static bool prefabsRegistered;

	/// <summary>
	/// Everything printed since this host was made; the capture writer appends and readers slice
	/// it, always under a lock on this builder.
	/// </summary>
	readonly StringBuilder output = new StringBuilder();
	readonly CaptureWriter writer;
	/// <summary>
	/// The writer that was in place before the first Boot, which Dispose puts back.
	/// </summary>
	TextWriter previousOut;

	public GameHost() { writer = new CaptureWriter(this); }

	// Where printed text goes as it comes, besides Output (the console sets it; tests leave it null).
	public TextWriter Echo { get; set; }
	public string Output { get { lock (output) return output.ToString(); } }
	public string DataFolder { get; private set; }
	public bool Quit { get { return EngineHost.QuitRequested; } }

	public void Boot(string dataFolder = null, string scene = FirstScene)
	{
		// On a second Boot, Console.Out is already this host's writer; saving it would lose the
		// real console for good.
		if (Console.Out != writer) previousOut = Console.Out;
		Console.SetOut(writer);
		// Reset comes before any setup, so nothing from a previous game or test survives into this
		// one.
		EngineHost.Reset();
		ResetStaticInstances();
		// Without a given folder, each boot gets a new empty temp folder named with a 32-hex-digit
		// Guid, so no saved game carries over.
		DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "crabgame-" + Guid.NewGuid().ToString("N"));
		EngineHost.SetPersistentDataPath(DataFolder);
		string resources = FindSourceResources();
		// If no source Resources folder is found, EngineHost keeps whatever ResourcesRoot it
		// already had.
		if (resources != null) EngineHost.ResourcesRoot = resources;
		EngineHost.SetScreenSize(ScreenWidth, ScreenHeight);
		EngineHost.SetInternetReachable(true);
		EngineHost.DefineLayer(Prefabs.DropsLayer, "Drops");
		if (!prefabsRegistered)
		{
			Prefabs.RegisterAll();
			prefabsRegistered = true;
		}
		Scenes.RegisterAll();
		// The scene is loaded last, once prefabs, layers and scene builders are all registered.
		EngineHost.LoadScene(scene);
	}

	// Leaves no game behind (for the next test in the same process).
	public void Dispose()
	{
		EngineHost.Reset();
		ResetStaticInstances();
		// Console.Out is restored only if this host still owns it; a writer set by someone else is
		// left alone.
		if (previousOut != null && Console.Out == writer) Console.SetOut(previousOut);
	}

	// Runs one command line and answers what was printed meanwhile.
	public string Run(string commandLine)
	{
		int start;
		// The buffer length at the start marks where this command's own output begins.
		lock (output) start = output.Length;
		// A null separator splits on any whitespace; a null or blank line yields no parts and
		// prints nothing.
		string[] parts = (commandLine ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return "";
		// For "click Play Button 2", the command is "click", args are [Play, Button, 2], and rest
		// is "Play Button 2" with inner spaces kept.
		string rest = commandLine.Trim().Substring(parts[0].Length).Trim();
		// The command word is matched case-insensitively; any exception, including a bad number in
		// Seconds or Position, becomes one "Error:" line instead of ending the session.
		try { Execute(parts[0].ToLowerInvariant(), parts.Skip(1).ToArray(), rest); }
		catch (Exception e) { writer.WriteLine("Error: " + e.Message); }
		lock (output) return output.ToString(start, output.Length - start);
	}

	void Execute(string command, string[] args, string rest)
	{
		switch (command)
		{
			case "wait":
				// With no argument, one second of frames is run.
				Frames(Seconds(args, 0, 1f));
				break;
			case "tap":
			{
				var at = Position(args, 0);
				// A tap takes two frames: one with the button going down and one with it coming
				// up.
				EngineHost.Tap(at);
				EngineHost.SetMouse(at, 0, true, true, false);
				EngineHost.RunFrame();
				EngineHost.SetMouse(at, 0, false, false, true);
				EngineHost.RunFrame();
				break;
			}
			case "hold":
			{
				float seconds = Seconds(args, 0, 1f);
				var at = Position(args, 1);
				EngineHost.Hold(at, seconds);
				EngineHost.SetMouse(at, 0, true, true, false);
				// The hold lasts seconds / FrameTime frames, rounded, but never fewer than one.
				int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / EngineHost.FrameTime));
				for (int i = 0; i < frames && !Quit; i++)
				{
					// Only the first frame reports the press as just begun; later frames report it
					// as held.
					if (i > 0) EngineHost.SetMouse(at, 0, false, true, false);
					EngineHost.RunFrame();
				}
				// An extra release frame always follows, even if the game quit during the hold.
				EngineHost.SetMouse(at, 0, false, false, true);
				EngineHost.RunFrame();
				break;
			}
			case "click":
				Click(rest);
				break;
			case "key":
			{
				// With a text field open, a word (or a letter) is typed into it, as the on-screen keyboard would.
				var input = UnityEngine.Object.FindObjectsOfType<tk2dUITextInput>().LastOrDefault(i => i.isActiveAndEnabled);
				// Enum.TryParse also accepts numbers, so all-digit text is never a key. With a
				// field open, a single letter is typed: "a" goes into the field, while "Backspace"
				// is still pressed as a key.
				bool isKey = Enum.TryParse(rest, true, out KeyCode key) && !rest.All(char.IsDigit) && !(rest.Length == 1 && input != null);
				if (input != null && !isKey)
				{
					input.Text += rest;
					writer.WriteLine("typed into " + EngineHost.PathOf(input.gameObject) + ": " + input.Text);
					EngineHost.RunFrame();
					break;
				}
				if (!isKey) { writer.WriteLine("No key named " + rest); break; }
				if (input != null && key == KeyCode.Backspace && input.Text.Length > 0) input.Text = input.Text.Substring(0, input.Text.Length - 1);
				EngineHost.PressKey(key);
				// Two frames: one for the press and one for what it sets off.
				EngineHost.RunFrame();
				EngineHost.RunFrame();
				break;
			}
			case "look":
				Look(rest);
				break;
			case "gui":
				EngineHost.PressGuiButton(rest);
				EngineHost.RunFrame();
				// A label the press sets is drawn by the next frame's OnGUI.
				EngineHost.RunFrame();
				writer.WriteLine("buttons: " + string.Join(", ", EngineHost.GuiItems));
				break;
			case "quit":
				// Leaving the game as on a phone: it goes to the background, then quits.
				if (!Quit) EngineHost.SendApplicationPause(true);
				Application.Quit();
				break;
			default:
				writer.WriteLine("Unknown command: " + command + " (wait S, tap [X Y], hold S [X Y], click NAME [K] [at F], key NAME, look [NAME], gui LABEL, quit)");
				break;
		}
	}

	void Frames(float seconds)
	{
		// Same rounding as hold: for example, a 0.01 s wait still runs one frame.
		int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / EngineHost.FrameTime));
		for (int i = 0; i < frames && !Quit; i++) EngineHost.RunFrame();
	}

	static float Seconds(string[] args, int index, float fallback)
	{
		// The invariant culture makes "0.5" parse the same on every machine locale; text that is
		// not a number throws, and Run reports it.
		return args.Length > index ? float.Parse(args[index], CultureInfo.InvariantCulture) : fallback;
	}

	static Vector2 Position(string[] args, int index)
	{
		// Both X and Y must be present from the index on; otherwise the tap lands in the play
		// field's middle.
		if (args.Length < index + 2) return PlayFieldMiddle;
		return new Vector2(float.Parse(args[index], CultureInfo.InvariantCulture), float.Parse(args[index + 1], CultureInfo.InvariantCulture));
	}

	static bool PathEndsWith(string path, string name)
	{
		// An empty name matches every object. Otherwise the whole path, or its last segments after
		// a "/", must match: "Button" matches "UI/Button" but not "UI/PlayButton".
		return name.Length == 0 || path == name || path.EndsWith("/" + name);
	}

	void Click(string name)
	{
		// "NAME K at F": the K-th match (from 1), pressed at F along it (0 its start, 1 its end).
		var parts = name.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
		float at = 0.5f, f;
		// "at F" is taken only when at least one name word stays before it. For "Play 2 at 0.25",
		// at becomes 0.25 and the parts become [Play, 2].
		if (parts.Count > 2 && parts[parts.Count - 2] == "at" && float.TryParse(parts[parts.Count - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out f)) { at = f; parts.RemoveRange(parts.Count - 2, 2); }
		int k = 1, number;
		// NumberStyles.None allows digits only, and a zero is kept as part of the name. In the
		// example, k becomes 2 and the name "Play".
		if (parts.Count > 1 && int.TryParse(parts[parts.Count - 1], NumberStyles.None, CultureInfo.InvariantCulture, out number) && number > 0) { k = number; parts.RemoveAt(parts.Count - 1); }
		name = string.Join(" ", parts);
		// Items on the topmost open pop-up come first.
		var popUps = OpenPopUpObjects();
		var items = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>()
			.Where(i => i.isActiveAndEnabled && PathEndsWith(EngineHost.PathOf(i.gameObject), name))
			.OrderBy(i => { int n = popUps.FindLastIndex(p => i.transform.IsChildOf(p.transform)); return n < 0 ? int.MaxValue : popUps.Count - n; }).ToList();
		if (items.Count < k) { writer.WriteLine("Nothing to click named " + name + (k > 1 ? " (" + items.Count + " found)" : "")); return; }
		var item = items[k - 1];
		string path = EngineHost.PathOf(item.gameObject);
		// An item that cannot react is reported and not pressed, so no frame is run.
		if (!item.CanReact) { writer.WriteLine(path + " does not react now"); return; }
		// Inside a frame, as tk2dUIManager's Update would press it: a scene load it asks for waits for the frame's end.
		item.TouchPoint = at;
		new GameObject("HostClick").AddComponent<HostClick>().item = item;
		// The first frame performs the click in HostClick.Update; the line after it is printed
		// before the second frame lets its results run.
		EngineHost.RunFrame();
		writer.WriteLine("clicked " + path);
		EngineHost.RunFrame();
	}

	class HostClick : MonoBehaviour
	{
		public tk2dUIItem item;
		/// <summary>
		/// The helper destroys itself first, so it clicks only once even if it lives into another
		/// frame.
		/// </summary>
		void Update() { Destroy(gameObject); item.SimulateClick(); }
	}

	void Look(string name)
	{
		// Open pop-ups are always listed, even when the name matches nothing.
		var popUps = OpenPopUps();
		writer.WriteLine("pop-ups: " + (popUps.Count == 0 ? "none" : string.Join(", ", popUps)));
		// An empty name shows every visible text; otherwise only texts under the first object
		// whose path ends with the name.
		var root = name.Length == 0 ? null : EngineHost.FindByPathSuffix(name);
		if (name.Length > 0 && root == null) { writer.WriteLine("Nothing active named " + name); return; }
		foreach (var text in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
		{
			if (!text.isActiveAndEnabled) continue;
			if (root != null && !text.transform.IsChildOf(root.transform)) continue;
			string visible = text.VisibleText;
			// Texts with nothing visible are left out, so blank labels do not clutter the listing.
			if (string.IsNullOrEmpty(visible)) continue;
			// Multi-line texts are printed on one line, with " / " where each line break was.
			writer.WriteLine(EngineHost.PathOf(text.gameObject) + ": " + visible.Replace("\n", " / "));
		}
	}

	static List<string> OpenPopUps() { return OpenPopUpObjects().Select(p => p.GetType().Name).ToList(); }

	static List<PopUp> OpenPopUpObjects()
	{
		var manager = UnityEngine.Object.FindObjectOfType<PopUpManager>();
		// popUpStack is a private field of PopUpManager read by reflection; a missing manager or
		// field gives an empty stack.
		var stack = manager == null ? null : typeof(PopUpManager).GetField("popUpStack", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(manager) as List<PopUp>;
		var open = stack != null ? stack.Where(p => p != null).ToList() : new List<PopUp>();
		// Active pop-ups missing from the stack go in front, so the stack's own order stays at the
		// end and its last entry counts as topmost in Click.
		open.InsertRange(0, UnityEngine.Object.FindObjectsOfType<PopUp>().Where(p => p.isActiveAndEnabled && !open.Contains(p)));
		return open;
	}

	// A fresh start, as a new process would have: the game's plain static singletons are dropped.
	static void ResetStaticInstances()
	{
		// Every non-generic type in the game's assembly is checked; only a writable static field
		// named instance or Instance, whose type is the class itself, is cleared.
		foreach (var type in typeof(GameManager).Assembly.GetTypes())
		{
			if (type.IsGenericTypeDefinition) continue;
			foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsInitOnly && !f.IsLiteral && f.FieldType == type && (f.Name == "instance" || f.Name == "Instance"))
					f.SetValue(null, null);
		}
	}

	static string FindSourceResources()
	{
		// The current directory is searched first, then the program's base directory, each walking
		// up its parents. The first src/Resources that holds a Settings folder wins.
		foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "src", "Resources");
				if (Directory.Exists(Path.Combine(candidate, "Settings"))) return candidate;
			}
		return null;
	}

	/// <summary>
	/// Both Write overloads append to the host's buffer and copy to Echo; TextWriter routes its
	/// other writes, WriteLine included, through them.
	/// </summary>
	class CaptureWriter : TextWriter
	{
		readonly GameHost host;
		public CaptureWriter(GameHost host) { this.host = host; }
		public override Encoding Encoding { get { return Encoding.UTF8; } }
		public override void Write(char value)
		{
			lock (host.output) host.output.Append(value);
			host.Echo?.Write(value);
		}
		public override void Write(string value)
		{
			lock (host.output) host.output.Append(value);
			host.Echo?.Write(value);
		}
		/// <summary>
		/// Flushing affects only Echo; the buffer has nothing to flush.
		/// </summary>
		public override void Flush() { host.Echo?.Flush(); }
	}
}
