/*
 * Displays one evolution option: thumbnail, name, up to evolutionBonusStats.Length stat bonuses,
 * and a marker once the creature has evolved. UpdateEvolutionData stores the data that
 * GetEvolutionData returns, then renders it.
 */
using UnityEngine;

public class PlayerCreatureEvolutionChoiceItem : MonoBehaviour
{
    public tk2dSprite evolutionCreatureThumbnail;
    public tk2dTextMesh evolutionName;
    public tk2dTextMesh[] evolutionBonusStats;

    public GameObject panelContainer;
    public tk2dUIItem uiItem;
    public tk2dUILayout uiLayout;

    public tk2dBaseSprite evolvedMarker;

    private EvolutionData evolutionData;

    public EvolutionData GetEvolutionData()
    {
        return evolutionData;
    }

    public void UpdateEvolutionData(EvolutionData evolutionData)
    {
        this.evolutionData = evolutionData;

        UpdateDisplayInfo(this.evolutionData);
    }

    public void UpdateDisplayInfo(EvolutionData evolutionData)
    {
        evolutionCreatureThumbnail.SetSprite(evolutionData.creatureData.upgradeThumbnail);
        evolutionName.SetText(evolutionData.creatureData.name);

        for (int i = 0; i < evolutionBonusStats.Length; i++)
        {
            // Slots beyond the number of bonuses are hidden, and bonuses beyond the number of
            // slots are not shown.
            if (evolutionData.statBonus.Length > i)
            {
                evolutionBonusStats[i].gameObject.SetActive(true);
                // The colour code goes between the short type and the amount, so the highlight
                // colour applies to the amount.
                evolutionBonusStats[i].SetText(evolutionData.statBonus[i].GetTypeShortString() + " " + MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode() + evolutionData.statBonus[i].GetAmountString());
            }
            else
            {
                evolutionBonusStats[i].gameObject.SetActive(false);
            }
        }
        
        // Reads the stored field, not the parameter, so a direct UpdateDisplayInfo call checks the
        // previously stored creature.
        if (EvolutionManager.Instance.GetEvolutionCount(this.evolutionData.creatureData.shortKey) > 0)
        {
            evolvedMarker.gameObject.SetActive(true);
        }
        else
        {
            evolvedMarker.gameObject.SetActive(false);
        }
    }

    public void TogglePanelContainer(bool show)
    {
        panelContainer.SetActive(show);
    }
}
