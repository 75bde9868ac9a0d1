/*
 * Adds double-click and long-press events to a tk2dUIItem by subscribing to its click and down
 * events in Awake, so uiItem must be assigned before then.
 */
using UnityEngine;

public class tk2dUIItemEx : MonoBehaviour {
	
	public float doubleClickMaxTime = 1f;
	public float longPressMinTime = 1f;
	
	/// <summary>
	/// The -999 sentinel keeps the first click from counting as a double click.
	/// </summary>
	private float uiItemPreviousClickTime = -999f;
	private float uiItemDownTime = -999f;
	
	public tk2dUIItem uiItem;

	public event System.Action OnDoubleClick;
	public event System.Action<tk2dUIItem> OnDoubleClickUIItem;
	
	public event System.Action OnLongPress;
	public event System.Action<tk2dUIItem> OnLongPressUIItem;

	private void Awake() {
		if(uiItem != null) {
			uiItem.OnClickUIItem += UIItemClickHandler;
			uiItem.OnDownUIItem += UIItemDownHandler;
		}
	}

	private void UIItemDownHandler(tk2dUIItem uiItem) {
		uiItemDownTime = Time.time;
	}

	private void UIItemClickHandler(tk2dUIItem uiItem) {
		// A second click within doubleClickMaxTime fires both double-click events. The reset to
		// -999 stops a third click from chaining another double click.
		if(Time.time - uiItemPreviousClickTime <= doubleClickMaxTime) {
			if(OnDoubleClick != null) {
				OnDoubleClick();
			}
			if(OnDoubleClickUIItem != null) {
				OnDoubleClickUIItem(uiItem);
			}
			uiItemPreviousClickTime = -999f;
		} else {
			uiItemPreviousClickTime = Time.time;
		}
	}

	private void Update() {
		if(uiItem != null && uiItem.IsPressed && uiItemDownTime + longPressMinTime <= Time.time) {
			// Pushing the time to float.MaxValue makes the long press fire only once per press,
			// until the next down event sets it again.
			uiItemDownTime = float.MaxValue;
			if(OnLongPress != null) {
				OnLongPress();
			}
			if(OnLongPressUIItem != null) {
				OnLongPressUIItem(uiItem);
			}
		}
	}
}
