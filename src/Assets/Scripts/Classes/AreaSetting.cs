/*
 * Holds the settings for one play area: its background sprite, the monster sets it offers, and the
 * Resources paths for the boss and golden monster prefabs.
 */
using UnityEngine;
using System.Collections.Generic;

public class AreaSetting : ScriptableObject 
{
    public Sprite background;
    public List<MonsterSet> monsterSets;

    [Path(PathAttribute.PresetPath.Resources)]
    public string bossPrefabPath;

    [Path(PathAttribute.PresetPath.Resources)]
    public string goldenMonsterPrefabPath;

    [System.Serializable]
    public class MonsterSet
    {
        [Path(PathAttribute.PresetPath.Resources)]
        public string[] monstersPrefabPath;
    }
}
