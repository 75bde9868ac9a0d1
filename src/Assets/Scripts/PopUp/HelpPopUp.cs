/*
 * Builds the help pop-up's content when Start runs, as an ordered list of sections in autoLayout.
 * The list holds a banner loaded from Resources, localized header and body texts, horizontal rows
 * of sprites and the crab evolution details prefab, with fixed vertical spaces between them. The
 * append order in Start defines the section order in autoLayout, and CreateSections is called only
 * after everything has been appended. Every text section comes from CreateText; headers and bodies
 * differ only in the text mesh prefab they pass.
 */
using UnityEngine;

public class HelpPopUp : PopUp
{
    /// <summary>
    /// SMALL_SPACE separates items within one topic and also sets the top and bottom margins of
    /// every sprite row; BIG_SPACE separates one topic from the next.
    /// </summary>
    private const float SMALL_SPACE = 30;
    private const float BIG_SPACE = 60;

    public AutoVerticalLayout autoLayout;

    /// <summary>
    /// Path relative to a Resources folder, loaded in Start; if nothing loads there, or the asset
    /// is not a GameObject, the as-cast leaves the banner section with a null prefab.
    /// </summary>
    [Path(PathAttribute.PresetPath.Resources)]
    public string bannerPrefabPath;
    public tk2dTextMesh helpHeaderTextMeshPrefab;
    public tk2dTextMesh helpBodyTextMeshPrefab;

    public tk2dSprite helpSpritePrefab;

    public GameObject helpCrabEvolutionDetailsPrefab;
    
    /// <summary>
    /// Each array supplies the sprites of one horizontal row built in Start, and every row uses the
    /// same helpSpritePrefab.
    /// </summary>
    public tk2dSpriteData[] helpCrabSpriteList;
    public tk2dSpriteData[] helpQueenSpriteList;
    public tk2dSpriteData[] helpQueenSkillSpriteList;
    public tk2dSpriteData[] helpAbilitiesSpriteList;
    public tk2dSpriteData[] helpMutationsSpriteList;
    public tk2dSpriteData[] helpShopSpriteList;
    public tk2dSpriteData[] helpGemsSpriteList;

    public GameObject helpNumbersBodyPrefab;

    protected override void Start()
    {
        // banner
        autoLayout.sections.Add(new GameObjectLayoutSection()
        {
            gameObjectPrefab = Resources.Load(bannerPrefabPath) as GameObject,
            height = 496f,
            width = 948,
        });

        autoLayout.AppendSpace(SMALL_SPACE);

        // introduction
        autoLayout.AppendSection(CreateBodyText("help_introduction_body"));

        autoLayout.AppendSpace(BIG_SPACE);
        
        // crabs
        // header

        autoLayout.AppendSection(CreateHeaderText("help_crabs_header"));

        autoLayout.AppendSpace(SMALL_SPACE);

        // crabs text 1

        autoLayout.AppendSection(CreateBodyText("help_crabs_body1"));

        autoLayout.AppendSpace(SMALL_SPACE);

        // The crab and queen icon rows use 70 by 70 cells drawn at scale 0.66 with 100 spacing;
        // the later rows use 138 or 155 cells.
        autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection()
        {
            spritePrefab = helpSpritePrefab,
            spriteWidth = 70f,
            spriteHeight = 70f,
            spacing = 100f,
            scale = 0.66f,
            marginTop = SMALL_SPACE,
            marginBottom = SMALL_SPACE,
            spriteDataList = helpCrabSpriteList,
        });

        autoLayout.AppendSpace(SMALL_SPACE);

        // crabs text 2

        autoLayout.AppendSection(CreateBodyText("help_crabs_body2"));

        autoLayout.AppendSpace(SMALL_SPACE);

        // Added directly to sections like the banner, with the same 948 width and a fixed 250
        // height.
        autoLayout.sections.Add(new GameObjectLayoutSection()
        {
            gameObjectPrefab = helpCrabEvolutionDetailsPrefab,
            height = 250f,
            width = 948,
        });

        autoLayout.AppendSpace(BIG_SPACE);

        // queens

        autoLayout.AppendSection(CreateHeaderText("help_queens_header"));

        autoLayout.AppendSpace(SMALL_SPACE);

        // queens text 1

        autoLayout.AppendSection(CreateBodyText("help_queens_body1"));

        autoLayout.AppendSpace(SMALL_SPACE); 

        autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection()
        {
            spritePrefab = helpSpritePrefab,
            spriteWidth = 70f,
            spriteHeight = 70f,
            spacing = 100f,
            scale = 0.66f,
            marginTop = SMALL_SPACE,
            marginBottom = SMALL_SPACE,
            spriteDataList = helpQueenSpriteList,
        });

        autoLayout.AppendSpace(SMALL_SPACE);

        // queens text 2

        autoLayout.AppendSection(CreateBodyText("help_queens_body2"));

        autoLayout.AppendSpace(SMALL_SPACE);

        // Queen skill icons use 138 by 138 cells at full scale with only SMALL_SPACE between them.
        autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection()
        {
            spritePrefab = helpSpritePrefab,
            spriteWidth = 138f,
            spriteHeight = 138f,
            spacing = SMALL_SPACE,
            scale = 1f,
            marginTop = SMALL_SPACE,
            marginBottom = SMALL_SPACE,
            spriteDataList = helpQueenSkillSpriteList,
        });

        autoLayout.AppendSpace(SMALL_SPACE);

        // queens text 3

        autoLayout.AppendSection(CreateBodyText("help_queens_body3"));

        autoLayout.AppendSpace(BIG_SPACE);

        // abilities
        // header

        autoLayout.AppendSection(CreateHeaderText("help_abilities_header"));

        autoLayout.AppendSpace(SMALL_SPACE);

        autoLayout.AppendSection(CreateBodyText("help_abilities_body"));

        autoLayout.AppendSpace(SMALL_SPACE);

        // Ability icons use larger 155 cells scaled down to 0.775.
        autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection()
        {
            spritePrefab = helpSpritePrefab,
            spriteWidth = 155f,
            spriteHeight = 155f,
            spacing = SMALL_SPACE,
            scale = 0.775f,
            marginTop = SMALL_SPACE,
            marginBottom = SMALL_SPACE,
            spriteDataList = helpAbilitiesSpriteList,
        });

        autoLayout.AppendSpace(BIG_SPACE);

        // mutations
        // header

        autoLayout.AppendSection(CreateHeaderText("help_mutations_header"));

        autoLayout.AppendSpace(SMALL_SPACE);

        // mutations text 1

        autoLayout.AppendSection(CreateBodyText("help_mutations_body1"));

        autoLayout.AppendSpace(SMALL_SPACE);

        autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection()
        {
            spritePrefab = helpSpritePrefab,
            spriteWidth = 138,
            spriteHeight = 138f,
            spacing = 50f,
            scale = 1f,
            marginTop = SMALL_SPACE,
            marginBottom = SMALL_SPACE,
            spriteDataList = helpMutationsSpriteList,
        });

        autoLayout.AppendSpace(SMALL_SPACE);

        // mutations text 2

        autoLayout.AppendSection(CreateBodyText("help_mutations_body2"));

        autoLayout.AppendSpace(BIG_SPACE);

        // shop
        // header

        autoLayout.AppendSection(CreateHeaderText("help_shop_header"));

        autoLayout.AppendSpace(SMALL_SPACE);

        // shop text

        autoLayout.AppendSection(CreateBodyText("help_shop_body"));

        autoLayout.AppendSpace(SMALL_SPACE);

        autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection()
        {
            spritePrefab = helpSpritePrefab,
            spriteWidth = 138,
            spriteHeight = 138f,
            spacing = 50f,
            scale = 1f,
            marginTop = SMALL_SPACE,
            marginBottom = SMALL_SPACE,
            spriteDataList = helpShopSpriteList,
        });

        autoLayout.AppendSpace(BIG_SPACE);

        // gems
        // header

        autoLayout.AppendSection(CreateHeaderText("help_gems_header"));

        autoLayout.AppendSpace(SMALL_SPACE);

        autoLayout.AppendSection(CreateBodyText("help_gems_body"));

        autoLayout.AppendSpace(SMALL_SPACE);

        autoLayout.AppendSection(new tk2dSpriteHorizontalListLayoutSection()
        {
            spritePrefab = helpSpritePrefab,
            spriteWidth = 138,
            spriteHeight = 138f,
            spacing = SMALL_SPACE,
            scale = 1f,
            marginTop = SMALL_SPACE,
            marginBottom = SMALL_SPACE,
            spriteDataList = helpGemsSpriteList,
        });

        // Only SMALL_SPACE comes before the numbers topic, where every earlier topic is preceded
        // by BIG_SPACE.
        autoLayout.AppendSpace(SMALL_SPACE);

        // numbers
        // header

        autoLayout.AppendSection(CreateHeaderText("help_numbers_header"));

        autoLayout.AppendSpace(SMALL_SPACE);
        
        autoLayout.AppendSection(CreateBodyText("help_numbers_body"));
        autoLayout.AppendSpace(SMALL_SPACE);

        // Runs once, after every section and space above has been appended.
        autoLayout.CreateSections();
    }

    /// <summary>
    /// Header and body helpers default to the "Help" sheet and upper-left anchoring, so callers
    /// pass only the localization id.
    /// </summary>
    private AutoLayoutSection CreateHeaderText(string localizationId, string localizationSheetName = "Help", TextAnchor textAnchor = TextAnchor.UpperLeft)
    {
        return CreateText(helpHeaderTextMeshPrefab, localizationId, localizationSheetName, textAnchor);
    }

    private AutoLayoutSection CreateBodyText(string localizationId, string localizationSheetName = "Help", TextAnchor textAnchor = TextAnchor.UpperLeft)
    {
        return CreateText(helpBodyTextMeshPrefab, localizationId, localizationSheetName, textAnchor);
    }

    /// <summary>
    /// The returned section holds a localization id and sheet name but no text string;
    /// isLocalizedText marks it so the text is looked up by that id.
    /// </summary>
    private AutoLayoutSection CreateText(tk2dTextMesh textMeshPrefab, string localizationId, string localizationSheetName = "Help", TextAnchor textAnchor = TextAnchor.UpperLeft)
    {
        return new tk2dTextMeshLayoutSection()
        {
            textMeshPrefab = textMeshPrefab,
            textAnchor = textAnchor,
            isLocalizedText = true,
            localizationId = localizationId,
            localizationSheetName = localizationSheetName,
        };
    }
}
