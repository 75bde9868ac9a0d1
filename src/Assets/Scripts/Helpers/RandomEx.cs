/*
 * Random helpers on UnityEngine.Random: points in a square, integer odds, uniform and weighted
 * picks, and a shuffle that returns a copy.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RandomEx {
	public static Vector2 insideUnitSquare {
		get { return new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)); }
	}

	// True with a probability of chance/outOf.
	public static bool Chance(int chance, int outOf) {
		// The integer Range excludes its maximum, so the roll is 0 to outOf-1. Chance(1, 4) is
		// true only for a roll of 0, which is 1 in 4.
		return Random.Range(0, outOf) < chance;
	}

	public static bool SplitChance() {
		return Random.Range(0, 2) == 0;
	}

	public static T Choice<T>(IList<T> items) {
		return items[Random.Range(0, items.Count)];
	}

	// Picks items[i] with a probability of weights[i] / sum(weights); items without a weight are never picked.
	public static T WeightedChoice<T>(IList<T> items, int[] weights) {
		int count = Mathf.Min(items.Count, weights.Length);
		int totalWeight = 0;
		for (int i = 0; i < count; i++) {
			totalWeight += weights[i];
		}
		// A total weight that is zero or negative falls back to a uniform pick.
		if (totalWeight <= 0) {
			return Choice(items);
		}

		int roll = Random.Range(0, totalWeight);
		for (int i = 0; i < count; i++) {
			// Example: with weights 1 and 3, a roll of 2 is not below 1 and becomes 1, which is
			// below 3, so the second item is picked.
			if (roll < weights[i]) {
				return items[i];
			}
			roll -= weights[i];
		}
		return items[count - 1];
	}

	public static T[] Shuffle<T>(T[] array) {
		// Working on a clone leaves the caller's array in its order.
		T[] shuffled = (T[])array.Clone();
		for (int i = shuffled.Length - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			T temp = shuffled[i];
			shuffled[i] = shuffled[j];
			shuffled[j] = temp;
		}
		return shuffled;
	}
}
