/*
 * Holds the data for one power-up and its talents: cost settings, unlock level, icons, and
 * localized text from the PowerUps sheet. The power-up and each nested TalentData both build keys
 * as "powerup_<shortKey>_<suffix>". As a result, a talent and a power-up with the same shortKey
 * read the same name entry.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;

public class PowerUpData : ScriptableObject
{
    public const string LOCALIZATION_SHEET_NAME = "PowerUps";

    [Serializable]
    public class TalentData
    {
        public string name;
        public string shortKey;
        public tk2dSpriteData iconSprite;
        /// <summary>
        /// TextArea shows the field in the Inspector as a multi-line box of 3 to 5 lines.
        /// </summary>
        [TextArea(3, 5)]
        public string description;
        public int id;

        public string Name
        {
            get
            {
                var key = string.Format("powerup_{0}_{1}", shortKey, "name");
                return Language.Get(key, LOCALIZATION_SHEET_NAME);
            }
        }

        public string Description
        {
            get
            {
                // The talent's description uses the "desc" suffix, while the power-up's own text
                // uses "shortdesc" and "nextleveldiff".
                var key = string.Format("powerup_{0}_{1}", shortKey, "desc");
                return Language.Get(key, LOCALIZATION_SHEET_NAME);
            }
        }
    }

    /// <summary>
    /// FormerlySerializedAs keeps values stored under the earlier field name "name" when assets are
    /// loaded.
    /// </summary>
    [FormerlySerializedAs("name")]
    public string powerUpName;
    public string shortKey;
    public tk2dSpriteData iconSprite;
    [TextArea(3, 5)]
    public string descriptionFormat;
    [TextArea(1, 3)]
    public string nextLevelDifferenceFormat;
    public double baseCost;
    public double costMultiplier;
    public int unlockLevelRequirement;
    public TalentData[] talents;

    public string Name
    {
        get
        {
            var key = string.Format("powerup_{0}_{1}", shortKey, "name");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string ShortDescriptionFormat
    {
        get
        {
            // For shortKey "boost", this looks up "powerup_boost_shortdesc".
            var key = string.Format("powerup_{0}_{1}", shortKey, "shortdesc");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string NextLevelDifferenceFormat
    {
        get
        {
            var key = string.Format("powerup_{0}_{1}", shortKey, "nextleveldiff");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }
}
