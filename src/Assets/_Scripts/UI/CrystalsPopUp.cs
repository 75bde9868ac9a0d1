/*
 * Displays the player's crystal collection in three sets, Amethyst, Emerald and Garnet, each with
 * its slots plus progress, per-crystal effect and set-effect texts, and full-set totals below
 * them. Init links every slot to its crystalIndex and subscribes to CrystalManager's acquisition
 * event, so alert icons follow newly acquired crystals. Each show rebuilds all slots and texts
 * from CrystalManager through UpdateDisplay. Hiding clears the new-crystal flags both in the
 * manager and on the icons.
 */
using UnityEngine;
using System.Collections.Generic;
public class CrystalsPopUp : PopUp
{
	public CrystalsPopUpItem[] set1Items;
	public tk2dTextMesh set1SetProgressText;
	public tk2dTextMesh set1CrystalEffectText;
	public tk2dTextMesh set1SetEffectText;
	
	public CrystalsPopUpItem[] set2Items;
	public tk2dTextMesh set2SetProgressText;
	public tk2dTextMesh set2CrystalEffectText;
	public tk2dTextMesh set2SetEffectText;
	
	public CrystalsPopUpItem[] set3Items;
	public tk2dTextMesh set3SetProgressText;
	public tk2dTextMesh set3CrystalEffectText;
	public tk2dTextMesh set3SetEffectText;
	
	public tk2dTextMesh fullSetProgressText;
	public tk2dTextMesh fullSetEffectText;
	
	/// <summary>
	/// Maps each crystal's crystalIndex to its on-screen slot, because acquisition events carry
	/// only crystal data and need this lookup to find the slot to update; it is filled once in
	/// Init.
	/// </summary>
	private Dictionary<int, CrystalsPopUpItem> items = new Dictionary<int, CrystalsPopUpItem>();
	
	public override void Init()
	{
		base.Init();
		// Slot i of each set is paired with entry i of GetCrystalDataByType for that type, so each
		// type must return at least as many entries as the set has slots, in the same order
		// UpdateSetDisplay uses; Dictionary.Add throws on a repeated crystalIndex, so Init may run
		// only once.
		for (int i = 0; i < set1Items.Length; ++i)
		{
			var data = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Amethyst);
			set1Items[i].Init();
			items.Add(data[i].crystalIndex, set1Items[i]);
		}
		
