using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// Boots the game through the host in a fresh data folder, the way a player starts it.
public static class TestGame
{
	public static GameHost Boot(string dataFolder = null)
	{
		var host = new GameHost();
		host.Boot(dataFolder ?? Path.Combine(Path.GetTempPath(), "crabtest-" + Guid.NewGuid().ToString("N")));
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

	public static double Number(string look, string pathEnd)
	{
		var m = Regex.Match(look, Regex.Escape(pathEnd) + @": ([0-9.]+)");
		Assert.True(m.Success, pathEnd + " not shown in:\n" + look);
		return double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
	}
}
