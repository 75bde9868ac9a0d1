// Replacement for 2D Toolkit: sprite collections and sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dRadialSprite); nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : ScriptableObject {
	public List<string> spriteNames = new List<string>();

	static tk2dSpriteCollectionData defaultCollection;
	public static tk2dSpriteCollectionData Default {
		get {
			if (defaultCollection == null) {
				defaultCollection = ScriptableObject.CreateInstance<tk2dSpriteCollectionData>();
				defaultCollection.name = "default";
			}
			return defaultCollection;
		}
	}

	// Any name resolves: an unknown one is added, as the art is not shipped.
	public int GetSpriteIdByName(string spriteName) {
		if (spriteName == null) return -1;
		int id = spriteNames.IndexOf(spriteName);
		if (id < 0) {
			spriteNames.Add(spriteName);
			id = spriteNames.Count - 1;
		}
		return id;
	}

	public string GetSpriteName(int id) {
		return id >= 0 && id < spriteNames.Count ? spriteNames[id] : null;
	}
}

public class tk2dBaseSprite : MonoBehaviour {
	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;
	[SerializeField] string _spriteName;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;

	public tk2dSpriteCollectionData Collection {
		get { return collection; }
		set { collection = value; }
	}

	public int spriteId {
		get { return _spriteId; }
		set { SetSprite(value); }
	}

	public string spriteName {
		get { return _spriteName; }
	}

	public Color color {
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale {
		get { return _scale; }
		set { _scale = value; }
	}

	tk2dSpriteCollectionData CurrentCollection {
		get { return collection != null ? collection : tk2dSpriteCollectionData.Default; }
	}

	public void SetSprite(int newSpriteId) {
		_spriteId = newSpriteId;
		_spriteName = CurrentCollection.GetSpriteName(newSpriteId);
	}

	/// <summary>
	/// Returns false only for a null or empty name, since the collection adds any other name,
	/// whereas in 2D Toolkit a name missing from the collection gives false.
	/// </summary>
	public bool SetSprite(string newSpriteName) {
		if (string.IsNullOrEmpty(newSpriteName)) return false;
		_spriteId = CurrentCollection.GetSpriteIdByName(newSpriteName);
		_spriteName = newSpriteName;
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId) {
		if (newCollection != null) collection = newCollection;
		SetSprite(newSpriteId);
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string newSpriteName) {
		if (newCollection != null) collection = newCollection;
		return SetSprite(newSpriteName);
	}
}

public class tk2dSprite : tk2dBaseSprite {
}

public class tk2dSlicedSprite : tk2dBaseSprite {
	[SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);

	public Vector2 dimensions {
		get { return _dimensions; }
		set { _dimensions = value; }
	}
}

public class tk2dRadialSprite : tk2dBaseSprite {
	public enum Direction { Clockwise, CounterClockwise }

	[SerializeField] float _visibleAmount = 1f;
	[SerializeField] Direction _rotationDirection = Direction.Clockwise;

	public float VisibleAmount {
		get { return _visibleAmount; }
		set { _visibleAmount = Mathf.Clamp01(value); }
	}

	public Direction RotationDirection {
		get { return _rotationDirection; }
		set { _rotationDirection = value; }
	}
}
