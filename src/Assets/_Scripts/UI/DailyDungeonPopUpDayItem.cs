/*
 * One day cell of the daily dungeon pop-up. It shows a day label and a reward. SetActive fades
 * completed days to 60% opacity and shows the highlight sprite only on the current day.
 */
using UnityEngine;

public class DailyDungeonPopUpDayItem : MonoBehaviour
{
	public enum Mode
	{
		Incomplete,
		Completed,
		Current
	}
	
	public tk2dBaseSprite backgroundSprite;
	public tk2dBaseSprite currentSprite;
	public tk2dBaseSprite rewardSprite;
	public tk2dBaseSprite completedSprite;
	public tk2dTextMesh dayText;
	public tk2dTextMesh rewardAmountText;
	
	public void SetActive(Mode mode)
	{
		if (mode == Mode.Incomplete || mode == Mode.Current) {
			backgroundSprite.SetAlpha(1.0f);
			rewardSprite.SetAlpha(1.0f);
			dayText.SetAlpha(1.0f);
			rewardAmountText.SetAlpha(1.0f);
		} else if (mode == Mode.Completed) {
			backgroundSprite.SetAlpha(0.6f);
			rewardSprite.SetAlpha(0.6f);
			dayText.SetAlpha(0.6f);
			rewardAmountText.SetAlpha(0.6f);
		}
		
		// The highlight is hidden with zero alpha rather than being deactivated, for both
		// completed and incomplete days.
		if (mode == Mode.Current) {
			currentSprite.SetAlpha(1.0f);
		} else {
			currentSprite.SetAlpha(0.0f);
		}
	}
	
	public void UpdateRewardSprite(tk2dSpriteData spriteData)
	{
		rewardSprite.SetSprite(spriteData);
	}
	
	public void UpdateRewardAmountText(string amountText)
	{
		rewardAmountText.SetText(amountText);
	}

	public void UpdateDayText(int day)
	{
		dayText.SetText(string.Format(Language.Get("ui_textformat_day"), day));
	}
}
