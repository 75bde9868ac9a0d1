/*
 * Singleton that raises an event on every Update and LateUpdate, and a third event once per second
 * of game time.
 */
using System;
using UnityEngine;

public class PollingHelper : MonoSingleton<PollingHelper> {
	public event Action OnUpdate;
	public event Action OnLateUpdate;
	public event Action OnOneSecondInterval;

	private float nextSecondTime = 1f;

	private void Update() {
		if (OnUpdate != null) {
			OnUpdate();
		}

		if (Time.time >= nextSecondTime) {
			// Taking the max with Time.time keeps a long pause from firing the tick on every later
			// frame until the schedule catches up.
			nextSecondTime = Mathf.Max(nextSecondTime + 1f, Time.time);
			if (OnOneSecondInterval != null) {
				OnOneSecondInterval();
			}
		}
	}

	private void LateUpdate() {
		if (OnLateUpdate != null) {
			OnLateUpdate();
		}
	}
}