		for (int i = 0; i < set2Items.Length; ++i)
		{
			var data = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Emerald);
			set2Items[i].Init();
			items.Add(data[i].crystalIndex, set2Items[i]);
		}
		
		for (int i = 0; i < set3Items.Length; ++i)
		{
			var data = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Garnet);
			set3Items[i].Init();
			items.Add(data[i].crystalIndex, set3Items[i]);
		}
		
		UpdateDisplay();
		// Subscribing after the first UpdateDisplay means every slot is already in items before an
		// event can reach CrystalAcquiredHandler.
		MonoSingleton<CrystalManager>.Instance.OnCrystalAcquired += CrystalAcquiredHandler;
		
		// Activating and then deactivating lets Unity run first-activation callbacks such as Awake
		// on the popup's children while leaving the popup hidden.
		gameObject.SetActive(true);
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Shows or clears the slot's alert icon to match isNewCrystal; an index missing from items
	/// throws KeyNotFoundException.
	/// </summary>
	private void CrystalAcquiredHandler(CrystalData crystalData)
	{
		if (crystalData.isNewCrystal) {
			items[crystalData.crystalIndex].SetAlertIconActive(true);
		} else {
			items[crystalData.crystalIndex].SetAlertIconActive(false);
		}
	}
	
	public override void HidePopUp()
	{
		base.HidePopUp();
		// Clearing the flags in CrystalManager first means the next UpdateDisplay, run on show,
		// finds no new crystals; the loops below clear the icons now rather than waiting for that
		// refresh.
		MonoSingleton<CrystalManager>.Instance.UnsetAllNewCrystals();
		for (int i = 0; i < set1Items.Length; ++i) {
			set1Items[i].SetAlertIconActive(false);
		}
		for (int i = 0; i < set2Items.Length; ++i) {
			set2Items[i].SetAlertIconActive(false);
		}
		for (int i = 0; i < set3Items.Length; ++i) {
			set3Items[i].SetAlertIconActive(false);
		}
	}
	
	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		UpdateDisplay();
	}
	
	private void UpdateDisplay()
	{
		UpdateSetDisplay(
			crystalType:CrystalManager.CrystalType.Amethyst,
			setItems:set1Items,
			setProgressText:set1SetProgressText,
			crystalEffectText:set1CrystalEffectText,
			setEffectText:set1SetEffectText,
			familyNameKey:"ui_text_family1",
			familyColorCode:MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(Creature.Family.Krill).ToTk2dTextColorCode()
		);
		
		UpdateSetDisplay(
			crystalType:CrystalManager.CrystalType.Emerald,
			setItems:set2Items,
			setProgressText:set2SetProgressText,
			crystalEffectText:set2CrystalEffectText,
			setEffectText:set2SetEffectText,
			familyNameKey:"ui_text_family2",
			familyColorCode:MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(Creature.Family.Crab).ToTk2dTextColorCode()
		);
		
		UpdateSetDisplay(
			crystalType:CrystalManager.CrystalType.Garnet,
			setItems:set3Items,
			setProgressText:set3SetProgressText,
			crystalEffectText:set3CrystalEffectText,
			setEffectText:set3SetEffectText,
			familyNameKey:"ui_text_family3",
			familyColorCode:MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(Creature.Family.Lobster).ToTk2dTextColorCode()
		);
		
		int fullSetProgress = MonoSingleton<CrystalManager>.Instance.GetCrystalFullSetCount();
		// Max turns a zero multiplier, for example before any full set, into a shown bonus of 1;
		// the second value in the effect text previews the multiplier one full set ahead, so
		// progress 2 asks for level 3.
		int fullSetBonus = Mathf.Max(MonoSingleton<CrystalManager>.Instance.GetCrystalFullSetDamageMultiplier(), 1);
		fullSetProgressText.SetText(string.Format(Language.Get("ui_popup_crystals_textformat_fullsetprogress"), fullSetProgress, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		fullSetEffectText.SetText(string.Format(
			Language.Get("ui_popup_crystals_textformat_fullseteffect"), 
			fullSetBonus,
			MonoSingleton<CrystalManager>.Instance.GetCrystalFullSetDamageMultiplier(fullSetProgress+1),
			MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(),
			Color.white.ToTk2dTextColorCode())
		);
	}
	
	
	
	
	/// <summary>
	/// Refreshes one crystal type: slot i shows data[i], is hidden when its count is 0 and gets an
	/// alert icon when the crystal is new, then the three texts are rebuilt from CrystalManager's
	/// set and bonus values.
	/// </summary>
	private void UpdateSetDisplay(CrystalManager.CrystalType crystalType, CrystalsPopUpItem[] setItems, tk2dTextMesh setProgressText, tk2dTextMesh crystalEffectText, tk2dTextMesh setEffectText, string familyNameKey, string familyColorCode)
	{
		var data = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(crystalType);
		for (int i = 0; i < setItems.Length; ++i)
		{
			setItems[i].SetAmount(data[i].crystalCount);
			
			if (data[i].crystalCount > 0)
			{
				setItems[i].SetActive(true);
			}
			else
			{
				setItems[i].SetActive(false);
			}
			
			if (data[i].isNewCrystal) {
				setItems[i].SetAlertIconActive(true);
			} else {
				setItems[i].SetAlertIconActive(false);
			}
		}
		
		int setProgress = MonoSingleton<CrystalManager>.Instance.GetCrystalSetCount(crystalType);
		int crystalBonus = MonoSingleton<CrystalManager>.Instance.GetCrystalBonusDamageStatAmount(crystalType);
		int setBonus = Mathf.Max(MonoSingleton<CrystalManager>.Instance.GetCrystalSetDamageMultiplier(crystalType), 1);
		// Format indices follow argument order, {0} family name, {1} set count, {2} family color
		// code, {3} highlight color and {4} white, so the localized string must use these
		// positions.
		setProgressText.SetText(string.Format(Language.Get("ui_popup_crystals_textformat_setprogress"), Language.Get(familyNameKey), setProgress, familyColorCode, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		setEffectText.SetText(string.Format(
			Language.Get("ui_popup_crystals_textformat_seteffect"), 
			setBonus,
			MonoSingleton<CrystalManager>.Instance.GetCrystalSetDamageMultiplier(setProgress+1),
			MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(),
			Color.white.ToTk2dTextColorCode())
		);
		// Here {0} is the bonus damage stat, {1} the family name, {2} highlight, {3} white and {4}
		// the family color, an order that differs from the progress text.
		crystalEffectText.SetText(string.Format(
			Language.Get("ui_popup_crystals_textformat_crystaleffect"), 
			crystalBonus,
			Language.Get(familyNameKey),
			MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(),
			Color.white.ToTk2dTextColorCode(),
			familyColorCode)
		);
	}
}
