using System;
using System.Collections.Generic;
using UnityEngine;

public static class ListUtils
{
    public static T GetNext<T> (int p_current, IList<T> p_list)
    {
        // Wraps past the end back to index 0; assumes the list is not empty.
        if (p_current + 1 >= p_list.Count) {
            return p_list [0];
        }
        return p_list [p_current + 1];
    }

    public static T GetPrevious<T> (int p_current, IList<T> p_list)
    {
        // Does not wrap: stepping back from index 0 returns index 0, not the last element.
        if (p_current - 1 < 0) {
            return p_list [0];
        }
        return p_list [p_current - 1];
    }

    /// <summary>
    /// Wraps only once in either direction, so |p_relativePosition| must not exceed Count; e.g.
    /// current 4, offset 3, Count 5 gives index 2.
    /// </summary>
    public static T GetRelativePosition<T> (int p_current, int p_relativePosition, IList<T> p_list)
    {
        if (p_current + p_relativePosition >= p_list.Count) {
            p_current = p_current + p_relativePosition - p_list.Count;        
        } else if (p_current + p_relativePosition < 0) {
            p_current = p_list.Count + (p_current + p_relativePosition);
        } else {
            p_current = p_current + p_relativePosition;
        }
        return p_list [p_current];        
    }


    public static void NormalizeLeadingZeroesInNames (List<Transform> p_transforms)
    {
        foreach (Transform t in p_transforms) {
            // Left-pads names to at least five characters, e.g. "12" becomes "00012"; longer names
            // are left as they are.
            while (t.name.Length < 5) {
                t.name = "0" + t.name;                
            }
        }
    }

    // Returns a random index of the list based on a min - max system; Each value in the list is summed and stored as the min value allowed to get here; 
    // the max is the min plus the rank value.
    public static int GetRamdomIndex (List<int> list)
    {
        //Get total rate
        int totalRate = 0;
        list.ForEach (c => {
            totalRate += c;
        });

        //Get random value on the range
        int rateRandomValue = UnityEngine.Random.Range (0, totalRate);

        //Sum until found
        int actual = 0;
        // Each index owns the span [previous sum, previous sum + weight); e.g. weights {2,0,3}
        // with a roll of 3 returns index 2. If every weight is 0, the roll is 0 and the loop never
        // matches, so it falls back to index 0.
        for (int i = 0; i < list.Count; i++) {

            //Skip this item if is a 0 rate
            if (list [i] == 0) {
                continue;
            }
            actual += list [i];

            //When in the range of the same, get
            if (rateRandomValue < actual) {
                return i;
            }
        } 

        //Fallback to the first one
        return 0;
    }

    // Returns a random index of the list based on a min - max system; Each value in the list is summed and stored as the min value allowed to get here; 
    // the max is the min plus the rank value.
    public static int GetRamdomIndex (int[] list)
    {
        //Get total rate
        int totalRate = 0;
        // Same weighted pick as the list overload; negative weights shrink the total and skew the
        // spans.
        Array.ForEach (list, c =>
		{
			totalRate += c;
		});
        
        //Get random value on the range
        int rateRandomValue = UnityEngine.Random.Range (0, totalRate);
        
        //Sum until found
        int actual = 0;
        for (int i = 0; i < list.Length; i++) {
            
            //Skip this item if is a 0 rate
            if (list [i] == 0) {
                continue;
            }
            actual += list [i];
            
            //When in the range of the same, get
            if (rateRandomValue < actual) {
                return i;
            }
        } 
        
        //Fallback to the first one
        return 0;
    }
}
