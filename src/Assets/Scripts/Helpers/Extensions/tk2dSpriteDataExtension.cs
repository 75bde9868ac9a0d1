/// <summary>
/// Applies a tk2dSpriteData's collection and index to a sprite, and ignores null data.
/// </summary>
public static class tk2dSpriteDataExtension {
	public static void SetSprite(this tk2dBaseSprite sprite, tk2dSpriteData spriteData) {
		if (spriteData == null) {
			return;
		}
		sprite.SetSprite(spriteData.Collection, spriteData.Index);
	}
}
