/*
 * DOTween extension methods for 2D Toolkit objects. They tween alpha, scale, text and
 * sliced-sprite dimensions through getter and setter lambdas. Each tween takes its target object
 * as its id, so DOTween calls by id can find or kill every tween of that object.
 */
using UnityEngine;
using DG.Tweening;

public static class DOTweenUtils {
	#region Tween
	#region TextMesh
	public static Tweener DOToAlpha(this tk2dTextMesh textMesh, float endValue, float duration) {
		return DOTween.ToAlpha(()=>textMesh.color, x => textMesh.color = x, endValue, duration).SetId(textMesh);
	}

	public static Tweener DOToScale(this tk2dTextMesh textMesh, Vector3 endValue, float duration) {
		return DOTween.To(()=>textMesh.scale, x => textMesh.scale = x, endValue, duration).SetId(textMesh);
	}
	#endregion

	#region TK2DBaseSprite
	public static Tweener DOToAlpha(this tk2dBaseSprite sprite, float endValue, float duration) {
		return DOTween.ToAlpha(()=>sprite.color, x => sprite.color = x, endValue, duration).SetId(sprite);
	}

	public static Tweener DOToScale(this tk2dBaseSprite sprite, Vector3 endValue, float duration) {
		return DOTween.To(()=>sprite.scale, x => sprite.scale = x, endValue, duration).SetId(sprite);
	}
	#endregion
	#endregion

	/// <summary>
	/// Grows maxChars up front to the final length, so the mesh has room for the whole end string.
	/// </summary>
	public static Tweener DOText(this tk2dTextMesh textMesh, string endValue, float duration, bool clearText = true) {
		if(textMesh.maxChars < endValue.Length) {
			textMesh.maxChars = endValue.Length;
		}
		// With clearText the text types in from empty; without it, the tween starts from the
		// current text.
		if(clearText) {
			textMesh.text = string.Empty;
		}
		return DOTween.To(()=>textMesh.text, x=>textMesh.text = x, endValue, duration).SetId(textMesh);
	}

    public static Tweener DODimensionsX(this tk2dSlicedSprite slicedSprite, float endValue, float duration) {
        // dimensions is a Vector2 read and written whole. Only x is tweened, and y is reread at
        // each step, so a change made to y elsewhere during the tween is kept.
        return DOTween.To(() => slicedSprite.dimensions.x, x => slicedSprite.dimensions = new Vector2(x, slicedSprite.dimensions.y), endValue, duration).SetId(slicedSprite);
    }

    public static Tweener DODimensionsY(this tk2dSlicedSprite slicedSprite, float endValue, float duration) {
        return DOTween.To(() => slicedSprite.dimensions.y, y => slicedSprite.dimensions = new Vector2(slicedSprite.dimensions.x, y), endValue, duration).SetId(slicedSprite);
    }
}
