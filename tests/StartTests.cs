using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class StartTests
{
	static GameHost BootFresh()
	{
		var host = new GameHost();
		host.Boot(Path.Combine(Path.GetTempPath(), "crabtest-" + Guid.NewGuid().ToString("N")));
		return host;
	}

	static double Number(string look, string pathEnd)
	{
		var m = Regex.Match(look, Regex.Escape(pathEnd) + @": ([0-9.]+)");
		Assert.True(m.Success, pathEnd + " not shown in:\n" + look);
		return double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
	}

	[Fact]
	public void FirstRunGetsPastTheIntroFightsAndRestartKeepsTheSave()
	{
		using var host = BootFresh();
		host.Run("wait 8");
		Assert.Contains("LoadingManager/loadingText: Touch Screen to Start", host.Run("look"));

		host.Run("tap");
		host.Run("wait 50");
		Assert.Contains("pop-ups: WelcomeMessagePopUp", host.Run("look"));
		host.Run("key Crabby");
		Assert.Contains("clicked", host.Run("click closeButton"));
		host.Run("wait 3");
		var look = host.Run("look");
		Assert.Contains("pop-ups: none", look);
		Assert.Contains("UIManager/playerNameText: Crabby", look);
		Assert.Equal(0, Number(look, "playerGoldText/textMesh"));

		host.Run("tap");
		Assert.Contains(CreatureSpawnManager.Instance.allActiveCreatures, c => c.OriginCreatureSlot != null && c.gameObject.activeInHierarchy);
		for (int i = 0; i < 30; i++)
		{
			host.Run("tap");
			host.Run("wait 0.3");
		}
		host.Run("wait 5");
		look = host.Run("look");
		Assert.True(Number(look, "playerGoldText/textMesh") > 0, look);
		Assert.True(PlayerSystem.Instance.Progress > 2, "monsters killed: progress " + PlayerSystem.Instance.Progress);
		Assert.Contains("ProgressRulerText: " + PlayerSystem.Instance.Progress + "M", look);

		host.Run("wait 61");
		double gold = PlayerSystem.Instance.Gold;
		int progress = PlayerSystem.Instance.Progress;
		GameManager.Instance.RestartGame();
		host.Run("wait 8");
		Assert.Contains("LoadingManager/loadingText: Touch Screen to Start", host.Run("look"));
		host.Run("tap");
		host.Run("wait 3");
		look = host.Run("look");
		Assert.Contains("pop-ups: none", look);
		Assert.Contains("UIManager/playerNameText: Crabby", look);
		Assert.Equal(gold, Number(look, "playerGoldText/textMesh"));
		Assert.Equal(progress, PlayerSystem.Instance.Progress);
	}
}
