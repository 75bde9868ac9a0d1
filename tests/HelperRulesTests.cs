using System;
using System.IO;
using DG.Tweening;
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

	[Fact]
	public void DOTextTypesTheTextOverItsDuration()
	{
		FreshEngine();
		var text = new GameObject("text").AddComponent<tk2dTextMesh>();
		text.maxChars = 2;
		text.text = "old";
		text.DOText("crabs", 1f);
		Assert.Equal(string.Empty, text.text);
		Assert.Equal(5, text.maxChars);
		EngineHost.RunFor(0.5f);
		Assert.True(text.text.Length > 0 && text.text.Length < 5);
		EngineHost.RunFor(0.6f);
		Assert.Equal("crabs", text.text);
	}

	[Fact]
	public void SpriteButtonClicksOnlyWhileEnabled()
	{
		FreshEngine();
		new GameObject("ui").AddComponent<tk2dUIManager>();
		new GameObject("audio").AddComponent<AudioManager>();
		var go = new GameObject("button");
		go.SetActive(false);
		var item = go.AddComponent<tk2dUIItem>();
		var button = go.AddComponent<SpriteButton>();
		button.uiItem = item;
		go.SetActive(true);
		int clicks = 0;
		button.OnClick += () => clicks++;

		Assert.True(item.SimulateClick());
		button.IsEnabled = false;
		item.SimulateClick();
		Assert.Equal(1, clicks);
	}
}
