/*
 * Field attribute carrying a preset path kind, fixed at construction and read-only.
 */
using UnityEngine;

public class PathAttribute : PropertyAttribute
{
    public enum PresetPath
    {
        Resources
    }

    public readonly PresetPath presetPath;

    public PathAttribute(PresetPath presetPath)
    {
        this.presetPath = presetPath;
    }
}
