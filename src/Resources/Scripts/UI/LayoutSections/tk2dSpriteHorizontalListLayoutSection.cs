/*
 * Builds one row of sprites, one for each entry in spriteDataList, as a section of an automatic
 * vertical layout. Width and Height give the row's footprint, and CreateSection instantiates,
 * places and scales the sprites.
 */
using UnityEngine;

[System.Serializable]
public class tk2dSpriteHorizontalListLayoutSection : AutoLayoutSection
{
    public tk2dBaseSprite spritePrefab;
    public tk2dSpriteData[] spriteDataList;
    public float spriteWidth;
    public float spriteHeight;
    public float spacing;
    public float scale = 1f;

    public override void CreateSection(AutoVerticalLayout parent, Bounds bounds)
    {
        // Center of the first sprite, half a sprite in from the row's left edge. Three sprites 10
        // wide with spacing 2 give Width 34, so x is center.x - 12.
        var centerOffset = bounds.center - new Vector3(Width / 2 - spriteWidth/2, 0, 0);

        for (int i = 0; i < spriteDataList.Length; i++)
        {
            var spriteGo = GameObject.Instantiate(spritePrefab.gameObject);
            spriteGo.transform.SetParent(parent.transform);
            spriteGo.transform.localPosition = centerOffset + new Vector3((i * (spriteWidth + spacing)), 0, 0);

            var sprite = spriteGo.GetComponent<tk2dBaseSprite>();
            sprite.SetSprite(spriteDataList[i]);
            sprite.scale = Vector3.one * scale;
        }
    }

    public override float Width
    {
        get
        {
            // An empty list gives -spacing.
            return (spriteWidth * spriteDataList.Length) + (spacing * (spriteDataList.Length - 1));
        }
    }

    public override float Height
    {
        get
        {
            return spriteHeight;
        }
    }

    public override float Depth
    {
        get
        {
            return 0f;
        }
    }
}
