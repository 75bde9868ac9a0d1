/*
 * Extension methods that format a float number of seconds as m:ss or h:mm:ss, truncating
 * fractions.
 */
using UnityEngine;

public static class DateTimeEx {
	
	public static string SecondsToMinutesString(this float seconds) {
        int minutes = Mathf.FloorToInt(seconds / 60f);
		int remainSeconds = Mathf.FloorToInt(seconds - minutes * 60);
		// Example: 125.7 gives minutes 2 and remainSeconds 5, so "2:05". Minutes are not capped,
		// so 3700 gives "61:40".
		return string.Format("{0:0}:{1:00}", minutes, remainSeconds);
	}

	public static string SecondsToHourMinutesString(this float seconds) {
		int hours = Mathf.FloorToInt(seconds / 3600f);
		int minutes = Mathf.FloorToInt((seconds - hours * 3600f) / 60f);
		// Example: 3725 gives hours 1, minutes 2 and seconds 5, so "1:02:05".
		int remainSeconds = Mathf.FloorToInt((seconds - hours * 3600f  - minutes * 60));
		return string.Format("{0:0}:{1:00}:{2:00}", hours, minutes, remainSeconds);
	}
}
