/*
 * Maps game enums to sprite assets held in public fields of one shared component, so display code
 * can ask for an icon or background by reward type, creature family or artifact family without
 * holding the sprite references itself. None of the fields is assigned here; they are filled from
 * outside the class, and any left unset stays null and is returned as null. Each lookup is a
 * stateless switch over those fields. The six artifact lookups share one shape: FamilyA, FamilyB
 * and FamilyC each get their own sprite, and every other family value falls back to the general
 * variant. The reward lookup falls back to the gem icon, while the unknown-crab lookup has no
 * fallback and returns null.
 */
using UnityEngine;

public class SpriteSettingManager : MonoSingleton<SpriteSettingManager>
{
    /// <summary>
    /// Icons returned by GetSpriteByDailyDungeonRewardType; the gem icon also serves as the result
    /// for any reward type the switch does not name.
    /// </summary>
    public tk2dSpriteData uiGemSprite;
    public tk2dSpriteData uiCrystalSprite;
    /// <summary>
    /// Unknown-creature placeholders chosen by GetUnknownCrabSprite: A for Krill, B for Crab and C
    /// for Lobster.
    /// </summary>
    public tk2dSpriteData uiUnknownCrabA;
    public tk2dSpriteData uiUnknownCrabB;
    public tk2dSpriteData uiUnknownCrabC;
    public tk2dSpriteData uiQueenEvolutionSprite;
    public tk2dSpriteData uiQueenDiggingAvailableSprite;
    public tk2dSpriteData uiQueenDiggingProgressSprite;
    public tk2dSpriteData uiQueenDiggingCompleteSprite;

    /// <summary>
    /// Each artifact group below holds three family entries plus one general entry. The general
    /// entry is what every family value other than FamilyA, FamilyB or FamilyC resolves to, so
    /// leaving it unassigned makes those lookups return null.
    /// </summary>
    public tk2dSpriteData familyASetBackgroundSprite;
    public tk2dSpriteData familyBSetBackgroundSprite;
    public tk2dSpriteData familyCSetBackgroundSprite;
    public tk2dSpriteData generalSetBackgroundSprite;

    public tk2dSpriteData familyASetRightBackgroundSprite;
    public tk2dSpriteData familyBSetRightBackgroundSprite;
    public tk2dSpriteData familyCSetRightBackgroundSprite;
    public tk2dSpriteData generalSetRightBackgroundSprite;

    public tk2dSpriteData familyASetIndicatorOffSprite;
    public tk2dSpriteData familyBSetIndicatorOffSprite;
    public tk2dSpriteData familyCSetIndicatorOffSprite;
    public tk2dSpriteData generalSetIndicatorOffSprite;

    public tk2dSpriteData familyAItemBackgroundSprite;
    public tk2dSpriteData familyBItemBackgroundSprite;
    public tk2dSpriteData familyCItemBackgroundSprite;
    public tk2dSpriteData generalItemBackgroundSprite;

    public tk2dSpriteData familyAItemFrameSprite;
    public tk2dSpriteData familyBItemFrameSprite;
    public tk2dSpriteData familyCItemFrameSprite;
    public tk2dSpriteData generalItemFrameSprite;


    public tk2dSpriteData familyAGlowSprite;
    public tk2dSpriteData familyBGlowSprite;
    public tk2dSpriteData familyCGlowSprite;
    public tk2dSpriteData generalGlowSprite;

    public tk2dSpriteData familyANameFrameSprite;
    public tk2dSpriteData familyBNameFrameSprite;
    public tk2dSpriteData familyCNameFrameSprite;
    public tk2dSpriteData generalNameFrameSprite;

    public tk2dSpriteData internetRequiredSprite;

    /// <summary>
    /// Only Gem and Crystal have their own sprites. For example, a RewardType value other than
    /// these two takes the default branch and receives uiGemSprite, so this method never returns
    /// null unless the fields themselves are unset.
    /// </summary>
    public tk2dSpriteData GetSpriteByDailyDungeonRewardType(DailyDungeonManager.RewardType type)
    {
        switch(type)
        {
            case DailyDungeonManager.RewardType.Gem:
                return uiGemSprite;

            case DailyDungeonManager.RewardType.Crystal:
                return uiCrystalSprite;

            default:
                return uiGemSprite;
        }
    }

