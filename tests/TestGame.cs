using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

// Boots the game through the host in a fresh data folder, the way a player starts it.
public static class TestGame
{
	public static GameHost Boot(string dataFolder = null)
	{
		var host = new GameHost();
		// Without a folder every boot gets a new empty one; with one, the saved game in it is
		// loaded.
		host.Boot(dataFolder ?? Path.Combine(Path.GetTempPath(), "crabtest-" + Guid.NewGuid().ToString("N")));
		// Seeded after Boot, so every test starts play from the same random state.
		UnityEngine.Random.InitState(7); // the same game every run: drops, fairies and golden monsters come alike
		return host;
	}

	// A first run: past the loading screen, the intro and the welcome pop-up, ready to play.
	public static GameHost StartPlaying()
	{
		var host = Boot();
		host.Run("wait 8");
		host.Run("tap");
		host.Run("wait 50");
		host.Run("key Crabby");
		host.Run("click closeButton");
		host.Run("wait 3");
		return host;
	}

	// Sets one value of the game saved in the data folder, for a later-game state on the next boot; the path goes
	// through the save's parts and slots, which are JSON held in strings (e.g. "PowerUp", "BasicDatas", 3, "Lvl").
	public static void SetSaved(string dataFolder, object value, params object[] path)
	{
		var file = Path.Combine(dataFolder, "PlayerPrefs.json");
		var prefs = JObject.Parse(File.ReadAllText(file));
		// The whole save is one string under the prefs' strings.
		prefs["strings"]["SAVE_GAME"] = Set(prefs["strings"]["SAVE_GAME"], path, 0, value);
		File.WriteAllText(file, prefs.ToString());
	}

	static JToken Set(JToken node, object[] path, int index, object value)
	{
		// At the end of the path, the value replaces the node.
		if (index == path.Length) return JToken.FromObject(value);
		// A string node is parsed as JSON, changed, and written back as a compact string, so the
		// save keeps its string-in-string form.
		if (node.Type == JTokenType.String) return Set(JToken.Parse((string)node), path, index, value).ToString(Formatting.None);
		node[path[index]] = Set(node[path[index]], path, index + 1, value);
		return node;
	}

	public static double Number(string look, string pathEnd)
	{
		// The first match counts, and the number ends at the first character that is not a digit
		// or a dot.
		var m = Regex.Match(look, Regex.Escape(pathEnd) + @": ([0-9.]+)");
		Assert.True(m.Success, pathEnd + " not shown in:\n" + look);
		// Invariant culture, so "." is always the decimal point whatever the machine's locale.
		return double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
	}
}
