/*
 * Holds the data for one skill: icon, stat and cost. Its localized name and description come from
 * the Skills sheet under "skill_<shortKey>_name" and "skill_<shortKey>_desc".
 */
using UnityEngine;

public class SkillSettings : ScriptableObject 
{
    public const string LOCALIZATION_SHEET_NAME = "Skills";

	public string shortKey;
	public tk2dSpriteData icon;
	public Stat stat;
	public int cost;

    public string Name
    {
        get
        {
            var key = string.Format("skill_{0}_{1}", shortKey, "name");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string Description
    {
        get
        {
            var key = string.Format("skill_{0}_{1}", shortKey, "desc");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

}
