/*
 * Shows one artifact as a list row with two layers: an enabled layer with icon, level, stats and
 * an upgrade button when the artifact's level is above zero, and a disabled layer showing only the
 * name otherwise. AssignArtifact must run before UpdateDisplay, since every display method does
 * nothing while no artifact is assigned. The row redraws itself when its artifact raises
 * OnUpdated, and redraws only the upgrade button when the player's displayed relics change.
 * Clicking upgrade spends relics through PlayerSystem and asks ArtifactManager to raise the level.
 */
using UnityEngine;

public class ArtifactItem : MonoBehaviour {

	public tk2dUIItem listItem;
	public tk2dBaseSprite thumbnailIcon;
	public tk2dBaseSprite frameBackground;
	public tk2dTextMesh nameText;
	public tk2dTextMesh nameTextDisabled;
	public tk2dTextMesh levelText;
	public tk2dTextMesh[] statsTextList;
	public BuyButton upgradeButton;
	public tk2dUILayout uiLayout;
	public tk2dUILayout enabledLayerLayout;
	public tk2dUILayout disabledLayerLayout;
	public GameObject levelMaxedPanel;

	/// <summary>
	/// Set only by AssignArtifact and stays null until then; UpdateDisplay and UpdateUpgradeButton
	/// check for null.
	/// </summary>
	private Artifact assignedArtifact;

	public Artifact AssignedArtifact {
		get {
			return assignedArtifact;
		}
	}

	void Awake () {
		listItem.OnClickUIItem += ItemClickHandler;
		upgradeButton.OnClickUIItem += UpgradeButtonClickHandler;
	}


	/// <summary>
	/// Only artifacts above level zero open the detail view; a level-zero row shows the disabled
	/// layer.
	/// </summary>
	void ItemClickHandler (tk2dUIItem uiItem) {
		if (assignedArtifact.Level>0) {
			MonoSingleton<UIManager>.Instance.DisplayArtifact (assignedArtifact);
		}
	}

	/// <summary>
	/// Each call adds subscriptions to the given artifact and to PlayerSystem; OnDestroy removes
	/// them from whichever artifact is assigned at that time.
	/// </summary>
	public void AssignArtifact (Artifact artifact) {
		assignedArtifact = artifact;
		assignedArtifact.OnUpdated += ArtifactUpdatedHandler;
		PlayerSystem.Instance.OnDisplayedRelicsUpdated += RelicUpdatedHandler;
	}

	/// <summary>
	/// Only the upgrade button depends on the relic count, so only it is redrawn.
	/// </summary>
	void RelicUpdatedHandler () {
		UpdateUpgradeButton ();
	}

	void OnDestroy () {
		assignedArtifact.OnUpdated -= ArtifactUpdatedHandler;
		PlayerSystem.Instance.OnDisplayedRelicsUpdated -= RelicUpdatedHandler;
	}

	void ArtifactUpdatedHandler () {
		UpdateDisplay ();
	}