    /// <summary>
    /// There is no general fallback here, unlike the artifact lookups. A family other than Krill,
    /// Crab or Lobster yields null, so callers must handle a null sprite.
    /// </summary>
    public tk2dSpriteData GetUnknownCrabSprite(Creature.Family family)
    {
        switch(family)
        {
            case Creature.Family.Krill:
                return uiUnknownCrabA;

            case Creature.Family.Crab:
                return uiUnknownCrabB;

            case Creature.Family.Lobster:
                return uiUnknownCrabC;
            default:
                return null;
        }
    }

    /// <summary>
    /// Picks the main set background from the family fields and falls back to
    /// generalSetBackgroundSprite for any other family.
    /// </summary>
    public tk2dSpriteData GetArtifactSetBackgroundSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch(family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA:
                return familyASetBackgroundSprite;

            case ArtifactSetData.ArtifactFamily.FamilyB:
                return familyBSetBackgroundSprite;

            case ArtifactSetData.ArtifactFamily.FamilyC:
                return familyCSetBackgroundSprite;

            default:
                return generalSetBackgroundSprite;
        }
    }

    /// <summary>
    /// Same family-to-field mapping as the set background, but it reads the right-side background
    /// group.
    /// </summary>
    public tk2dSpriteData GetArtifactSetRightBackgroundSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch(family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA:
                return familyASetRightBackgroundSprite;

            case ArtifactSetData.ArtifactFamily.FamilyB:
                return familyBSetRightBackgroundSprite;

            case ArtifactSetData.ArtifactFamily.FamilyC:
                return familyCSetRightBackgroundSprite;

            default:
                return generalSetRightBackgroundSprite;
        }
    }

    /// <summary>
    /// Returns the indicator sprite for the off state only; this class holds no matching on-state
    /// sprite.
    /// </summary>
    public tk2dSpriteData GetArtifactSetIndicatorOffSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch(family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA:
                return familyASetIndicatorOffSprite;

            case ArtifactSetData.ArtifactFamily.FamilyB:
                return familyBSetIndicatorOffSprite;

            case ArtifactSetData.ArtifactFamily.FamilyC:
                return familyCSetIndicatorOffSprite;

            default:
                return generalSetIndicatorOffSprite;
        }
    }

    /// <summary>
    /// Chooses the background drawn behind a single artifact item, with generalItemBackgroundSprite
    /// for non-A/B/C families.
    /// </summary>
    public tk2dSpriteData GetArtifactItemBackgroundSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch(family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA:
                return familyAItemBackgroundSprite;

            case ArtifactSetData.ArtifactFamily.FamilyB:
                return familyBItemBackgroundSprite;

            case ArtifactSetData.ArtifactFamily.FamilyC:
                return familyCItemBackgroundSprite;

            default:
                return generalItemBackgroundSprite;
        }
    }

    /// <summary>
    /// Chooses the item frame sprite by the same rule. Adding a new family case means adding a
    /// field and a case in every artifact lookup, or that family silently gets the general sprite.
    /// </summary>
    public tk2dSpriteData GetArtifactItemFrameSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch(family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA:
                return familyAItemFrameSprite;

            case ArtifactSetData.ArtifactFamily.FamilyB:
                return familyBItemFrameSprite;

            case ArtifactSetData.ArtifactFamily.FamilyC:
                return familyCItemFrameSprite;

            default:
                return generalItemFrameSprite;
        }
    }

    /// <summary>
    /// Chooses the glow sprite, falling back to generalGlowSprite.
    /// </summary>
    public tk2dSpriteData GetArtifactGlowSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch (family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA:
                return familyAGlowSprite;

            case ArtifactSetData.ArtifactFamily.FamilyB:
                return familyBGlowSprite;

            case ArtifactSetData.ArtifactFamily.FamilyC:
                return familyCGlowSprite;

            default:
                return generalGlowSprite;
        }
    }

    /// <summary>
    /// Chooses the name frame sprite, falling back to generalNameFrameSprite for unlisted families.
    /// </summary>
    public tk2dSpriteData GetArtifactNameFrameSprite(ArtifactSetData.ArtifactFamily family)
    {
        switch (family)
        {
            case ArtifactSetData.ArtifactFamily.FamilyA:
                return familyANameFrameSprite;

            case ArtifactSetData.ArtifactFamily.FamilyB:
                return familyBNameFrameSprite;

            case ArtifactSetData.ArtifactFamily.FamilyC:
                return familyCNameFrameSprite;

            default:
                return generalNameFrameSprite;
        }
    }
}
