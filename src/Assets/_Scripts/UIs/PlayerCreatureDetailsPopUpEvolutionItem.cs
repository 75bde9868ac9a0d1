/*
 * List item that reports a click on its UI item as OnItemClicked, carrying the EvolutionData last
 * passed to SetEvolutionData. A click does nothing until data has been set or while there are no
 * listeners.
 */
using System;
using UnityEngine;

public class PlayerCreatureDetailsPopUpEvolutionItem : MonoBehaviour
{
	public tk2dBaseSprite sprite;

	public tk2dUIItem uiItem;

	private EvolutionData currentEvolutionData;

	public event Action<EvolutionData> OnItemClicked;

	private void Start()
	{
		uiItem.OnClick += EvolutionItemClickHandler;
	}

	private void EvolutionItemClickHandler()
	{
		if (currentEvolutionData != null && this.OnItemClicked != null)
		{
			this.OnItemClicked(currentEvolutionData);
		}
	}

	public void SetEvolutionData(EvolutionData evolutionData)
	{
		currentEvolutionData = evolutionData;
	}
}
