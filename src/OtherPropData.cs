/*
 * Adds a group name, an index and three key/value lists to PropData; each getter scans its list in
 * order and returns the value of the first pair whose key matches.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Prop with named int, float and string values; a missing key reads as 0 or null.
/// </summary>
[Serializable]
public class OtherPropData : PropData
{
    public string groupName;
    public int propIndex;
    public List<IntPair> ints;
    public List<FloatPair> floats;
    public List<StringPair> strings;

    public int GetIntByKey(string p_key)
    {
        // A null list is treated like an empty one, so the default comes back; when a key appears
        // twice, the earlier pair is returned.
        if (ints != null)
            for (int i = 0; i < ints.Count; i++)
                if (ints[i].key == p_key)
                    return ints[i].value;
        return 0;
    }

    public float GetFloatByKey(string p_key)
    {
        if (floats != null)
            for (int i = 0; i < floats.Count; i++)
                if (floats[i].key == p_key)
                    return floats[i].value;
        return 0f;
    }

    public string GetStringByKey(string p_key)
    {
        if (strings != null)
            for (int i = 0; i < strings.Count; i++)
                if (strings[i].key == p_key)
                    return strings[i].value;
        return null;
    }
}
