/*
 * Runs a buy button for artifacts whose price comes from FormulaCalculations, based on how many
 * artifacts the player already owns. Start subscribes to clicks and to displayed-relic updates.
 * Each path recomputes the price and resets IsEnabled through CheckNextArtifactCost. A click takes
 * the relics first and then asks ArtifactManager for the artifact, giving the relics back if none
 * comes. On success it shows the artifact, refreshes the cost display and saves the game.
 */
using UnityEngine;

public class BuyArtifactButton : BuyButton
{
	#region UI Button Events intialization and handlers.
		
	protected override void Start()
	{
        OnClickUIItem += ButtonClickedHandler;
        // A change in displayed relics can make the price affordable or not, so the enabled look
        // is checked again on every update.
        PlayerSystem.Instance.OnDisplayedRelicsUpdated += PlayerRelicsUpdatedHandler;

        CheckNextArtifactCost();
	}

    /// <summary>
    /// A cost of zero or less hides the cost background and caption and shows zeroCostText. It also
    /// disables the tk2dUIItem, so the button takes no clicks until a later call finds a positive
    /// cost.
    /// </summary>
    public void UpdateArtifactCost()
    {
        int cost = FormulaCalculations.CalculateBuyArtifactCost(ArtifactManager.Instance.ArtifactsCount);
        UpdateCostText(cost);
        
        if (cost > 0)
        {
            costBackgroundToggleSprite.gameObject.SetActive(true);
            buttonText1.gameObject.SetActive(true);

            zeroCostText.gameObject.SetActive(false);

            GetUIItem().enabled = true;
        }
        else
        {
            costBackgroundToggleSprite.gameObject.SetActive(false);
            buttonText1.gameObject.SetActive(false);

            zeroCostText.gameObject.SetActive(true);

            GetUIItem().enabled = false;
        }

        CheckNextArtifactCost();
    }

    void ButtonClickedHandler(tk2dUIItem uiItem)
    {
        int cost = FormulaCalculations.CalculateBuyArtifactCost(ArtifactManager.Instance.ArtifactsCount);

        
        // Check if we have enough displayed Relics & actual Relics if neccesary to buy the artifact.
        if (cost > 0 && 
                      PlayerSystem.Instance.DisplayedRelics >= cost && 
                      (int)PlayerSystem.Instance.Relics >= cost)
        {
            // Relics are taken before BuyArtifact runs; the else branch adds the same amount back
            // if no artifact is returned.
            PlayerSystem.Instance.AddRelics(-cost);
            PlayerSystem.Instance.AddDisplayedRelics(-cost);
            
            var artifact = ArtifactManager.Instance.BuyArtifact(cost);
            if (artifact != null)
            {
                UIManager.Instance.ShowNewArtifact(artifact);
                // Owning one more artifact changes the input to the cost formula, so the price and
                // the visuals are recalculated before saving.
                UpdateArtifactCost();
                GameManager.Instance.SaveGame(true);
            }
            else
            {
                PlayerSystem.Instance.AddRelics(cost);
                PlayerSystem.Instance.AddDisplayedRelics(cost);
            }
        }
    }
    private void PlayerRelicsUpdatedHandler()
    {
        CheckNextArtifactCost();
    }

    void CheckNextArtifactCost()
    {
        int cost = FormulaCalculations.CalculateBuyArtifactCost(ArtifactManager.Instance.ArtifactsCount);

        // With a zero cost the button keeps its enabled look; clicks are blocked only by the
        // tk2dUIItem that UpdateArtifactCost disabled.
        if (cost > 0)
        {
            if (PlayerSystem.Instance.DisplayedRelics >= cost)
            {
                IsEnabled = true;
            }
            else
            {
                IsEnabled = false;
            }
        }
        else
        {
            IsEnabled = true;
        }
    }

    #endregion
}
