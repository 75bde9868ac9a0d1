// Replacement for 2D Toolkit: tk2dUIManager, the UI input singleton; while it is disabled no tk2dUIItem reacts.
using UnityEngine;

public class tk2dUIManager : MonoBehaviour {
	static tk2dUIManager instance;

	public static tk2dUIManager Instance {
		get {
			if (instance == null) instance = FindObjectOfType<tk2dUIManager>();
			return instance;
		}
	}

	public bool InputEnabled {
		get { return enabled && gameObject.activeInHierarchy; }
	}

	void Awake() {
		if (instance == null) instance = this;
	}

	void OnDestroy() {
		if (instance == this) instance = null;
	}
}
