/*
 * Deadline on real time since startup, so Time.timeScale does not affect it.
 */
using UnityEngine;

public class Timeout {
	private readonly float endTime;

	public Timeout(float seconds) {
		endTime = Time.realtimeSinceStartup + seconds;
	}

	public bool HasReached { get { return Time.realtimeSinceStartup >= endTime; } }
}
