/*
 * Formats a double as a short display string. Values below 1000 show as whole units; larger values
 * show three significant digits and a suffix from a table that is built once.
 */
using System;
using System.Globalization;

public static class NumberUtils {
	private static readonly string[] SUFFIXES = CreateSuffixes();

	// Idle-game short form: 999, 1.23K, 45.6M, 789B, 1.00T, then aa, ab, ... zz.
	public static string ToGameDisplayString(this double value) {
		if (double.IsNaN(value) || double.IsInfinity(value)) {
			return value.ToString(CultureInfo.InvariantCulture);
		}

		string sign = value < 0 ? "-" : string.Empty;
		// Fractions are dropped, so 999.9 shows as 999.
		double absValue = Math.Floor(Math.Abs(value));
		if (absValue < 1000d) {
			return sign + absValue.ToString("0", CultureInfo.InvariantCulture);
		}

		// Example: 45,600,000 has a log10 near 7.66, which gives group 2, scaled 45.6 and suffix
		// M. Huge values are clamped to the last suffix.
		int group = Math.Min((int)Math.Floor(Math.Log10(absValue) / 3d), SUFFIXES.Length - 1);
		double scaled = absValue / Math.Pow(1000d, group);
		// Log10 rounding can leave scaled at 1000 just below a power of 1000; this step moves the
		// value into the next group.
		if (scaled >= 1000d && group < SUFFIXES.Length - 1) {
			group++;
			scaled /= 1000d;
		}

		// Three significant digits, truncated so that 999.99K never shows as 1000K.
		int decimals = scaled < 10d ? 2 : (scaled < 100d ? 1 : 0);
		double factor = Math.Pow(10d, decimals);
		// The small epsilon keeps a value such as 1.23, stored as 1.2299999, from flooring to
		// 1.22.
		scaled = Math.Floor(scaled * factor + 1e-9) / factor;
		return sign + scaled.ToString("F" + decimals, CultureInfo.InvariantCulture) + SUFFIXES[group];
	}

	private static string[] CreateSuffixes() {
		// Five named suffixes come first, then 676 two-letter ones from aa to zz.
		string[] suffixes = new string[5 + 26 * 26];
		string[] named = { string.Empty, "K", "M", "B", "T" };
		Array.Copy(named, suffixes, named.Length);
		for (int i = 0; i < 26 * 26; i++) {
			suffixes[named.Length + i] = string.Concat((char)('a' + i / 26), (char)('a' + i % 26));
		}
		return suffixes;
	}
}
