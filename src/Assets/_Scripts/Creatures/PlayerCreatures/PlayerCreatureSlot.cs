/*
 * Extends CreatureSlot for player creatures with an evolution path, localized text and unlocking
 * by player progress. EvolutionSelections is the path taken: its count is the tier, and it is
 * handed to the base setting's evolutions to look up the current and next tiers. Saving adds the
 * selections to the base JSON. Loading replays them, reapplying each tier's stat bonuses while
 * level requirements hold. The constructor also subscribes to PlayerSystem progress so the slot
 * can unlock during play.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class PlayerCreatureSlot : CreatureSlot {

	private const string LOCALIZATION_SHEET_NAME = "PlayerCreatures";

	public List<int> EvolutionSelections;

	public PlayerCreatureSlot() {
		EvolutionSelections = new List<int> ();

		// The constructor needs PlayerSystem.Instance to exist already.
		PlayerSystem.Instance.OnProgressUpdated += PlayerProgressUpdated;
	}

	public int CurrentTier {
		// Each selection is one tier, so two selections mean tier 2.
		get { return EvolutionSelections.Count; }
	}

	public EvolutionTierData NextEvolutionTierData {
		get { return ((PlayerCreatureSlotBaseSetting)BaseSetting).evolutions.GetNextTier (EvolutionSelections); }
	}

	public EvolutionTierData CurrentEvolutionTierData {
		get { return ((PlayerCreatureSlotBaseSetting)BaseSetting).evolutions.GetCurrentTier (EvolutionSelections); }
	}

	public EvolutionData CurrentEvolutionData {
		get { return ((PlayerCreatureSlotBaseSetting)BaseSetting).evolutions.GetCurrentEvolutionData(EvolutionSelections);}
	}

	public bool IsNextEvolutionLevelRequirementMet {
		get { 
			if (NextEvolutionTierData != null) {				
				// The requirement is inclusive: a requirement of 10 is met at Level 10. With no
				// next tier, the result is false.
				if (NextEvolutionTierData.levelRequirement <= Level) {
					return true;
				} else {
					return false;
				}
			} else {
				return false;
			}
		}
	}

	public override string CreatureName {
		get {
			// A shortKey of crab looks up crab_name in the PlayerCreatures sheet.
			string name = string.Format("{0}_{1}", this.CreatureData.shortKey, "name");

			return Language.Get (name, LOCALIZATION_SHEET_NAME);
		}
	}

	public override string CreatureDescription {
		get {
			return Language.Get (((PlayerCreatureSlotBaseSetting)BaseSetting).descriptionKey, LOCALIZATION_SHEET_NAME);
		}
	}

	CreatureData _creatureData;
	public override CreatureData CreatureData {
		get { 
			return _creatureData;
		}
	}

	public int UnlockProgressRequirement { get { return ((PlayerCreatureSlotBaseSetting)BaseSetting).unlockProgressRequirement; } }

	public void ChangeCreatureData(CreatureData newCreatureData)
	{
		_creatureData = newCreatureData;
	}

	public EvolutionData[] GetSelectedEvolutionData()
	{
		return ((PlayerCreatureSlotBaseSetting)BaseSetting).evolutions.GetSelectedEvolutionData (EvolutionSelections);
	}

	public override string GetSaveGameData()
	{
		// The base JSON is parsed into the player save type, given Evols, and serialized again.
		PlayerCreatureSlotSaveData saveData = JsonConvert.DeserializeObject<PlayerCreatureSlotSaveData>(base.GetSaveGameData ());
		saveData.Evols = this.EvolutionSelections;

		return JsonConvert.SerializeObject (saveData);
	}

	public override void LoadSaveGameData(int versionNumber, string dataString)
	{
		base.LoadSaveGameData (versionNumber, dataString);

		if (IsLocked) {
			// On load, progress strictly above the requirement or any prestige unlocks the slot.
			if (PlayerSystem.Instance.Progress > UnlockProgressRequirement || PlayerSystem.Instance.PrestigeCount > 0) {
				Unlock ();
			}
		}
		
		PlayerCreatureSlotSaveData saveData = JsonConvert.DeserializeObject<PlayerCreatureSlotSaveData> (dataString);

		// A selection is added only while the next tier's level requirement is met by the loaded
		// Level. Once one fails, the tier stops advancing, so all later entries are skipped as
		// well.
		for (int i = 0; i < saveData.Evols.Count; i++) {
			if (IsNextEvolutionLevelRequirementMet) {
				EvolutionSelections.Add (saveData.Evols [i]);

				foreach (Stat s in CurrentEvolutionData.statBonus) {
					AddStat (s);

				}

				Stat dpsToDamageStat = new Stat (Stat.Type.AllPlayerCreatureBonusFromAutoDamage, CurrentEvolutionData.dpsToDamageIncrease);
				MonoSingleton<GlobalStatSystem>.Instance.AddStat (dpsToDamageStat);
			}
		}
	}

	private void PlayerProgressUpdated()
	{
		// Unlike loading, this path needs a positive requirement and triggers a burst spawn and an
		// unlock message.
		if (IsLocked && PlayerSystem.Instance.Progress > UnlockProgressRequirement && UnlockProgressRequirement > 0) {
			Unlock ();
			MonoSingleton<CreatureSpawnManager>.Instance.PlayerCreatureUnlockedBurstSpawn (this);
			MonoSingleton<UIManager>.Instance.ShowCrabUnlockedMessage (this);
		}
	}
}
