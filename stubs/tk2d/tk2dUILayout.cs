// Replacement for 2D Toolkit: UI layouts (tk2dUILayout, tk2dUILayoutContainer, tk2dUILayoutContainerSizer, tk2dUILayoutItem) keeping bounds and stacking items.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps layout bounds in local space and moves them by world-space deltas. A container holds
/// layout items; when an item is added or removed, it runs its child layout and then raises a
/// content-change event. The sizer stacks items along one axis from its top or left edge, with a
/// margin and spacing between them, and adds up their sizes to get its inner size.
/// </summary>
[Serializable]
public class tk2dUILayoutItem {
	public tk2dUILayout layout;
	public GameObject gameObj;
	public bool fixedSize;

	public static tk2dUILayoutItem FixedSizeLayoutItem() {
		tk2dUILayoutItem item = new tk2dUILayoutItem();
		item.fixedSize = true;
		return item;
	}
}

public class tk2dUILayout : MonoBehaviour {
	// Bounds in the layout's local space.
	public Vector3 bMin = new Vector3(0f, -50f, 0f);
	public Vector3 bMax = new Vector3(50f, 0f, 0f);
	public List<tk2dUILayoutItem> layoutItems = new List<tk2dUILayoutItem>();

	public event Action<Vector3, Vector3> OnReshape;

	public Vector3 GetMinBounds() {
		return Vector3.Min(transform.TransformPoint(bMin), transform.TransformPoint(bMax));
	}

	public Vector3 GetMaxBounds() {
		return Vector3.Max(transform.TransformPoint(bMin), transform.TransformPoint(bMax));
	}

	// New bounds in world space.
	public void SetBounds(Vector3 pMin, Vector3 pMax) {
		Reshape(pMin - GetMinBounds(), pMax - GetMaxBounds(), true);
	}

	// Moves the world-space bounds by the given deltas.
	public virtual void Reshape(Vector3 dMin, Vector3 dMax, bool updateChildren) {
		Vector3 newMin = transform.InverseTransformPoint(GetMinBounds() + dMin);
		Vector3 newMax = transform.InverseTransformPoint(GetMaxBounds() + dMax);
		bMin = Vector3.Min(newMin, newMax);
		bMax = Vector3.Max(newMin, newMax);
		if (OnReshape != null) OnReshape(dMin, dMax);
	}
}

public class tk2dUILayoutContainer : tk2dUILayout {
	public event Action OnChangeContent;

	public int ItemCount {
		get { return layoutItems.Count; }
	}

	public void AddLayout(tk2dUILayout layout, tk2dUILayoutItem item) {
		AddLayoutAtIndex(layout, item, layoutItems.Count);
	}

	public void AddLayoutAtIndex(tk2dUILayout layout, tk2dUILayoutItem item, int index) {
		item.layout = layout;
		item.gameObj = layout.gameObject;
		layout.transform.SetParent(transform, true);
		layoutItems.Insert(Mathf.Clamp(index, 0, layoutItems.Count), item);
		Refresh();
	}

	public void RemoveLayout(tk2dUILayout layout) {
		layoutItems.RemoveAll(item => item.layout == layout);
		Refresh();
	}

	public void Refresh() {
		DoChildLayout();
		if (OnChangeContent != null) OnChangeContent();
	}

	public virtual Vector2 GetInnerSize() {
		Vector3 size = GetMaxBounds() - GetMinBounds();
		return new Vector2(size.x, size.y);
	}

	protected virtual void DoChildLayout() {
	}
}

// Stacks its items one after another (top to bottom, or left to right when horizontal).
public class tk2dUILayoutContainerSizer : tk2dUILayoutContainer {
	public bool horizontal;
	public Vector2 margin = Vector2.zero;
	public float spacing;

	public override Vector2 GetInnerSize() {
		float along = 0f, across = 0f;
		int count = 0;
		foreach (tk2dUILayoutItem item in layoutItems) {
			if (item.layout == null) continue;
			Vector3 size = item.layout.GetMaxBounds() - item.layout.GetMinBounds();
			along += horizontal ? size.x : size.y;
			across = Mathf.Max(across, horizontal ? size.y : size.x);
			count++;
		}
		if (count > 1) along += spacing * (count - 1);
		return horizontal
			? new Vector2(along + 2f * margin.x, across + 2f * margin.y)
			: new Vector2(across + 2f * margin.x, along + 2f * margin.y);
	}

	protected override void DoChildLayout() {
		Vector3 min = GetMinBounds();
		Vector3 max = GetMaxBounds();
		float cursor = horizontal ? min.x + margin.x : max.y - margin.y;
		foreach (tk2dUILayoutItem item in layoutItems) {
			if (item.layout == null) continue;
			Vector3 childMin = item.layout.GetMinBounds();
			Vector3 childMax = item.layout.GetMaxBounds();
			Vector3 delta;
			if (horizontal) {
				delta = new Vector3(cursor - childMin.x, max.y - margin.y - childMax.y, 0f);
				cursor += childMax.x - childMin.x + spacing;
			} else {
				delta = new Vector3(min.x + margin.x - childMin.x, cursor - childMax.y, 0f);
				cursor -= childMax.y - childMin.y + spacing;
			}
			item.layout.transform.position += delta;
		}
	}
}
