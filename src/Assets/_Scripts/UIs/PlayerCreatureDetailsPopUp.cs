/*
 * Fills a creature details pop-up from a PlayerCreatureSlot, and slides out a side panel with an
 * evolution's stat bonuses when the player taps one of the evolution items. SetCreatureSlot must
 * run before the pop-up is shown, because PrepareBeforeShowPopUp reads every displayed value from
 * currentCreatureSlot. Init subscribes EvolutionItemClicked to each item's OnItemClicked.
 * PrepareBeforeShowPopUp then gives each item either an evolution or null, and
 * EvolutionItemClicked ignores null. Each showing snaps the slide-out panel back to its closed
 * local Y, and the first valid tap tweens it open.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerCreatureDetailsPopUp : PopUp
{
	/// <summary>
	/// Local Y values for the evolution details panel: the click handler tweens it to -540 to open
	/// it, and each showing snaps it to -300 to close it.
	/// </summary>
	private const float SLIDEOUT_OPEN_Y = -540f;

	private const float SLIDEOUT_CLOSE_Y = -300f;

	public tk2dTextMesh nameText;

	public tk2dTextMesh descriptionText;

	public tk2dBaseSprite iconSprite;

	public tk2dTextMesh familyText;

	public tk2dTextMesh levelText;

	public tk2dTextMesh damageText;

	public tk2dTextMesh critRateText;

	public tk2dTextMesh critDamageText;

	public tk2dTextMesh dodgeText;

	public tk2dTextMesh speedText;

	public tk2dTextMesh evolutionStageCountText;

	public tk2dTextMesh evolutionDamageBonusText;

	public tk2dBaseSprite baseEvolutionSprite;

	public PlayerCreatureDetailsPopUpEvolutionItem[] evolutionItems;

	public tk2dSpriteData inactiveEvolutionSprite;

	public Transform evolutionDetailsTransform;

	public tk2dBaseSprite evolutionDetailsSprite;

	public tk2dTextMesh evolutionDetailsNameText;

	public tk2dTextMesh[] evolutionDetailsStatsText;

	private PlayerCreatureSlot currentCreatureSlot;

	public void SetCreatureSlot(PlayerCreatureSlot slot)
	{
		currentCreatureSlot = slot;
	}

	public override void Init()
	{
		base.Init();
		int i = 0;
		for (PlayerCreatureDetailsPopUpEvolutionItem[] items = evolutionItems; i < items.Length; i++)
		{
			items[i].OnItemClicked += EvolutionItemClicked;
		}
	}

	private void EvolutionItemClicked(EvolutionData evolutionData)
	{
		// Items that PrepareBeforeShowPopUp left without evolution data carry null, so tapping
		// them neither opens the panel nor changes its contents.
		if (evolutionData == null)
		{
			return;
		}
		// A slide only starts when no tween is running on the transform, so repeated taps don't
		// stack tweens. The contents below are replaced on every valid tap, even while the panel
		// is still moving.
		if (!DOTween.IsTweening(evolutionDetailsTransform))
		{
			evolutionDetailsTransform.DOLocalMoveY(SLIDEOUT_OPEN_Y, 0.3f);
		}
		tk2dSpriteDataExtension.SetSprite(evolutionDetailsSprite, evolutionData.creatureData.upgradeThumbnail);
		Tk2dExtensions.SetText(evolutionDetailsNameText, evolutionData.CreatureName);
		int i = 0;
		// Row i shows bonus i, and rows past the bonus count are hidden. For example, 2 bonuses
		// and 4 rows leave rows 0 and 1 visible and rows 2 and 3 hidden.
		for (int statsTextCount = evolutionDetailsStatsText.Length; i < statsTextCount; i++)
		{
			if (evolutionData.statBonus.Length > i)
			{
				evolutionDetailsStatsText[i].gameObject.SetActive(true);
				string typeString = evolutionData.statBonus[i].GetTypeShortString();
				string amountString = evolutionData.statBonus[i].GetAmountString();
				// The color code goes between the type and the amount, so only the amount takes
				// the highlight color.
				Tk2dExtensions.SetText(evolutionDetailsStatsText[i], string.Format("{0} {1}{2}", typeString, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), amountString));
			}
			else
			{
				evolutionDetailsStatsText[i].gameObject.SetActive(false);
			}
		}
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		tk2dSpriteDataExtension.SetSprite(iconSprite, currentCreatureSlot.CreatureThumbnailSprite);
		Tk2dExtensions.SetText(nameText, currentCreatureSlot.CreatureName);
		Tk2dExtensions.SetText(descriptionText, currentCreatureSlot.CreatureDescription);
		Tk2dExtensions.SetText(familyText, currentCreatureSlot.CreatureFamilyNameColored);
		// Arguments are the level, the highlight color code and the white color code, and the
		// localized template decides where each appears.
		Tk2dExtensions.SetText(levelText, string.Format(Language.Get("ui_textformat_level_colored"), currentCreatureSlot.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		Tk2dExtensions.SetText(damageText, string.Format(Language.Get("ui_textformat_damage_colored"), currentCreatureSlot.FinalDamage.ToGameDisplayString(), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		// Values are shown as stored with a percent sign added, with no scaling.
		string percentFormat = "{0}%";
		Tk2dExtensions.SetText(critRateText, string.Format(percentFormat, currentCreatureSlot.FinalCriticalChance));
		Tk2dExtensions.SetText(critDamageText, $"x{currentCreatureSlot.FinalCriticalDamageMultiplier}");
		Tk2dExtensions.SetText(dodgeText, string.Format(percentFormat, currentCreatureSlot.FinalDodgeChance));
		// Mathf.RoundToInt rounds halves to the even integer, so a speed of 2.5 shows as 2 and 3.5
		// shows as 4.
		Tk2dExtensions.SetText(speedText, Mathf.RoundToInt(currentCreatureSlot.FinalSpeed).ToString());
		// The base form's thumbnail comes from the slot's BaseSetting, cast to
		// PlayerCreatureSlotBaseSetting. Any other runtime type throws InvalidCastException.
		tk2dSpriteDataExtension.SetSprite(baseEvolutionSprite, ((PlayerCreatureSlotBaseSetting)currentCreatureSlot.BaseSetting).creatureData.upgradeThumbnail);
		EvolutionData[] selectedEvolutionData = currentCreatureSlot.GetSelectedEvolutionData();
		for (int i = 0; i < evolutionItems.Length; i++)
		{
			// Items that have a matching selected evolution show its thumbnail and get its data.
			// The others show the family's unknown sprite and get null, which makes them ignore
			// taps.
			if (selectedEvolutionData.HasIndex(i))
			{
				tk2dSpriteDataExtension.SetSprite(evolutionItems[i].sprite, selectedEvolutionData[i].creatureData.upgradeThumbnail);
				evolutionItems[i].SetEvolutionData(selectedEvolutionData[i]);
			}
			else
			{
				tk2dSpriteDataExtension.SetSprite(evolutionItems[i].sprite, MonoSingleton<SpriteSettingManager>.Instance.GetUnknownCrabSprite(currentCreatureSlot.CreatureFamily));
				evolutionItems[i].SetEvolutionData(null);
			}
		}
		// Both counts include the base form. For example, 2 selected evolutions out of 4 items
		// gives "3/5".
		Tk2dExtensions.SetText(evolutionStageCountText, string.Format("{0}/{1}", selectedEvolutionData.Length + 1, evolutionItems.Length + 1));
		Tk2dExtensions.SetText(evolutionDamageBonusText, string.Format(percentFormat, currentCreatureSlot.DamageIncrease));
		// The panel is set directly rather than tweened, so each showing starts closed.
		evolutionDetailsTransform.SetLocalPositionY(SLIDEOUT_CLOSE_Y);
	}

	/// <summary>
	/// Builds a colored family label from a localized template, passing the family color code and
	/// then white. Families other than the three listed return an empty string.
	/// </summary>
	private string GetCreatureFamilyText(Creature.Family family)
	{
		switch (family)
		{
		case Creature.Family.Krill:
			return string.Format(Language.Get("ui_textformat_family1_colored"), MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(family).ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
		case Creature.Family.Crab:
			return string.Format(Language.Get("ui_textformat_family2_colored"), MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(family).ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
		case Creature.Family.Lobster:
			return string.Format(Language.Get("ui_textformat_family3_colored"), MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(family).ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
		default:
			return string.Empty;
		}
	}
}
