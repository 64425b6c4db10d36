/*
 * Returns the given key unchanged for every input, including null and empty; the static dictionary
 * is never read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class HAttributeHelper 
{
    static IDictionary<string, string> m_dictionary = new Dictionary<string, string>();

    public static string GetValue(String key) 
    {
        if ( string.IsNullOrEmpty(key) )
        {
            return key;
        }else
        {
            return key;
        }
    }

}
