using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>   A dictionary utility. </summary>
public static class HDictionaryUtil
{
    /// <summary>   Gets or default. </summary>
    ///
    /// <typeparam name="T">    Generic type parameter.</typeparam>
    /// <param name="obj">              The object to act on. </param>
    /// <param name="key">              The key. </param>
    /// <param name="defaultValue">	The default value. </param>
    ///
    /// <returns>   The or default. </returns>
    public static T GetOrDefault<T>(this Dictionary<string, T> obj, string key, T defaultValue)
    {
        // A key stored with a null value fails the is-T test, so null entries return defaultValue.
        if (obj.ContainsKey(key))
        {
            object obj2 = obj[key];
            if (obj2 is T)
            {
                return (T)obj2;
            }
        }

        return defaultValue;
    }

    /// <summary>   Gets or default. </summary>
    ///
    /// <typeparam name="T">    Generic type parameter.</typeparam>
    /// <param name="obj">              The object to act on. </param>
    /// <param name="key">              The key. </param>
    /// <param name="defaultValue">	The default value. </param>
    ///
    /// <returns>   The or default. </returns>
    public static T GetOrDefault<T>(this IDictionary obj, string key, T defaultValue)
    {
        // Values that are not already of type T go through Convert.ChangeType, and a failed
        // conversion returns defaultValue.
        return HParse.TryGetValueOrDefault<T>(obj, key, defaultValue);
    }

    /// <summary>   Gets or default. </summary>
    ///
    /// <param name="dict">             The dictionary. </param>
    /// <param name="key">              The key. </param>
    /// <param name="defaultValue">	The default value. </param>
    ///
    /// <returns>   The or default. </returns>
    public static bool GetOrDefault(this Dictionary<string, object> dict, string key, bool defaultValue)
    {
        object value;

        if (dict.TryGetValue(key, out value))
        {
            // A present key always wins over defaultValue. Null converts to false, "True" and
            // "false" parse case-insensitively, numbers are true when nonzero, and other strings
            // throw FormatException.
            return Convert.ToBoolean(value);
        }

        return defaultValue;
    }

    /// <summary>   Gets or default. </summary>
    ///
    /// <param name="dict">             The dictionary. </param>
    /// <param name="key">              The key. </param>
    /// <param name="defaultValue">	The default value. </param>
    ///
    /// <returns>   The or default. </returns>
    public static float GetOrDefault(this Dictionary<string, object> dict, string key, float defaultValue)
    {
        object value;

        if (dict.TryGetValue(key, out value))
        {
            // Strings are parsed with the current culture, and a present null value yields 0
            // rather than defaultValue.
            return Convert.ToSingle(value);
        }

        return defaultValue;
    }

    /// <summary>   Gets or default. </summary>
    ///
    /// <param name="dict">             The dictionary. </param>
    /// <param name="key">              The key. </param>
    /// <param name="defaultValue">	The default value. </param>
    ///
    /// <returns>   The or default. </returns>
    public static double GetOrDefault(this Dictionary<string, object> dict, string key, double defaultValue)
    {
        object value;

        if (dict.TryGetValue(key, out value))
        {
            return Convert.ToDouble(value);
        }

        return defaultValue;
    }

    /// <summary>   Gets or default. </summary>
    ///
    /// <param name="dict">             The dictionary. </param>
    /// <param name="key">              The key. </param>
    /// <param name="defaultValue">	The default value. </param>
    ///
    /// <returns>   The or default. </returns>
    public static int GetOrDefault(this Dictionary<string, object> dict, string key, int defaultValue)
    {
        object value;

        if (dict.TryGetValue(key, out value))
        {
            // Doubles round to the nearest even integer, so 2.5 gives 2 and 3.5 gives 4. Values
            // outside the int range throw OverflowException.
            return Convert.ToInt32(value);
        }

        return defaultValue;
    }

    /// <summary>   Gets or default. </summary>
    ///
    /// <param name="dict">             The dictionary. </param>
    /// <param name="key">              The key. </param>
    /// <param name="defaultValue">	The default value. </param>
    ///
    /// <returns>   The or default. </returns>
    public static uint GetOrDefault(this Dictionary<string, object> dict, string key, uint defaultValue)
    {
        object value;

        if (dict.TryGetValue(key, out value))
        {
            // A boxed long is cast rather than converted, so in the default unchecked context it
            // keeps only its low 32 bits instead of throwing: -1 becomes 4294967295 and 4294967296
            // becomes 0.
            if (value is Int64)
            {
                return (uint)((Int64)value);
            }

            return Convert.ToUInt32(value);
        }

        return defaultValue;
    }

