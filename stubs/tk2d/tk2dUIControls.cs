// Replacement for 2D Toolkit: UI controls keeping their values (tk2dUIScrollableArea, tk2dUIScrollbar, which moves to where its bar is pressed and follows its held thumb, tk2dUIProgressBar, tk2dUITextInput).
using System;
using UnityEngine;

/// <summary>
/// Keeps each control's value and raises its event when that value changes. The scrollable area
/// clamps its value and moves its content container by the value times the hidden length, and it
/// tracks a layout container's content size. The scrollbar takes its value from where its bar or
/// thumb item is pressed. The progress bar reports reaching 1, and the text input cuts its text to
/// the maximum length.
/// </summary>
public class tk2dUIScrollableArea : MonoBehaviour {
	public enum Axes { XAxis, YAxis }

	public Axes scrollAxes = Axes.YAxis;
	public GameObject contentContainer;
	[SerializeField] tk2dUILayoutContainer contentLayoutContainer;
	[SerializeField] float contentLength;
	[SerializeField] float visibleAreaLength = 1f;
	[SerializeField] float percent;

	tk2dUILayoutContainer listenedContainer;

	public event Action<tk2dUIScrollableArea> OnScroll;

	public tk2dUILayoutContainer ContentLayoutContainer {
		get { Listen(); return contentLayoutContainer; }
		set { contentLayoutContainer = value; Listen(); }
	}

	public float ContentLength {
		get { return contentLength; }
		set { contentLength = Mathf.Max(0f, value); UpdateContentPosition(); }
	}

	public float VisibleAreaLength {
		get { return visibleAreaLength; }
		set { visibleAreaLength = Mathf.Max(0f, value); UpdateContentPosition(); }
	}

	// 0 shows the start of the content, 1 its end.
	public float Value {
		get { return percent; }
		set {
			float v = Mathf.Clamp01(value);
			if (v == percent) return;
			percent = v;
			UpdateContentPosition();
			if (OnScroll != null) OnScroll(this);
		}
	}

	void Awake() {
		Listen();
	}

	void OnEnable() {
		Listen();
	}

	void OnDestroy() {
		if (listenedContainer != null) listenedContainer.OnChangeContent -= ContentChanged;
	}

	// Follows the content container's size, as tk2d does.
	void Listen() {
		if (listenedContainer == contentLayoutContainer) return;
		if (listenedContainer != null) listenedContainer.OnChangeContent -= ContentChanged;
		listenedContainer = contentLayoutContainer;
		if (listenedContainer != null) listenedContainer.OnChangeContent += ContentChanged;
	}

	void ContentChanged() {
		if (contentLayoutContainer == null) return;
		Vector2 size = contentLayoutContainer.GetInnerSize();
		ContentLength = scrollAxes == Axes.YAxis ? size.y : size.x;
	}

	void UpdateContentPosition() {
		if (contentContainer == null) return;
		float offset = percent * Mathf.Max(0f, contentLength - visibleAreaLength);
		Vector3 p = contentContainer.transform.localPosition;
		if (scrollAxes == Axes.YAxis) p.y = offset;
		else p.x = -offset;
		contentContainer.transform.localPosition = p;
	}
}

public class tk2dUIScrollbar : MonoBehaviour {
	public tk2dUIItem barUIItem;
	public tk2dUIItem thumbBtn;
	[SerializeField] float percent;

	public event Action<tk2dUIScrollbar> OnScroll;

	public float Value {
		get { return percent; }
		set {
			float v = Mathf.Clamp01(value);
			if (v == percent) return;
			percent = v;
			if (OnScroll != null) OnScroll(this);
		}
	}

	void OnEnable() {
		if (barUIItem != null) barUIItem.OnDown += BarPressed;
	}

	void OnDisable() {
		if (barUIItem != null) barUIItem.OnDown -= BarPressed;
	}

	void BarPressed() {
		Value = barUIItem.TouchPoint;
	}

	// While held, the value follows the touch along the bar (the thumb's touch counts along the bar too).
	void Update() {
		if (barUIItem != null && barUIItem.IsPressed) Value = barUIItem.TouchPoint;
		else if (thumbBtn != null && thumbBtn.IsPressed) Value = thumbBtn.TouchPoint;
	}
}

public class tk2dUIProgressBar : MonoBehaviour {
	[SerializeField] float percent;

	public event Action OnProgressComplete;

	public float Value {
		get { return percent; }
		set {
			float v = Mathf.Clamp01(value);
			bool completes = v >= 1f && percent < 1f;
			percent = v;
			if (completes && OnProgressComplete != null) OnProgressComplete();
		}
	}
}

public class tk2dUITextInput : MonoBehaviour {
	public int maxCharacterLength = 30;
	[SerializeField] string text = "";

	public event Action<tk2dUITextInput> OnTextChange;

	public string Text {
		get { return text; }
		set {
			string v = value ?? "";
			if (maxCharacterLength > 0 && v.Length > maxCharacterLength) v = v.Substring(0, maxCharacterLength);
			if (v == text) return;
			text = v;
			if (OnTextChange != null) OnTextChange(this);
		}
	}
}
