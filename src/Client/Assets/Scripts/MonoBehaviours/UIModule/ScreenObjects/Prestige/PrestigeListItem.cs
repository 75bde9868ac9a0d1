/*
 * Shows the prestige entry with the player's prestige rank and enables its button only once the
 * crab upgrade level reaches the prestige requirement. Start checks the requirement, insets the
 * row 10 units inside the parent layout's left and right bounds, and subscribes to creature level
 * changes, which re-run the check. Clicking the button opens the prestige pop-up.
 */
using UnityEngine;

public class PrestigeListItem : MonoBehaviour
{
    public tk2dUILayout parentLayout;
    public ToggleSprite backgroundToggleSprite;
    public ToggleSprite frameToggleSprite;
    public ToggleSprite thumbnailToggleSprite;
    public ToggleSpriteButton prestigeButton;
    public tk2dTextMesh nameText;

    private void Start()
    {
        CheckPrestigeCondition();

        tk2dUILayout uiLayout = GetComponent<tk2dUILayout>();
        uiLayout.SetBoundsLeft(parentLayout.GetBoundsLeft() + 10f);
        uiLayout.SetBoundsRight(parentLayout.GetBoundsRight() - 10f);

        prestigeButton.OnClickUIItem += ButtonClickHandler;

        PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded += CreatureLevelUpgradedHandler;
    }

    private void OnDestroy()
    {
        PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CreatureLevelUpgradedHandler;
    }

    private void OnEnable()
    {
        // The rank text is refreshed every time the object is enabled, so it shows the current
        // prestige count.
        nameText.SetText(string.Format(Language.Get("ui_textformat_prestigerank", "Game"), PlayerSystem.Instance.PrestigeCount), true);
    }

    private void CreatureLevelUpgradedHandler()
    {
        CheckPrestigeCondition();
    }

    private void ButtonClickHandler(tk2dUIItem uiItem)
    {
        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.PRESTIGE);
    }

    private void CheckPrestigeCondition()
    {
        if(PlayerCreatureSystem.Instance.GetCrabUpgradeLevel() >= FormulaSettings.Instance.gameVars.prestigeLevelRequirement)
        {
            SetActive(true);
        }
        else
        {
            SetActive(false);
        }
    }

    public void SetActive(bool active)
    {
        prestigeButton.IsEnabled = active;
    }
}
