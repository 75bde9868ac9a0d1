/*
 * List versions of the array helpers, plus reordering and shuffling. The Distinct, Union and
 * Except helpers build new lists in first-seen order, using default equality, and leave their
 * inputs unchanged. Move reorders the list in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public static class ListExtensions {
	public static bool HasIndex<T>(this List<T> list, int index) {
		return list.Count > index && index >= 0;
	}
    
    public static List<T> Distinct<T>(this List<T> list) {
        List<T> distinctList = new List<T>();
        for(int i = 0; i < list.Count; i++) {
            if(!distinctList.Contains(list[i])) {
                distinctList.Add(list[i]);
            }
        }
        return distinctList;
    }

    public static List<T> Union<T>(this List<T> list, List<T> otherList) {
        List<T> unionList = new List<T>(list);
        unionList.AddRange(otherList);
        // Duplicates from both inputs and from within each input are removed: [1,1] with [1,2]
        // gives [1,2].
        unionList = unionList.Distinct();
        return unionList;
    }
    
    public static List<T> Union<T>(this List<T> list, T[] otherArray) {
        List<T> unionList = new List<T>(list);
        unionList.AddRange(otherArray);
        unionList = unionList.Distinct();
        return unionList;
    }
    
    public static List<T> Except<T>(this List<T> list, List<T> otherList) {
        List<T> exceptList = new List<T>();
        for(int i = 0; i < list.Count; i++) {
            // Repeats in this list survive if they are absent from the other list: [1,2,2,3]
            // except [3] gives [1,2,2].
            if(!otherList.Contains(list[i])) {
                exceptList.Add(list[i]);
            }
        }
        return exceptList;
    }
    
    public static List<T> Except<T>(this List<T> list, T[] otherArray) {
        List<T> exceptList = new List<T>();
        for(int i = 0; i < list.Count; i++) {
            if(!otherArray.Contains(list[i])) {
                exceptList.Add(list[i]);
            }
        }
        return exceptList;
    }
	
	/// <summary>
	/// newIndex counts positions before the removal. An index past the original shifts left once
	/// the item is taken out, so it is lowered by one. Moving 0 to 2 in [A,B,C,D] gives [B,A,C,D].
	/// </summary>
	public static void Move<T>(this List<T> list, int originalIndex, int newIndex) {
		T item = list[originalIndex];
		list.RemoveAt(originalIndex);
		newIndex = (newIndex > originalIndex ? newIndex - 1 : newIndex);
		list.Insert(newIndex, item);
	}

	public static List<T> Shuffle<T>(this List<T> list) {
		// Shuffles an array copy through RandomEx.Shuffle and wraps the result in a new list, so
		// the caller's list keeps its order.
		return new List<T>(RandomEx.Shuffle(list.ToArray()));
	}
}
