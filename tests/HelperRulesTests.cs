/*
 * Checks the display format of big numbers and a gold and pearl save-load round trip on a bare
 * engine, without the full game boot. FreshEngine resets the engine host and points persistent
 * data at a new temporary folder, so no earlier save is read.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class HelperRulesTests
{
	static void FreshEngine()
	{
		EngineHost.Reset();
		EngineHost.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "crabtest-" + Guid.NewGuid().ToString("N")));
	}

	[Fact]
	public void BigNumbersShowWithThreeDigitsAndASuffix()
	{
		Assert.Equal("999", NumberUtils.ToGameDisplayString(999.0));
		Assert.Equal("1.00K", 1000.0.ToGameDisplayString());
		// Three significant digits are kept, so 12345 shows as 12.3K and 999999 as 999K.
		Assert.Equal("12.3K", 12345.0.ToGameDisplayString());
		Assert.Equal("999K", 999999.0.ToGameDisplayString());
		Assert.Equal("1.00M", 1e6.ToGameDisplayString());
		Assert.Equal("1.00aa", 1e15.ToGameDisplayString());
	}

	[Fact]
	public void PlayerRegisteredAfterLoadGetsItsSavedGold()
	{
		FreshEngine();
		new GameObject("time").AddComponent<TimeManager>();
		PlayerSystem.DestroyInstance();
		SaveGameSystem.Instance.LoadGame();
		PlayerSystem.Instance.AddGold(1234);
		PlayerSystem.Instance.AddGems(7);
		SaveGameSystem.Instance.SaveGame();

		PlayerSystem.DestroyInstance();
		EngineHost.SetPersistentDataPath(EngineHost.PersistentDataPath);
		SaveGameSystem.Instance.LoadGame();
		Assert.Equal(1234.0, (double)PlayerSystem.Instance.Gold);
		Assert.Equal(7, (int)PlayerSystem.Instance.Gems);
	}
}
