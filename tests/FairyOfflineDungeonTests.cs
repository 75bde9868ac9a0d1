using System;
using System.Globalization;
using UnityEngine;
using Xunit;

// Fairies.
public class FairyOfflineDungeonTests
{
	static void TapAt(GameHost host, Vector3 world)
	{
		var at = GameManager.Instance.gameCamera.WorldToScreenPoint(world);
		host.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y));
	}

	// Spawns a fairy and taps it once its path brings it over the play field.
	static Fairy TapFairy(GameHost host, bool premium)
	{
		FairyManager.Instance.SpawnFairy();
		var fairy = UnityEngine.Object.FindObjectOfType<Fairy>();
		fairy.isPremiumBonus = premium;
		for (int i = 0; i < 50 && fairy.gameObject.activeSelf; i++)
		{
			host.Run("wait 0.5");
			var at = GameManager.Instance.gameCamera.WorldToScreenPoint(fairy.transform.position);
			if (at.x > 20 && at.x < 620 && at.y > 20) TapAt(host, fairy.transform.position);
		}
		Assert.False(fairy.gameObject.activeSelf);
		return fairy;
	}

	[Fact]
	public void TappedFairyGivesItsBonusAndPremiumBonusComesAfterTheAd()
	{
		using var host = TestGame.StartPlaying();
		TapFairy(host, false);
		host.Run("wait 0.5");
		Assert.Contains("DisplayText/mainTextMesh: ", host.Run("look"));

		PlayerSystem.Instance.IncreaseProgress(40);
		TapFairy(host, true);
		host.Run("wait 1");
		var look = host.Run("look FAIRY_AD(Clone)");
		Assert.Contains("pop-ups: FairyAdPopUp", look);
		Assert.Contains("descriptionText: Watch a video for", look);
		Assert.Contains("clicked", host.Run("click yesButton"));
		host.Run("wait 3");
		Assert.Contains("clicked", host.Run("click collectRewardButton"));
		host.Run("wait 0.5");
		look = host.Run("look");
		Assert.Contains("pop-ups: none", look);
		Assert.Contains("DisplayText/mainTextMesh: ", look);
	}

}
