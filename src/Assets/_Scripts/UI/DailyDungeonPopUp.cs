/*
 * Shows the daily dungeon streak. Init fills each day item with its day number and reward. Every
 * showing re-checks the streak, marks earlier days completed and counts down to local midnight.
 * The fight button starts the dungeon and closes the pop-up.
 */
using UnityEngine;
using System;

public class DailyDungeonPopUp : PopUp
{
	public tk2dTextMesh dayText;
	public tk2dTextMesh timeText;
	public SpriteButton fightButton;
	public DailyDungeonPopUpDayItem[] items;
	
	private float timeRemaining;
	
	public override void Init()
	{
		base.Init();
		
		for (int i = 0; i < items.Length; ++i)
		{
			// Rewards are looked up by one-based day, so items[0] shows day 1.
			var reward = MonoSingleton<DailyDungeonManager>.Instance.GetReward(i + 1);
			items[i].UpdateDayText(i + 1);
			items[i].UpdateRewardSprite(MonoSingleton<SpriteSettingManager>.Instance.GetSpriteByDailyDungeonRewardType(reward.type));
			items[i].UpdateRewardAmountText(string.Format("x{0}", reward.amount));
		}
		
		fightButton.OnClick += FightButtonClickHandler;
	}
	
	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		// Seconds until local midnight. At 22:30 this is 5400, which Update then counts down each
		// frame.
		timeRemaining = Convert.ToSingle(DateTime.Today.AddDays(1).Subtract(DateTime.Now).TotalSeconds);
		
		if (PlayerSystem.Instance.IsDailyDungeonAvailable)
		{
			TimeSpan localZoneDiff = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			DateTime lastDailyDungeonDate = PlayerSystem.Instance.LastDailyDungeonDate;
			// Both dates are shifted into local time before taking the date. If the day after the
			// last run isn't today by server time, the streak resets.
			DateTime nextDailyDungeonDay = lastDailyDungeonDate.Add(localZoneDiff).Date.AddDays(1);
			if (nextDailyDungeonDay.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime.Add(localZoneDiff).Date) != 0)
			{
				PlayerSystem.Instance.ResetDailyDungeonConsecutiveDays();
			}
			// Modulo 7 wraps the streak, so 8 consecutive days shows as day 2.
			int currentDay = PlayerSystem.Instance.DailyDungeonConsecutiveDays % 7;
			dayText.SetText(string.Format(Language.Get("ui_textformat_day"), currentDay + 1));
			
			for (int i = 0; i < items.Length; ++i)
			{
				if (i < currentDay) {
					// This day is completed
					items[i].SetActive(DailyDungeonPopUpDayItem.Mode.Completed);
				} else if (i == currentDay) {
					// This day is the current available day
					items[i].SetActive(DailyDungeonPopUpDayItem.Mode.Current);
				} else {
					// This day is incomplete
					items[i].SetActive(DailyDungeonPopUpDayItem.Mode.Incomplete);
				}
			}
		}
	}
	
	private void FightButtonClickHandler()
	{
		MonoSingleton<GameManager>.Instance.FightDailyDungeon();
		HidePopUp();
	}
	
	void Update()
	{
		timeText.SetText(DateTimeEx.SecondsToHourMinutesString(timeRemaining));
		timeRemaining -= Time.deltaTime;
	}
}
