/*
 * Builds the credits screen in Start by queuing sections on an AutoVerticalLayout. The order is a
 * logo prefab loaded from Resources, a web address line, the game version, then each CreditData
 * entry as a localized title followed by its names. Spacing is placed between the pieces, and
 * CreateSections runs only after everything is queued.
 */
using UnityEngine;

public class CreditsPopUp : PopUp
{
	[System.Serializable]
	public class CreditData
	{
		public string titleLocalizedId;

		public string[] names;
	}

	public AutoVerticalLayout autoLayout;

	[Path(PathAttribute.PresetPath.Resources)]
	public string logoPrefabPath;

	public tk2dTextMesh creditsTitleTextMeshPrefab;

	public tk2dTextMesh creditsNameTextMeshPrefab;

	public CreditData[] creditData;

	protected override void Start()
	{
		// The logo is added straight to the sections list with a fixed 593 by 148 size rather than
		// through AppendSection.
		autoLayout.sections.Add(new GameObjectLayoutSection
		{
			gameObjectPrefab = (Resources.Load(logoPrefabPath) as GameObject),
			height = 148f,
			width = 593f
		});
		autoLayout.AppendSpace(10f);
		autoLayout.AppendSection(new tk2dTextMeshLayoutSection
		{
			textMeshPrefab = creditsNameTextMeshPrefab,
			textAnchor = TextAnchor.MiddleCenter,
			isLocalizedText = false,
			text = "www.evmevan.com"
		});
		autoLayout.AppendSpace(10f);
		autoLayout.AppendSection(new tk2dTextMeshLayoutSection
		{
			textMeshPrefab = creditsNameTextMeshPrefab,
			textAnchor = TextAnchor.MiddleCenter,
			isLocalizedText = false,
			text = MonoSingleton<GameVersion>.Instance.GetVersionString()
		});
		autoLayout.AppendSpace(50f);
		for (int i = 0; i < creditData.Length; i++)
		{
			autoLayout.AppendSection(new tk2dTextMeshLayoutSection
			{
				textMeshPrefab = creditsTitleTextMeshPrefab,
				textAnchor = TextAnchor.MiddleCenter,
				isLocalizedText = true,
				localizationId = creditData[i].titleLocalizedId,
				localizationSheetName = "Game"
			});
			autoLayout.AppendSpace(18f);
			for (int j = 0; j < creditData[i].names.Length; j++)
			{
				autoLayout.AppendSection(new tk2dTextMeshLayoutSection
				{
					textMeshPrefab = creditsNameTextMeshPrefab,
					textAnchor = TextAnchor.MiddleCenter,
					isLocalizedText = false,
					text = creditData[i].names[j]
				});
				// Names are 8 units apart with no gap after the last one. Three names therefore
				// get two gaps, and then the 50-unit block gap.
				if (j != creditData[i].names.Length - 1)
				{
					autoLayout.AppendSpace(8f);
				}
			}
			autoLayout.AppendSpace(50f);
		}
		autoLayout.CreateSections();
	}
}
