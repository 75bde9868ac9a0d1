using UnityEngine;

// Marks a string field that holds a path relative to a preset root folder.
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
