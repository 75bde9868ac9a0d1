/*
 * Keeps UI colors assigned in the Unity inspector on a MonoSingleton component. It maps creature
 * families and artifact color categories to those colors, falling back to a default when no case
 * matches.
 */
using UnityEngine;

public class ColorSettingManager : MonoSingleton<ColorSettingManager>
{
    [Header("UI")]
    public Color uiTextCrabFamily1Color;
    public Color uiTextCrabFamily2Color;
    public Color uiTextCrabFamily3Color;
    public Color uiStatHighlightColor;
    public Color uiStatHighlightColor2;
    public Color uiNameColor;
    public Color uiQueenDPSToDmgColor;

    public Color uiWhiteArtifactColor;
    public Color uiPurpleArtifactColor;
    public Color uiGreenArtifactColor;
    public Color uiRedArtifactColor;
    public Color uiOfferHighlightColor;

    public Color uiTournamentLeaderboardItemBackgroundColor;
    public Color uiCurrentTournamentLeaderboardItemBackgroundColor;
    public Color uiTournamentLeaderboardItemProgressColor;
    public Color uiCurrentTournamentLeaderboardItemProgressColor;

    /// <summary>
    /// Krill, Crab and Lobster map in that order to the three numbered family colors, so Crab
    /// returns uiTextCrabFamily2Color.
    /// </summary>
    public Color GetUiTextCrabFamilyColor(Creature.Family family)
    {
        switch (family)
        {
            case Creature.Family.Krill:
                return uiTextCrabFamily1Color;
            case Creature.Family.Crab:
                return uiTextCrabFamily2Color;
            case Creature.Family.Lobster:
                return uiTextCrabFamily3Color;
        }

        // Any other family gets fixed white rather than an inspector-assigned color.
        return Color.white;
    }

    public enum UIArtifactColor
    {
        White,
        Purple,
        Green,
        Red,
    }

    public Color GetUiArtifactColor(UIArtifactColor color)
    {
        switch (color)
        {
            case UIArtifactColor.Purple: return uiPurpleArtifactColor;
            case UIArtifactColor.Green: return uiGreenArtifactColor;
            case UIArtifactColor.Red: return uiRedArtifactColor;
        }

        // White, and any value outside the named members, falls through to the white artifact
        // color, since White has no case of its own.
        return uiWhiteArtifactColor;
    }
}
