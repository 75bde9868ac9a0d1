/*
 * Logs every element of an array or list in a single Debug.Log entry, one ToString per line. An
 * empty collection logs an empty string, and a null element throws.
 */
using UnityEngine;

public static class DebugUtils {

    public static void LogArray<T>(T[] array) {
        string debugString = string.Empty;
        for (int i = 0; i < array.Length; i++) {
            debugString += array[i].ToString() + "\n";
        }
        Debug.Log(debugString);
    }

	public static void LogList<T>(System.Collections.Generic.List<T> list) {
		string debugString = string.Empty;
		for(int i = 0; i < list.Count; i++) {
			debugString += list[i].ToString() + "\n";
		}
        Debug.Log(debugString);
	}
}
