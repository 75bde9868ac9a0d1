using System;
using System.Collections.Generic;

public class TimeoutHelper : MonoSingleton<TimeoutHelper> {
	private readonly Dictionary<string, Timeout> timeouts = new Dictionary<string, Timeout>();
	private readonly Dictionary<string, Action> callbacks = new Dictionary<string, Action>();

	public static Timeout CreateTimeout(float seconds) {
		return new Timeout(seconds);
	}

	// Calls onTimeout once after the given seconds unless CancelTimeout(id) comes first; the same id replaces a pending one.
	public void SetTimeout(string id, float seconds, Action onTimeout) {
		timeouts[id] = CreateTimeout(seconds);
		callbacks[id] = onTimeout;
	}

	public void CancelTimeout(string id) {
		timeouts.Remove(id);
		callbacks.Remove(id);
	}

	private void Update() {
		if (timeouts.Count == 0) {
			return;
		}

		List<string> reachedIds = new List<string>();
		foreach (KeyValuePair<string, Timeout> pair in timeouts) {
			if (pair.Value.HasReached) {
				reachedIds.Add(pair.Key);
			}
		}

		foreach (string id in reachedIds) {
			Timeout timeout;
			if (!timeouts.TryGetValue(id, out timeout) || !timeout.HasReached) {
				continue; // cancelled or set again by an earlier callback
			}
			Action callback = callbacks[id];
			CancelTimeout(id);
			if (callback != null) {
				callback();
			}
		}
	}
}
