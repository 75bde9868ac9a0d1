/*
 * Spawns fairies and taps them through the GameHost. The tap helpers poll every half second, for
 * at most 50 polls, and project the fairy's world position through the game camera; they tap only
 * while it is on the play field, x between 20 and 620 and y above 20, and stop once the fairy
 * deactivates. The tests then answer the resulting pop-up and check titles, gems, save data, game
 * mode and the progress ruler. Offer pop-ups are drawn repeatedly until the wanted title or every
 * title has appeared.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// Fairies.
public class FairyTests
{
	static void TapAt(GameHost host, Vector3 world)
	{
		// The tap command takes screen coordinates, so the world point goes through the game
		// camera first.
		var at = GameManager.Instance.gameCamera.WorldToScreenPoint(world);
		// Invariant culture keeps the decimal point a dot whatever the machine's locale, so the
		// command parses.
		host.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y));
	}

	// Spawns a fairy and taps it once its path brings it over the play field.
	static Fairy TapFairy(GameHost host, bool premium)
	{
		FairyManager.Instance.SpawnFairy();
		var fairy = UnityEngine.Object.FindObjectOfType<Fairy>();
		fairy.isPremiumBonus = premium;
		// The loop ends early once the tap deactivates the fairy; 50 half-second waits give 25
		// seconds of flight.
		for (int i = 0; i < 50 && fairy.gameObject.activeSelf; i++)
		{
			host.Run("wait 0.5");
			var at = GameManager.Instance.gameCamera.WorldToScreenPoint(fairy.transform.position);
			if (at.x > 20 && at.x < 620 && at.y > 20) TapAt(host, fairy.transform.position);
		}
		Assert.False(fairy.gameObject.activeSelf);
		return fairy;
	}

	// Spawns an offer fairy, taps it over the play field and answers the offer's pop-up title.
	static string TapOfferFairy(GameHost host)
	{
		FairyManager.Instance.SpawnFairy(true);
		// Exactly one active offer fairy must exist, otherwise Single throws.
		var fairy = UnityEngine.Object.FindObjectsOfType<OfferFairy>().Single(f => f.gameObject.activeSelf);
		for (int i = 0; i < 50 && fairy.gameObject.activeSelf; i++)
		{
			host.Run("wait 0.5");
			var at = GameManager.Instance.gameCamera.WorldToScreenPoint(fairy.transform.position);
			if (at.x > 20 && at.x < 620 && at.y > 20) TapAt(host, fairy.transform.position);
		}
		// The pop-up gets half a second to open; a missing title fails with the host log as the
		// message.
		host.Run("wait 0.5");
		var title = Regex.Match(host.Run("look titleText"), @"titleText: (.*)");
		Assert.True(title.Success, host.Output);
		return title.Groups[1].Value.Trim();
	}

	// Every offer comes over time, each pop-up showing its title; the store stand-in answers a real-money offer unpaid.
	[Fact]
	public void OfferFairiesDrawEveryOfferAndARealMoneyOfferAnswersUnpaid()
	{
		using var host = TestGame.StartPlaying();
		// Every value of the Offer enum has a title, and none may be a raw key starting with
		// "fairyoffer_".
		var titles = Enum.GetValues(typeof(OfferFairy.Offer)).Cast<OfferFairy.Offer>().Select(o => FairyManager.Instance.GetFairyOfferTitle(o)).ToList();
		Assert.DoesNotContain(titles, t => t.StartsWith("fairyoffer_"));
		var seen = new HashSet<string>();
		// At most 80 fairies are drawn; the loop stops as soon as every title has been seen.
		for (int i = 0; i < 80 && seen.Count < titles.Count; i++)
		{
			string title = TapOfferFairy(host);
			// The paid offer is accepted only the first time it appears. The purchase is logged as
			// failed and no pearls are granted.
			if (seen.Add(title) && title == "Pearl Offer")
			{
				host.Run("click yesButton");
				host.Run("wait 1");
				Assert.Contains("purchase of com.evmevan.crabwar.gemoffer1 failed", host.Output);
				Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
			}
			host.Run("click noButton");
		}
		// Sorting both sides makes the comparison independent of draw order.
		Assert.Equal(titles.OrderBy(t => t), seen.OrderBy(t => t));
		Assert.DoesNotContain("Exception", host.Output);
	}

	// Bought for pearls, the charger crab runs up 30 m through the monsters it spawns; the save holds the progress.
	[Fact]
	public void ChargerCrabOfferBoughtForPearlsChargesThirtyMetresAhead()
	{
		using var host = TestGame.StartPlaying();
		// 150 pearls: the offer costs 100, leaving 50.
		PlayerSystem.Instance.AddGems(150);
		PlayerSystem.Instance.AddDisplayedGems(150);
		int progress = PlayerSystem.Instance.Progress;
		string title = TapOfferFairy(host);
		for (int i = 0; i < 40 && title != "Charger Crab"; i++)
		{
			host.Run("click noButton");
			title = TapOfferFairy(host);
		}
		Assert.Equal("Charger Crab", title);
		float monsterY = MonsterSystem.Instance.ActiveMonster.transform.position.y;
		host.Run("click yesButton");
		Assert.Equal(50, (int)PlayerSystem.Instance.Gems);
		Assert.Contains("pop-ups: none", host.Run("look"));
		// The save is a JSON map from section name to a JSON string. The Player section already
		// holds progress + 30 right after the purchase, before the charge plays out.
		var save = JsonConvert.DeserializeObject<Dictionary<string, string>>(SaveGameSystem.Instance.GetSaveData());
		Assert.Equal(progress + 30, JsonConvert.DeserializeObject<PlayerSystemSaveData>(save["Player"]).Progress);

		host.Run("wait 3");
		Assert.True(GameManager.Instance.testCreature.activeSelf);
		// Three seconds in, the charger is on screen and the active monster has been moved more
		// than 1000 units up.
		Assert.True(MonsterSystem.Instance.ActiveMonster.transform.position.y > monsterY + 1000f);
		// After about 15 seconds in total, play is back in Normal mode, the charger is hidden and
		// the ruler shows the new distance.
		host.Run("wait 12");
		Assert.Equal(GameManager.GameMode.Normal, GameManager.Instance.CurrentGameMode);
		Assert.False(GameManager.Instance.testCreature.activeSelf);
		Assert.Contains("ProgressRulerText: " + (progress + 30) + "M", host.Run("look ProgressRulerText"));
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void TappedFairyGivesItsBonusAndPremiumBonusComesAfterTheAd()
	{
		using var host = TestGame.StartPlaying();
		TapFairy(host, false);
		host.Run("wait 0.5");
		// The normal fairy's bonus is announced in the display text.
		Assert.Contains("DisplayText/mainTextMesh: ", host.Run("look"));

		PlayerSystem.Instance.IncreaseProgress(40);
		TapFairy(host, true);
		host.Run("wait 1");
		var look = host.Run("look FAIRY_AD(Clone)");
		Assert.Contains("pop-ups: FairyAdPopUp", look);
		Assert.Contains("descriptionText: Watch a video for", look);
		// "clicked" confirms a button was found at that path; the reward is collected after the
		// ad.
		Assert.Contains("clicked", host.Run("click yesButton"));
		host.Run("wait 3");
		Assert.Contains("clicked", host.Run("click collectRewardButton"));
		host.Run("wait 0.5");
		look = host.Run("look");
		Assert.Contains("pop-ups: none", look);
		Assert.Contains("DisplayText/mainTextMesh: ", look);
	}

}
