/*
 * Extension methods on 2D Toolkit types. They set alpha and text, read or edit a tk2dUILayout's
 * bounding box one edge at a time, stretch a layout to a camera's view, scroll an area to a child
 * and reorder layout container items. Each bounds edit reads both corners, changes one coordinate
 * and writes both back through SetBounds.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public static class Tk2dExtensions {
	
	/// <summary>
	/// Chooses which axes FitToCamera replaces with the camera's edges. None matches no case there,
	/// so the layout is left unchanged.
	/// </summary>
	public enum CameraFitMode {
		None,
		StretchHorizontal,
		StretchVertical,
		StretchBoth,
	}
	
    #region tk2dTextMesh
    public static void SetAlpha(this tk2dTextMesh textMesh, float alpha) {
		// Color is a struct, so a copy is edited and assigned back as a whole.
		Color textMeshColor = textMesh.color;
		textMeshColor.a = alpha;
		textMesh.color = textMeshColor;
	}

	/// <summary>
	/// maxChars only ever grows here. After a long string, setting shorter text keeps the larger
	/// capacity.
	/// </summary>
	public static void SetText(this tk2dTextMesh textMesh, string text, bool setMaxChars = true) {
		textMesh.text = text;
		if(setMaxChars && textMesh.maxChars < text.Length) {
			textMesh.maxChars = text.Length;
		}
	}
    #endregion

	#region tk2dBaseSprite
	public static void SetAlpha(this tk2dBaseSprite sprite, float alpha) {
		Color spriteColor = sprite.color;
		spriteColor.a = alpha;
		sprite.color = spriteColor;
	}
	#endregion

    #region  tk2dUILayout
    /// <summary>
    /// Width and height read the bMin and bMax fields directly, while the edge getters below call
    /// GetMinBounds and GetMaxBounds.
    /// </summary>
    public static float GetBoundsWidth(this tk2dUILayout layout) {
        return layout.bMax.x - layout.bMin.x;
    }

    public static float GetBoundsHeight(this tk2dUILayout layout) {
        return layout.bMax.y - layout.bMin.y;
    }

    public static float GetBoundsTop(this tk2dUILayout layout) {
        return layout.GetMaxBounds().y;
    }

    public static float GetBoundsBottom(this tk2dUILayout layout) {
        return layout.GetMinBounds().y;
    }

    public static float GetBoundsLeft(this tk2dUILayout layout) {
        return layout.GetMinBounds().x;
    }

    public static float GetBoundsRight(this tk2dUILayout layout) {
        return layout.GetMaxBounds().x;
    }

    public static Vector3 GetBoundsCenter(this tk2dUILayout layout) {
        // Averages the two corners: (0,0,0) and (4,2,0) give (2,1,0).
        return (layout.GetMaxBounds() + layout.GetMinBounds()) / 2;
    }

    public static void SetBoundsTop(this tk2dUILayout layout, float top) {
        Vector3 max = layout.GetMaxBounds();
        max.y = top;
        layout.SetBounds(layout.GetMinBounds(), max);
    }

    public static void SetBoundsBottom(this tk2dUILayout layout, float bottom) {
        Vector3 min = layout.GetMinBounds();
        min.y = bottom;
        layout.SetBounds(min, layout.GetMaxBounds());
    }

    public static void SetBoundsLeft(this tk2dUILayout layout, float left) {
        Vector3 min = layout.GetMinBounds();
        min.x = left;
        layout.SetBounds(min, layout.GetMaxBounds());
    }

    public static void SetBoundsRight(this tk2dUILayout layout, float right) {
        Vector3 max = layout.GetMaxBounds();
        max.x = right;
        layout.SetBounds(layout.GetMinBounds(), max);
    }

    /// <summary>
    /// Keeps the top edge fixed and moves the bottom: top 10 and height 3 put the bottom at 7.
    /// </summary>
    public static void SetBoundsHeight(this tk2dUILayout layout, float height) {
        Vector3 min = layout.GetMinBounds();
        Vector3 max = layout.GetMaxBounds();
        min.y = max.y - height;
        layout.SetBounds(min, max);
    }

    /// <summary>
    /// Keeps the left edge fixed and moves the right: left 2 and width 5 put the right at 7.
    /// </summary>
    public static void SetBoundsWidth(this tk2dUILayout layout, float width) {
        Vector3 min = layout.GetMinBounds();
        Vector3 max = layout.GetMaxBounds();
        max.x = min.x + width;
        layout.SetBounds(min, max);
    }

    public static void FitToCamera(this tk2dUILayout layout, Camera camera, CameraFitMode fitMode = CameraFitMode.StretchBoth) {
        // Viewport (0,0) and (1,1) map to the camera's bottom-left and top-right world corners.
        // The new bounds always get z 0.
        Vector3 cameraMin = camera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
        Vector3 cameraMax = camera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));

        switch (fitMode) {
            case Tk2dExtensions.CameraFitMode.StretchHorizontal:
                layout.SetBounds(new Vector3(cameraMin.x, layout.GetMinBounds().y, 0),
                    new Vector3(cameraMax.x, layout.GetMaxBounds().y, 0));
                break;

            case Tk2dExtensions.CameraFitMode.StretchVertical:
                layout.SetBounds(new Vector3(layout.GetMinBounds().x, cameraMin.y, 0),
                    new Vector3(layout.GetMaxBounds().x, cameraMax.y, 0));
                break;

            case Tk2dExtensions.CameraFitMode.StretchBoth:
                layout.SetBounds(new Vector3(cameraMin.x, cameraMin.y, 0), new Vector3(cameraMax.x, cameraMax.y, 0));
                break;
        }
    }
    #endregion

    #region tk2dUIScrollableArea
    public static void ScrollTo(this tk2dUIScrollableArea scrollableArea, Transform target) {
        // Only acts when the content container is a tk2dUILayoutContainerSizer; any other
        // container leaves the scroll position untouched.
        tk2dUILayoutContainerSizer containerSizer = scrollableArea.ContentLayoutContainer as tk2dUILayoutContainerSizer;
        if (containerSizer != null) {
            float targetOffset;
            // The largest scroll offset is the content length minus the visible length, and Value
            // 1 stands for it.
            float scrollOffsetWhileTargetIsOrigin = scrollableArea.ContentLength - scrollableArea.VisibleAreaLength;

            // The target's position is taken in the container's local space. Vertical content runs
            // downward, so y is negated to give a positive offset.
            Vector3 targetPosition = containerSizer.transform.InverseTransformPoint(target.position);

            if (containerSizer.horizontal) {
                targetOffset = targetPosition.x;
            } else {
                targetOffset = -targetPosition.y;
            }
            // InverseLerp clamps to 0–1. With content 1000, visible area 400 and a target 300
            // down, the offset range is 600 and Value becomes 0.5.
            scrollableArea.Value = Mathf.InverseLerp(0f, scrollOffsetWhileTargetIsOrigin, targetOffset);
        }
    }
    #endregion

    #region tk2dSlicedSprite
    public static void SetDimensionX(this tk2dSlicedSprite slicedSprite, float x) {
        slicedSprite.dimensions = new Vector2(x, slicedSprite.dimensions.y);
    }

    public static void SetDimensionY(this tk2dSlicedSprite slicedSprite, float y) {
        slicedSprite.dimensions = new Vector2(slicedSprite.dimensions.x, y);
    }
    #endregion

    /// <summary>
    /// Copies only the collection and the current sprite id into a new tk2dSpriteData.
    /// </summary>
    public static tk2dSpriteData GetCurrentSpriteData(this tk2dBaseSprite sprite) {
        tk2dSpriteData spriteData = new tk2dSpriteData();
        spriteData.Collection = sprite.Collection;
        spriteData.Index = sprite.spriteId;
        return spriteData;
    }

	public static string ToTk2dTextColorCode(this Color color) {
		// Puts ^C in front of the colour's hex string from ToRGBAHex.
		return "^C" + color.ToRGBAHex();
	}
    
    /// <summary>
    /// Uses ListExtensions.Move, so newIndex counts positions before the removal. Refresh then lays
    /// the items out again.
    /// </summary>
    public static void MoveLayout(this tk2dUILayoutContainer layoutContainer, int originalIndex, int newIndex) {
        layoutContainer.layoutItems.Move(originalIndex, newIndex);
        layoutContainer.Refresh();
    }
    
    public static void MoveLayout(this tk2dUILayoutContainer layoutContainer, tk2dUILayout layout, int newIndex) {
        // Finds the first item wrapping this layout. If none matches, the index stays -1 and
        // nothing moves.
        int originalIndex = -1;
        for (int i = 0; i < layoutContainer.layoutItems.Count; i++) {
            if (layoutContainer.layoutItems[i].layout == layout) {
                originalIndex = i;
                break;
            }
        }
        
        if(originalIndex >= 0) {
            layoutContainer.MoveLayout(originalIndex, newIndex);
        }
    }
}
