using System;
using System.Collections;

/// <summary>   A parse. </summary>
public static class HParse
{
    /// <summary>   Attempts to parse or defaultValue a T. </summary>
    ///
    /// <typeparam name="T">    Generic type parameter.</typeparam>
    /// <param name="objVal">   The object value. </param>
    /// <param name="def">          The default value. </param>
    /// <param name="onFailure">    (Optional) the on failure. </param>
    /// <returns>   A T. </returns>
    public static T TryParseOrDefault<T>(object objVal, T def, Action<string> onFailure = null)
    {
        // Only these four exception types are turned into def; any other exception from the
        // conversion reaches the caller.
        try
        {
            // Values of another type must implement IConvertible, and strings are parsed with the
            // current culture. Null converts to null for reference types but throws
            // InvalidCastException for value types, which returns def.
            return (T)Convert.ChangeType(objVal, typeof(T));
        }
        catch (InvalidCastException)
        {
            if (onFailure != null)
            {
                onFailure(string.Format("Object not of type {0}, it is of type: {1}, and cannot coherse. InvalidCastException", typeof(T).ToString(), objVal == null ? "null" : objVal.GetType().ToString()));
            }

            return def;
        }
        catch (FormatException)
        {
            if (onFailure != null)
            {
                onFailure(string.Format("Object not of type {0}, it is of type: {1}, and cannot coherse. FormatException", typeof(T).ToString(), objVal == null ? "null" : objVal.GetType().ToString()));
            }

            return def;
        }
        catch (OverflowException e)
        {
            if (onFailure != null)
            {
                onFailure(string.Format("Object not of type {0}, it is of type: {1}, and cannot coherse because the value is out of range.", typeof(T).ToString(), objVal == null ? "null" : objVal.GetType().ToString()));
            }

            return def;
        }
        catch (ArgumentNullException e)
        {
            if (onFailure != null)
            {
                onFailure(string.Format("Object not of type {0}, it is of type: {1}, and cannot convert because the object is null.", typeof(T).ToString(), objVal == null ? "null" : objVal.GetType().ToString()));
            }

            return def;
        }
    }

    /// <summary>   Try get value or default. </summary>
    ///
    /// <typeparam name="T">    Generic type parameter.</typeparam>
    /// <param name="obj">          The object. </param>
    /// <param name="key">          The key. </param>
    /// <param name="def">          The default value. </param>
    /// <param name="onFailure">    (Optional) the on failure. </param>
    ///
    /// <returns>   The value. </returns>
    public static T TryGetValueOrDefault<T>(this IDictionary obj, string key, T def, Action<string> onFailure = null)
    {
        if (!obj.Contains(key))
        {
            if (onFailure != null)
            {
                onFailure(string.Format("Dictionary does not contain key: {0}", key));
            }

            return def;
        }

        object objVal = obj[key];

        // A null stored value is never T, so it goes through the conversion below and ends as null
        // or def depending on T.
        if (!(objVal is T))
        {
            return TryParseOrDefault(objVal, def, onFailure);
        }

        return (T)objVal;
    }
}
