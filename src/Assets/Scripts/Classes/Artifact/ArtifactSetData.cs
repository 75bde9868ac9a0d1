/*
 * Groups artifacts into a set with a shared stat bonus, a UI colour setting and a family. The
 * set's name is looked up in the Artifacts sheet by its numeric id.
 */
using UnityEngine;

public class ArtifactSetData : ScriptableObject 
{
    public const string LOCALIZATION_SHEET_NAME = "Artifacts";

	public int id;
	public ArtifactData[] artifacts;
	public Stat setStatBonus;
	public ColorSettingManager.UIArtifactColor setColorSetting;
    public ArtifactFamily family;

    public enum ArtifactFamily
    {
        General,
        FamilyA,
        FamilyB,
        FamilyC
    }

    public string Name
    {
        get
        {
            // For id 3, this builds "artifact_set_3_name".
            var key = string.Format("artifact_set_{0}_{1}", id.ToString(), "name");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }
}
