/*
 * Array helpers for bounds checks, lookup and set-style operations. The set operations return new
 * arrays in first-seen order and compare elements with default equality.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class ArrayExtensions {
	public static bool HasIndex<T>(this T[] array, int index) {
		// True only when 0 ≤ index < Length; an empty array gives false for every index.
		return array.Length > index && index >= 0;
	}

	public static bool Contains<T>(this T[] array, T value) {
		return Array.IndexOf(array, value) >= 0;
	}
	
	public static int IndexOf<T>(this T[] array, T value) {
		return Array.IndexOf(array, value);
	}

    /// <summary>
    /// Keeps the first occurrence of each value in order, so [3,1,3,2] becomes [3,1,2]. Each
    /// element is checked against the list so far.
    /// </summary>
    public static T[] Distinct<T>(this T[] array) {
        List<T> distinctList = new List<T>();
        for (int i = 0; i < array.Length; i++) {
            if (!distinctList.Contains(array[i])) {
                distinctList.Add(array[i]);
            }
        }
        return distinctList.ToArray();
    }

    public static T[] Union<T>(this T[] array, T[] otherArray) {
        List<T> unionList = new List<T>(array);
        unionList.AddRange(otherArray);
        // Calls ListExtensions.Distinct, so repeats inside either input are dropped too: [1,1]
        // with [1,2] gives [1,2].
        unionList = unionList.Distinct();
        return unionList.ToArray();
    }
    
    public static T[] Union<T>(this T[] array, List<T> otherList) {
        List<T> unionList = new List<T>(array);
        unionList.AddRange(otherList);
        unionList = unionList.Distinct();
        return unionList.ToArray();
    }
    
    /// <summary>
    /// Keeps this array's elements that are absent from the other, with their repeats: [1,2,2,3]
    /// except [3] gives [1,2,2].
    /// </summary>
    public static T[] Except<T>(this T[] array, T[] otherArray) {
        List<T> exceptList = new List<T>();
        for(int i = 0; i < array.Length; i++) {
            if(!otherArray.Contains(array[i])) {
                exceptList.Add(array[i]);
            }
        }
        return exceptList.ToArray();
    }
    
    public static T[] Except<T>(this T[] array, List<T> otherList) {
        List<T> exceptList = new List<T>();
        for(int i = 0; i < array.Length; i++) {
            if(!otherList.Contains(array[i])) {
                exceptList.Add(array[i]);
            }
        }
        return exceptList.ToArray();
    }
}