	public void UpdateDisplay () {
		if (assignedArtifact!=null) {
			if (assignedArtifact.Level>0) {
				thumbnailIcon.gameObject.SetActive (true);
				thumbnailIcon.SetSprite (assignedArtifact.Icon);
				// The frame sprite is chosen by the family of the artifact's parent set, not by
				// the artifact itself.
				frameBackground.SetSprite (MonoSingleton<SpriteSettingManager>.Instance.GetArtifactItemFrameSprite (assignedArtifact.parentSet.data.family));
				nameText.SetText (assignedArtifact.Name);

				string levelStr;
				// Both formats get the same three arguments (level, highlight color code, white
				// color code); only the language key differs between maxed and not maxed.
				if (assignedArtifact.IsLevelMaxed) {
					levelStr = string.Format(Language.Get("ui_textformat_level_max_colored", "Game"), assignedArtifact.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), UnityEngine.Color.white.ToTk2dTextColorCode());
				} else {
					levelStr = string.Format(Language.Get("ui_textformat_level_colored", "Game"), assignedArtifact.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), UnityEngine.Color.white.ToTk2dTextColorCode());
				}
				levelText.SetText(levelStr);

				Stat[] stats = assignedArtifact.GetStats();
				// Iterates the text slots rather than the stats: with 2 stats and 3 slots, the
				// third slot keeps its earlier text, and stats beyond the slot count are not
				// shown.
				for (int i=0; i<statsTextList.Length; i++) {
					if (stats.Length>i) {
						statsTextList[i].SetText(stats[i].GetDescription(true));
					}
				}

				UpdateUpgradeButton();
				SetActive ( true );
			} else {
				nameTextDisabled.SetText (assignedArtifact.Name);
				SetActive ( false );
			}
		}
	}

	/// <summary>
	/// Three cases: maxed shows the max panel and hides the button, level above zero shows the
	/// button with its cost, and level zero leaves both as they were.
	/// </summary>
	public void UpdateUpgradeButton () {
		if (assignedArtifact!=null) {
			if (assignedArtifact.IsLevelMaxed) {
				levelMaxedPanel.SetActive (true);
				upgradeButton.gameObject.SetActive (false);
			} else if (assignedArtifact.Level>0) {
				levelMaxedPanel.SetActive (false);
				upgradeButton.gameObject.SetActive (true);
				int upgradeCost = FormulaCalculations.CalculateUpgradeArtifactCost (assignedArtifact);
				upgradeButton.UpdateCostText (upgradeCost);
				// MaxLevel 0 counts as no cap here. Example: cost 50 with 40 displayed relics
				// disables the button even below max level.
				if (upgradeCost<=PlayerSystem.Instance.DisplayedRelics&&(assignedArtifact.MaxLevel==0||assignedArtifact.MaxLevel>assignedArtifact.Level)) {
					upgradeButton.IsEnabled = true;
				} else {
					upgradeButton.IsEnabled = false;
				}
			}
		}
	}

	/// <summary>
	/// The enabled state is only refreshed on events, so the cost is computed again and checked
	/// against both the displayed and the actual relic counts before anything is spent.
	/// </summary>
	void UpgradeButtonClickHandler (tk2dUIItem uiItem) {
		if (upgradeButton.IsEnabled) {
			int upgradeCost = FormulaCalculations.CalculateUpgradeArtifactCost (assignedArtifact);
			if (upgradeCost<=PlayerSystem.Instance.DisplayedRelics&&upgradeCost<=(int)PlayerSystem.Instance.Relics&&(assignedArtifact.MaxLevel==0||assignedArtifact.MaxLevel>assignedArtifact.Level)) {
				// Both relic counts are reduced by the same amount before the upgrade, so the
				// displayed and actual totals stay in step.
				PlayerSystem.Instance.AddRelics (-upgradeCost);
				PlayerSystem.Instance.AddDisplayedRelics (-upgradeCost);
				MonoSingleton<ArtifactManager>.Instance.UpgradeArtifact (assignedArtifact, upgradeCost);
				UpdateDisplay ();
				// The level-up effect plays 67.5 units below the frame and is parented to this
				// row.
				Vector3 effectPos = frameBackground.transform.position+new Vector3(0, -67.5f, 0);
				MonoSingleton<EffectsManager>.Instance.PlayEffect (EffectsManager.Effects.Artifact_LevelUp2, effectPos, null, null, transform);
			}
		}
	}

	/// <summary>
	/// The outer layout takes the height of whichever layer is shown, so the list spaces rows by
	/// their visible size.
	/// </summary>
	public void SetActive ( bool active ) {
		if (active) {
			enabledLayerLayout.gameObject.SetActive (true);
			disabledLayerLayout.gameObject.SetActive (false);
			uiLayout.SetBoundsHeight (enabledLayerLayout.GetBoundsHeight());
		} else {
			enabledLayerLayout.gameObject.SetActive (false);
			disabledLayerLayout.gameObject.SetActive (true);
			uiLayout.SetBoundsHeight (disabledLayerLayout.GetBoundsHeight());
		}
	}

}
