/*
 * Shows one creature's evolution entry in a pop-up, keyed by shortKey, with its icon, name,
 * evolution count and a new-evolution alert, all read from EvolutionManager. Init must run before
 * the item can react to clicks or slot changes. It binds to the creature slot named by the
 * evolution info and to the item's click event, then draws the entry. Clicks are passed on only
 * once the creature has evolved at least once.
 */
using UnityEngine;

public class EvolutionPopUpItem : MonoBehaviour {
	public string shortKey;
	public tk2dBaseSprite iconSprite;
	public tk2dTextMesh nameText;
	public tk2dTextMesh countText;

	public AlertIcon alertIcon;

	public tk2dUIItem uiItem;
	
	private PlayerCreatureSlot currentCreatureSlot;

	public event System.Action<EvolutionData> OnEvolutionItemClicked;

	public void Init() {
		// The old slot is unsubscribed first, so a repeated Init (for example after shortKey
		// changes) leaves exactly one handler, on the current slot.
		if (currentCreatureSlot != null) {
			currentCreatureSlot.OnCreatureChanged -= CreatureSlotCreatureChangedHandler;
		}

		EvolutionCreatureInfo evolutionCreatureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(shortKey);
		currentCreatureSlot = PlayerCreatureSystem.Instance.CreatureSlots[evolutionCreatureInfo.slotIndex] as PlayerCreatureSlot;
		currentCreatureSlot.OnCreatureChanged += CreatureSlotCreatureChangedHandler;

		uiItem = GetComponent<tk2dUIItem>();
		if (uiItem != null) {
			// Removing the handler before adding it stops repeated Init calls from firing the
			// click handler more than once.
			uiItem.OnClickUIItem -= ItemClickedHandler;
			uiItem.OnClickUIItem += ItemClickedHandler;
		}

		UpdateDisplay();
	}

	void CreatureSlotCreatureChangedHandler(CreatureSlot slot) {
		// The slot event fires for any creature change, so the item redraws only when the slot now
		// holds this item's creature.
		if (slot.CreatureData.shortKey == shortKey) {
			UpdateDisplay();
		}
	}

	void ItemClickedHandler(tk2dUIItem uiItem) {
		EvolutionCreatureInfo evolutionCreatureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(shortKey);
		// Entries with zero evolutions stay locked: the click is dropped, but the UI item is still
		// exited.
		if (evolutionCreatureInfo.evolutionCount > 0 && OnEvolutionItemClicked != null) {
			OnEvolutionItemClicked(MonoSingleton<EvolutionManager>.Instance.GetEvolutionData(shortKey));
		}
		
		uiItem.Exit();
	}
	
	void OnEnable() {
		UpdateDisplay();
	}

	public void UpdateDisplay() {
		EvolutionCreatureInfo evolutionCreatureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(shortKey);
		int count = evolutionCreatureInfo.evolutionCount;

		if (count > 0) {
			iconSprite.SetSprite(evolutionCreatureInfo.creatureData.upgradeThumbnail);
			nameText.SetText(evolutionCreatureInfo.CreatureName);
			countText.SetText(count.ToString());
			
			alertIcon.SetActive(evolutionCreatureInfo.isNewEvolution);
		} else {
			iconSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetUnknownCrabSprite(CreatureSettings.Instance.PlayerCreatures[evolutionCreatureInfo.slotIndex].family));
			nameText.SetText("???");
			countText.SetText(count.ToString());

			alertIcon.SetActive(false);
		}
	}

	public void ClearNewEvolution() {
		EvolutionCreatureInfo evolutionCreatureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(shortKey);
		evolutionCreatureInfo.isNewEvolution = false;
		// Hides the alert at once instead of waiting for the next UpdateDisplay.
		alertIcon.SetActive(false);
	}

}
