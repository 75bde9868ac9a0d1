/*
 * Converts a Color to an uppercase hex string via Color32, with no '#' prefix. RGB gives six
 * digits and RGBA appends alpha for eight, e.g. white becomes "FFFFFF".
 */
using UnityEngine;

public static class ColorExtensions {
	public static string ToRGBHex(this Color color) {
		Color32 color32 = (Color32)color;
		return color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2");
	}

	public static string ToRGBAHex(this Color color) {
		Color32 color32 = (Color32)color;
		return color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2") + color32.a.ToString("X2");
	}
}