    /// <summary>   Gets or default. </summary>
    ///
    /// <param name="dict">             The dictionary. </param>
    /// <param name="key">              The key. </param>
    /// <param name="defaultValue">	The default value. </param>
    ///
    /// <returns>   The or default. </returns>
    public static long GetOrDefault(this Dictionary<string, object> dict, string key, long defaultValue)
    {
        object value;

        if (dict.TryGetValue(key, out value))
        {
            return Convert.ToInt64(value);
        }

        return defaultValue;
    }

    /// <summary>   Gets or default. </summary>
    ///
    /// <param name="dict">             The dictionary. </param>
    /// <param name="key">              The key. </param>
    /// <param name="defaultValue">	The default value. </param>
    ///
    /// <returns>   The or default. </returns>
    public static string GetOrDefault(this Dictionary<string, object> dict, string key, string defaultValue)
    {
        object value;

        if (dict.TryGetValue(key, out value))
        {
            // A present null value yields an empty string, not defaultValue.
            return Convert.ToString(value);
        }

        return defaultValue;
    }

    /// <summary>   Gets nullable boolean. </summary>
    ///
    /// <param name="dict"> The dictionary. </param>
    /// <param name="key">  The key. </param>
    ///
    /// <returns>   The nullable boolean. </returns>
    public static bool? GetNullableBoolean(this Dictionary<string, object> dict, string key)
    {
        object value;

        if (dict.TryGetValue(key, out value))
        {
            // Only a missing key gives null; a key present with a null value converts to false.
            return Convert.ToBoolean(value);
        }

        return null;
    }

    /// <summary>   Gets nullable single. </summary>
    ///
    /// <param name="dict"> The dictionary. </param>
    /// <param name="key">  The key. </param>
    ///
    /// <returns>   The nullable single. </returns>
    public static float? GetNullableSingle(this Dictionary<string, object> dict, string key)
    {
        object value;

        if (dict.TryGetValue(key, out value))
        {
            return Convert.ToSingle(value);
        }

        return null;
    }

    /// <summary>   Gets nullable double. </summary>
    ///
    /// <param name="dict"> The dictionary. </param>
    /// <param name="key">  The key. </param>
    ///
    /// <returns>   The nullable double. </returns>
    public static double? GetNullableDouble(this Dictionary<string, object> dict, string key)
    {
        object value;

        if (dict.TryGetValue(key, out value))
        {
            return Convert.ToDouble(value);
        }

        return null;
    }

    /// <summary>   Gets nullable int 32. </summary>
    ///
    /// <param name="dict"> The dictionary. </param>
    /// <param name="key">  The key. </param>
    ///
    /// <returns>   The nullable int 32. </returns>
    public static int? GetNullableInt32(this Dictionary<string, object> dict, string key)
    {
        object value;

        if (dict.TryGetValue(key, out value))
        {
            return Convert.ToInt32(value);
        }

        return null;
    }

    /// <summary>   Gets nullable u int 32. </summary>
    ///
    /// <param name="dict"> The dictionary. </param>
    /// <param name="key">  The key. </param>
    ///
    /// <returns>   The nullable u int 32. </returns>
    public static uint? GetNullableUInt32(this Dictionary<string, object> dict, string key)
    {
        object value;

        if (dict.TryGetValue(key, out value))
        {
            // As in the uint overload, a boxed long is truncated to its low 32 bits rather than
            // range-checked.
            if (value is Int64)
            {
                return (uint)((Int64)value);
            }

            return Convert.ToUInt32(value);
        }

        return null;
    }

    /// <summary>   Gets nullable int 64. </summary>
    ///
    /// <param name="dict"> The dictionary. </param>
    /// <param name="key">  The key. </param>
    ///
    /// <returns>   The nullable int 64. </returns>
    public static long? GetNullableInt64(this Dictionary<string, object> dict, string key)
    {
        object value;

        if (dict.TryGetValue(key, out value))
        {
            return Convert.ToInt64(value);
        }

        return null;
    }

    /// <summary>   Gets a dictionary. </summary>
    ///
    /// <exception cref="InvalidCastException"> Thrown when the requested cast is not valid. </exception>
    ///
    /// <param name="dict"> The dictionary. </param>
    /// <param name="key">  The key. </param>
    ///
    /// <returns>   The dictionary. </returns>
    public static Dictionary<string, object> GetDictionary(this Dictionary<string, object> dict, string key)
    {
        object value;

        if (!dict.TryGetValue(key, out value))
        {
            return null;
        }

        // A present null value is treated the same as a missing key.
        if (value == null)
        {
            return null;
        }

        // Sometimes the JSON parser ends up with this crusty type instead.
        // Cast it to an empty Dictionary since they should be treated
        // equivalently
        Dictionary<string, object> ret = value as Dictionary<string, object>;
        if (ret != null)
        {
            return ret;
        }

        List<object> l = value as List<object>;
        if (l != null && l.Count == 0)
        {
            return new Dictionary<string, object>();
        }

        throw new InvalidCastException("GetDictionary(\"" + key + "\") -- Type is actually: " + value.GetType().Name);
    }

