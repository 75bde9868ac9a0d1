/*
 * Drives the game through a GameHost's text commands (tap, click, wait, look). Coins that are
 * picked up reach the shown gold only after their flight and go back to a pool for later kills. An
 * auto-creature upgrade brings out its creature only once the unlock effect has ended. Volumes set
 * on the settings sliders are kept for a new boot from the same data folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsAndAudioTests
{
	static List<Coin> ActiveCoins() { return UnityEngine.Object.FindObjectsOfType<Coin>().Where(c => c.gameObject.activeInHierarchy).ToList(); }

	static double ShownGold(GameHost host) { return TestGame.Number(host.Run("look playerGoldText"), "playerGoldText/textMesh"); }

	// Taps the monster until it dies; answers the coins it dropped.
	static List<Coin> KillMonster(GameHost host)
	{
		int progress = PlayerSystem.Instance.Progress;
		// Stops when Progress changes, which marks the kill, or after 60 tap-and-wait rounds; the
		// result is every active Coin in the scene.
		for (int i = 0; i < 60 && PlayerSystem.Instance.Progress == progress; i++) { host.Run("tap"); host.Run("wait 0.1"); }
		return ActiveCoins();
	}

	[Fact]
	public void CoinsReachTheShownGoldThroughTheirParticlesAndArePooled()
	{
		using var host = TestGame.StartPlaying();
		var player = PlayerSystem.Instance;
		var coins = KillMonster(host);
		Assert.NotEmpty(coins);
		double gold = player.Gold;
		// player.Gold already counts the drop, while the text must still show less.
		Assert.True(ShownGold(host) < gold, "gold shown before any coin was picked up");

		host.Run("wait 0.5");
		foreach (var coin in coins)
		{
			var at = GameManager.Instance.gameCamera.WorldToScreenPoint(coin.transform.position);
			// Formatted with the invariant culture, so a decimal comma cannot split the command's
			// numbers.
			host.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y));
		}
		host.Run("wait 0.5");
		Assert.True(ShownGold(host) < gold, "gold shown while its coins are still flying");
		// At 1.6 seconds after the taps, the text and DisplayedGold must both equal Gold, and no
		// tapped coin may still be active.
		host.Run("wait 1.1");
		Assert.Equal(gold, ShownGold(host));
		Assert.Equal(gold, player.DisplayedGold);
		Assert.DoesNotContain(coins, c => c.gameObject.activeSelf);

		// Later kills drop coins again: the pool hands out the coins already made.
		var made = new HashSet<Coin>(coins);
		int dropped = coins.Count;
		// Each round waits, kills again and adds that kill's coins; fewer distinct coins than
		// drops means some were reused.
		for (int kill = 0; kill < 4; kill++)
		{
			host.Run("wait 4.5");
			coins = KillMonster(host);
			dropped += coins.Count;
			made.UnionWith(coins);
		}
		Assert.True(made.Count < dropped, made.Count + " coins made for " + dropped + " dropped");
	}

	[Fact]
	public void AQueenComesOutOnlyWhenHerUnlockEffectHasPlayed()
	{
		using var host = TestGame.StartPlaying();
		PlayerSystem.Instance.AddGold(1000);
		PlayerSystem.Instance.SyncDisplayedGold();
		host.Run("click upgradeMenuButton");
		host.Run("click uiMenuTabButtons1");
		Func<int> queens = () => CreatureSpawnManager.Instance.allActiveCreatures.Count(c => c.gameObject.activeInHierarchy && c.OriginCreatureSlot is AutoCreatureSlot);
		Assert.Contains("clicked", host.Run("click uiAutoCreatureList/scrollableArea/contentLayoutContainer/listItemTemplate(Clone)/upgradeButton"));
		var effect = UnityEngine.Object.FindObjectsOfType<VisualEffect>().Single(v => v.gameObject.activeInHierarchy && v.name.StartsWith("queenUnlockEffect"));
		// At 0.5 seconds no creature has come out; by 1.1 seconds one has, and the effect's object
		// is inactive.
		host.Run("wait 0.5");
		Assert.Equal(0, queens());
		host.Run("wait 0.6");
		Assert.Equal(1, queens());
		Assert.False(effect.gameObject.activeSelf);
	}

	[Fact]
	public void VolumesSetInTheSettingsSurviveARestart()
	{
		var host = TestGame.StartPlaying();
		string folder = host.DataFolder;
		using (host)
		{
			host.Run("click settingsMenuButton");
			Assert.Contains("clicked", host.Run("click settingsButton"));
			// The at value is the press position along the bar, which the scrollbar takes as its
			// value.
			Assert.Contains("clicked", host.Run("click bgmVolumeSlider/barUIItem at 0.25"));
			Assert.Contains("clicked", host.Run("click sfxVolumeSlider/barUIItem at 0.6"));
			Assert.Equal(0.25f, AudioManager.Instance.m_bgmVolume);
			Assert.Equal(0.6f, AudioManager.Instance.m_sfxVolume);
			Assert.DoesNotContain("Exception", host.Output);
		}

		// A new start on the same data folder: the loading screen already plays the music at the saved volume.
		using var again = TestGame.Boot(folder);
		again.Run("wait 8");
		Assert.Equal(0.25f, AudioManager.Instance.m_bgmVolume);
		Assert.Equal(0.6f, AudioManager.Instance.m_sfxVolume);
		var music = AudioManager.Instance.GetComponents<AudioSource>().Single(a => a.loop);
		Assert.True(music.isPlaying);
		Assert.Equal(0.25f, music.volume);
	}
}
