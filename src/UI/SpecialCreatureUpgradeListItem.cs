/*
 * Shows one special creature's name, thumbnail and stats, and opens its details popup on click.
 * AssignCreatureSlot binds a slot, subscribes to its stat recalculation event and draws everything
 * at once. Later recalculations only set a flag, and LateUpdate redraws the stats once per frame
 * no matter how many events arrived.
 */
using UnityEngine;

public class SpecialCreatureUpgradeListItem : MonoBehaviour
{
    public tk2dUILayout uiLayout;
    public tk2dUIItem listItem;
    public tk2dTextMesh nameText;
    public tk2dTextMesh levelText;
    public tk2dTextMesh damageText;
    public tk2dTextMesh critRateText;
    public tk2dTextMesh critDamageText;
    public tk2dTextMesh dodgeText;
    public tk2dTextMesh speedText;
    public tk2dSprite creatureThumbnailSprite;
    public tk2dTextMesh statPanelText1;
    public tk2dTextMesh statPanelText2;

    SpecialCreatureSlot ownerSlot;

    bool isCreatureStatInfoRequireUpdate;
    bool isCreatureDisplayInfoRequireUpdate;

    void Awake()
    {
        listItem.OnClickUIItem += ListItemClickHandler;
    }

    void Start()
    {
    }

    void LateUpdate()
    {
        // Deferring to LateUpdate folds several recalculations in one frame into a single redraw.
        if (isCreatureStatInfoRequireUpdate) UpdateCreatureStatInfo();
        if (isCreatureDisplayInfoRequireUpdate) UpdateCreatureDisplayInfo();
    }

    public void AssignCreatureSlot(SpecialCreatureSlot slot)
    {
        // Removing the handler from the previous slot stops it from marking this item dirty after
        // reassignment.
        if (ownerSlot != null)
        {
            ownerSlot.OnStatsRecalculated -= OwnerSlotStatsRecalculatedHandler;
        }

        ownerSlot = slot;
        ownerSlot.OnStatsRecalculated += OwnerSlotStatsRecalculatedHandler;

        UpdateCreatureStatInfo();
        UpdateCreatureDisplayInfo();
    }

    void ListItemClickHandler(tk2dUIItem uiItem)
    {
        UIManager.Instance.ShowSpecialCreatureDetailsPopUp(ownerSlot);
    }

    void OwnerSlotStatsRecalculatedHandler(CreatureSlot slot)
    {
        isCreatureStatInfoRequireUpdate = true;
    }

    public void UpdateCreatureStatInfo()
    {
        UpdateLevelText(ownerSlot.Level);
        UpdateDamageText(ownerSlot.FinalDamage);
        UpdateStatsText(ownerSlot);
        UpdateSpawnInterval();

        // Clearing the flag here also covers the direct call from AssignCreatureSlot.
        isCreatureStatInfoRequireUpdate = false;
    }

    public void UpdateCreatureDisplayInfo()
    {
        UpdateNameText(ownerSlot.CreatureName);
        UpdateCreatureThumbnail(ownerSlot.CreatureThumbnailSprite);

        isCreatureDisplayInfoRequireUpdate = false;
    }

    public void UpdateNameText(string name)
    {
        nameText.SetText(name, true);
    }

    public void UpdateLevelText(int level)
    {
        levelText.SetText(level.ToString(), true);
    }

    public void UpdateDamageText(double damage)
    {
        // The localized format receives the display-formatted damage, a highlight color code and a
        // white color code, and it decides where each one goes.
        damageText.SetText(string.Format(Language.Get("ui_textformat_damage_colored", "Game"), NumberUtils.ToGameDisplayString(damage), MonoSingleton<ColorSettingManager>.Instance.uiQueenDPSToDmgColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
    }

    public void UpdateStatsText(CreatureSlot slot)
    {
        // Values are printed as stored with no scaling, so a chance of 0.05 would show as 0.05%.
        const string percentageStringFormat = "{0}%";

        critRateText.SetText(string.Format(percentageStringFormat, slot.FinalCriticalChance), true);
        critDamageText.SetText(string.Format("x{0}", slot.FinalCriticalDamageMultiplier), true);
        dodgeText.SetText(string.Format(percentageStringFormat, slot.FinalDodgeChance), true);
        // Speed is rounded to a whole number, so 3.4 shows as 3.
        speedText.SetText(Mathf.RoundToInt(slot.FinalSpeed).ToString(), true);
    }

    public void UpdateCreatureThumbnail(tk2dSpriteData spriteData)
    {
        creatureThumbnailSprite.SetSprite(spriteData);
    }

    public void UpdateSpawnInterval()
    {
        // One decimal place is shown: an interval of 2.46 shows as 2.5 sec.
        statPanelText2.SetText(string.Format("{0} sec", ownerSlot.FinalSpawnInterval.ToString("0.0")), true);
    }
}
