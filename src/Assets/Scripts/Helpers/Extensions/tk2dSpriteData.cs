/*
 * Serializable sprite reference made of a collection and an index; its name is null without a
 * collection.
 */
using System;

[Serializable]
public class tk2dSpriteData {
	public tk2dSpriteCollectionData Collection;
	public int Index;

	public string SpriteName { get { return Collection != null ? Collection.GetSpriteName(Index) : null; } }
}