    /// <summary>   Gets a list. </summary>
    ///
    /// <param name="dict"> The dictionary. </param>
    /// <param name="key">  The key. </param>
    ///
    /// <returns>   The list. </returns>
    public static List<Dictionary<string, object>> GetList(this Dictionary<string, object> dict, string key)
    {
        return dict.GetList<Dictionary<string, object>>(key);
    }

    /// <summary>   Gets a list. </summary>
    ///
    /// <exception cref="InvalidCastException"> Thrown when the requested cast is not valid. </exception>
    ///
    /// <typeparam name="T">    Generic type parameter.</typeparam>
    /// <param name="dict"> The dictionary. </param>
    /// <param name="key">  The key. </param>
    ///
    /// <returns>   The list. </returns>
    public static List<T> GetList<T>(this Dictionary<string, object> dict, string key)
    {
        object value;

        if (!dict.TryGetValue(key, out value))
        {
            return null;
        }

        if (value == null)
        {
            return null;
        }

        // If it's already the type we want, return it.
        if (value is List<T>)
        {
            // This returns the stored list itself, so changes to it change the dictionary's
            // contents.
            return (List<T>)value;
        }

        // A list of plain objects is converted element by element.
        List<object> l = value as List<object>;
        if (l != null)
        {
            // Any other list is copied into a new list on every call.
            List<T> ret = new List<T>(l.Count);
            foreach (object v in l)
            {
                // Each element is unboxed or cast directly, so its runtime type must match T. A
                // boxed long with T int throws InvalidCastException, and a null element throws
                // when T is a value type.
                T cast = (T)v;
                ret.Add(cast);
            }

            return ret;
        }

        // Sometimes the JSON parser ends up with an empty dictionary, so if we get
        // one, just return an empty list.
        Dictionary<string, object> d = value as Dictionary<string, object>;
        // Only an empty dictionary counts as an empty list; a non-empty one falls through to the
        // exception.
        if (d != null && d.Count == 0)
        {
            return new List<T>();
        }

        throw new InvalidCastException("GetList(\"" + key + "\") -- Type is actually: " + value.GetType().Name);
    }

    /// <summary>   Gets or throw. </summary>
    ///
    /// <exception cref="Exception"> Thrown when the key is missing or the value has another type. </exception>
    ///
    /// <typeparam name="T">    Generic type parameter.</typeparam>
    /// <param name="obj">  The object to act on. </param>
    /// <param name="key">  The key. </param>
    ///
    /// <returns>   The or throw. </returns>
    public static T GetOrThrow<T>(this Dictionary<string, object> obj, string key)
    {
        if (!obj.ContainsKey(key))
        {
            throw new Exception("Expected argument " + key + " of type " + typeof(T).Name);
        }

        object obj2 = obj[key];
        try
        {
            // For value types the stored type must match T exactly, so a stored long read as int
            // throws here and is rethrown with both type names.
            return (T)obj2;
        }
        catch (InvalidCastException)
        {
            throw new Exception("Expected argument " + key + " to have type " + typeof(T).Name + " but had type " + obj2.GetType().Name);
        }
    }

    /// <summary>   Gets or parse long or throw. </summary>
    ///
    /// <exception cref="Exception"> Thrown when the key is missing or the value is neither a long nor a parsable string. </exception>
    ///
    /// <param name="obj">  The object to act on. </param>
    /// <param name="key">  The key. </param>
    ///
    /// <returns>   The or parse long or throw. </returns>
    public static long GetOrParseLongOrThrow(this Dictionary<string, object> obj, string key)
    {
        if (!obj.ContainsKey(key))
        {
            throw new Exception("Expected argument " + key + " of type " + typeof(long).Name + " or string.");
        }

        object value = obj[key];

        try
        {
            // Only a boxed long passes this unboxing. A boxed int, for example, throws and moves
            // on to the string attempt, which rejects it as well.
            return (long)value;
        }
        catch (InvalidCastException)
        {
            try
            {
                string s = (string)value;
                long ret = 0;
                // The string is parsed as an integer with the current culture, so "12.5" fails.
                if (long.TryParse(s, out ret))
                {
                    return ret;
                }

                // This is not an InvalidCastException, so the inner catch lets it reach the caller
                // unchanged.
                throw new Exception("Expected argument " + key + " to have type " + typeof(long).Name + " or a parsable string, but was neither. It was type: " + value.GetType().Name + " with value: " + value.ToString() );
            }
            catch (InvalidCastException)
            {
                throw new Exception("Expected argument " + key + " to have type " + typeof(long).Name + " or string, but had type " + value.GetType().Name);
            }
        }
    }
}
