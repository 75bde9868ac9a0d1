// Replacement for 2D Toolkit: tk2dUIItem, a pressable UI item raising press/up/click/release events and messages.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour {
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnUpMethodName = "";
	public string SendMessageOnClickMethodName = "";
	public string SendMessageOnReleaseMethodName = "";
	public bool registerPressFromChildren;

	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action OnRelease;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnUpUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;
	public event Action<tk2dUIItem> OnReleaseUIItem;

	bool isPressed;

	// Where along the item the touch is (0 its start, 1 its end); the host sets it before a press.
	public float TouchPoint { get; set; }

	public bool IsPressed {
		get { return isPressed; }
	}

	public tk2dUIItem ParentUIItem {
		get {
			for (Transform t = transform.parent; t != null; t = t.parent) {
				tk2dUIItem item = t.GetComponent<tk2dUIItem>();
				if (item != null) return item;
			}
			return null;
		}
	}

	public bool CanReact {
		get {
			tk2dUIManager manager = tk2dUIManager.Instance;
			return enabled && gameObject.activeInHierarchy && manager != null && manager.InputEnabled;
		}
	}

	// Press and release the item (down, up, click, release), as a tap on it would.
	public bool SimulateClick() {
		if (!CanReact) return false;
		tk2dUIItem parent = ParentUIItem;
		bool withParent = parent != null && parent.registerPressFromChildren && parent.CanReact;
		Press();
		if (withParent) parent.Press();
		UpAndClick();
		Release();
		if (withParent) {
			parent.UpAndClick();
			parent.Release();
		}
		return true;
	}

	// The touch left the item: it is up, and no click follows.
	public void Exit() {
		if (!isPressed) return;
		isPressed = false;
		RaiseUp();
	}

	public void Release() {
		if (OnRelease != null) OnRelease();
		if (OnReleaseUIItem != null) OnReleaseUIItem(this);
		Send(SendMessageOnReleaseMethodName);
	}

	void Press() {
		isPressed = true;
		RaiseDown();
	}

	void UpAndClick() {
		if (!isPressed) return;
		isPressed = false;
		RaiseUp();
		RaiseClick();
	}

	void RaiseDown() {
		if (OnDown != null) OnDown();
		if (OnDownUIItem != null) OnDownUIItem(this);
		Send(SendMessageOnDownMethodName);
	}

	void RaiseUp() {
		if (OnUp != null) OnUp();
		if (OnUpUIItem != null) OnUpUIItem(this);
		Send(SendMessageOnUpMethodName);
	}

	void RaiseClick() {
		if (OnClick != null) OnClick();
		if (OnClickUIItem != null) OnClickUIItem(this);
		Send(SendMessageOnClickMethodName);
	}

	void Send(string methodName) {
		if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName)) {
			sendMessageTarget.SendMessage(methodName, this, SendMessageOptions.RequireReceiver);
		}
	}

	void OnDisable() {
		isPressed = false;
	}
}
