/*
 * Fills a details pop-up for one special creature from the slot given through SetCreatureSlot,
 * which must be called before the pop-up is shown, because PrepareBeforeShowPopUp reads that slot
 * directly.
 */
using UnityEngine;

public class SpecialCreatureDetailsPopUp : PopUp
{
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh levelText;
    public tk2dTextMesh damageText;
    public tk2dTextMesh spawnRateText;
    public tk2dTextMesh critRateText;
    public tk2dTextMesh critDamageText;
    public tk2dTextMesh dodgeText;
    public tk2dTextMesh speedText;
    public tk2dTextMesh extraInfoText;
    public tk2dTextMesh extraInfoText2;

    private SpecialCreatureSlot currentCreatureSlot;

    /// <summary>
    /// Only stores the reference; labels are not updated until the next show.
    /// </summary>
    public void SetCreatureSlot(SpecialCreatureSlot slot)
    {
        currentCreatureSlot = slot;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        iconSprite.SetSprite(currentCreatureSlot.CreatureThumbnailSprite);

        nameText.SetText(currentCreatureSlot.CreatureName, true);

        descriptionText.SetText(currentCreatureSlot.CreatureDescription, true);

        // The localized damage format takes the display-formatted damage plus two tk2d colour
        // codes, the configured highlight colour and white.
        damageText.SetText(string.Format(Language.Get("ui_textformat_damage_colored"),
                           NumberUtils.ToGameDisplayString(currentCreatureSlot.FinalDamage),
                           MonoSingleton<ColorSettingManager>.Instance.uiQueenDPSToDmgColor.ToTk2dTextColorCode(),
                           Color.white.ToTk2dTextColorCode()), true);

        // The spawn-rate field is always cleared for special creatures.
        spawnRateText.SetText(string.Empty, true);

        string formatStr = "{0}%";
        // Chance values are printed as given followed by "%", with no scaling; a chance of 25
        // shows "25%".
        critRateText.SetText(string.Format(formatStr, currentCreatureSlot.FinalCriticalChance), true);
        critDamageText.SetText(string.Format("x{0}", currentCreatureSlot.FinalCriticalDamageMultiplier), true);
        dodgeText.SetText(string.Format(formatStr, currentCreatureSlot.FinalDodgeChance), true);
        // Speed is rounded to a whole number, so 12.6 shows as 13.
        speedText.SetText(Mathf.RoundToInt(currentCreatureSlot.FinalSpeed).ToString(), true);
        extraInfoText.SetText(currentCreatureSlot.ExtraInfo1, true);
        extraInfoText2.SetText(currentCreatureSlot.ExtraInfo2, true);
    }
}
