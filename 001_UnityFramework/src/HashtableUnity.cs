/*
 * Each getter reads table[key], which is null for a missing key, then accepts or converts the
 * value by its runtime type using the invariant culture.
 */
using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Reading values of a decoded JSON Hashtable: a missing key, a null or a value of another kind
/// gives the default. Numbers and "true"/"false" stored as strings are read too.
/// </summary>
public static class HashtableUnity
{
    public static string GetSafeStringValue(this Hashtable table, string key, string defaultValue = "")
    {
        object value = table[key];
        if (value is string)
            return (string)value;
        // Numbers and bools are IConvertible here: 1.5 gives "1.5" in any culture, and true gives
        // "True".
        if (value is IConvertible)
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        return defaultValue;
    }

    public static int GetSafeIntValue(this Hashtable table, string key, int defaultValue = 0)
    {
        object value = table[key];
        if (value is string)
        {
            int result;
            return int.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }
        // Bools are refused even though Convert.ToInt32(true) would give 1.
        if (value is bool)
            return defaultValue;
        if (value is IConvertible)
        {
            try
            {
                // Doubles round to the nearest even integer (2.5 gives 2, 3.7 gives 4); an
                // out-of-range value such as 3e10 throws OverflowException and gives the default.
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
        return defaultValue;
    }

    public static bool GetSafeBoolValue(this Hashtable table, string key, bool defaultValue = false)
    {
        object value = table[key];
        if (value is bool)
            return (bool)value;
        if (value is string)
        {
            bool result;
            // Parsing ignores case, so "TRUE" reads as true, but "1" gives the default.
            return bool.TryParse((string)value, out result) ? result : defaultValue;
        }
        if (value is IConvertible)
        {
            try
            {
                // Any nonzero number is true and zero is false.
                return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
        return defaultValue;
    }

    public static ArrayList GetSafeArrayListValue(this Hashtable table, string key, ArrayList defaultValue = null)
    {
        // Only an ArrayList is returned; any other list type gives the default.
        ArrayList value = table[key] as ArrayList;
        return value != null ? value : defaultValue;
    }
}
