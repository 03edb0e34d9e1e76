// Stands in for the MiniJSON plug-in: a JSON reader and writer. jsonDecode gives Hashtable for
// objects, ArrayList for arrays, string, double for every number, bool and null; it returns null
// when the text is not JSON. jsonEncode writes dictionaries, lists and arrays, strings, numbers,
// bools and null (anything else as its string), with non-ASCII characters as \u escapes.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

public class MiniJSON
{
    public static object jsonDecode(string json)
    {
        if (json == null) return null;
        int index = 0;
        bool success = true;
        object value = ParseValue(json, ref index, ref success);
        return success ? value : null;
    }

    public static string jsonEncode(object json)
    {
        StringBuilder builder = new StringBuilder();
        SerializeValue(json, builder);
        return builder.ToString();
    }

    #region reading

    private static object ParseValue(string json, ref int index, ref bool success)
    {
        SkipWhitespace(json, ref index);
        if (index >= json.Length)
        {
            success = false;
            return null;
        }
        char c = json[index];
        if (c == '{') return ParseObject(json, ref index, ref success);
        if (c == '[') return ParseArray(json, ref index, ref success);
        if (c == '"') return ParseString(json, ref index, ref success);
        if (c == '-' || (c >= '0' && c <= '9')) return ParseNumber(json, ref index, ref success);
        if (Word(json, ref index, "true")) return true;
        if (Word(json, ref index, "false")) return false;
        if (Word(json, ref index, "null")) return null;
        success = false;
        return null;
    }

    private static Hashtable ParseObject(string json, ref int index, ref bool success)
    {
        Hashtable table = new Hashtable();
        index++;
        SkipWhitespace(json, ref index);
        if (index < json.Length && json[index] == '}')
        {
            index++;
            return table;
        }
        while (success)
        {
            SkipWhitespace(json, ref index);
            if (index >= json.Length || json[index] != '"') break;
            string key = ParseString(json, ref index, ref success);
            SkipWhitespace(json, ref index);
            if (!success || index >= json.Length || json[index] != ':') break;
            index++;
            object value = ParseValue(json, ref index, ref success);
            if (!success) return null;
            table[key] = value;
            SkipWhitespace(json, ref index);
            if (index < json.Length && json[index] == ',')
            {
                index++;
                continue;
            }
            if (index < json.Length && json[index] == '}')
            {
                index++;
                return table;
            }
            break;
        }
        success = false;
        return null;
    }

    private static ArrayList ParseArray(string json, ref int index, ref bool success)
    {
        ArrayList array = new ArrayList();
        index++;
        SkipWhitespace(json, ref index);
        if (index < json.Length && json[index] == ']')
        {
            index++;
            return array;
        }
        while (success)
        {
            object value = ParseValue(json, ref index, ref success);
            if (!success) return null;
            array.Add(value);
            SkipWhitespace(json, ref index);
            if (index < json.Length && json[index] == ',')
            {
                index++;
                continue;
            }
            if (index < json.Length && json[index] == ']')
            {
                index++;
                return array;
            }
            break;
        }
        success = false;
        return null;
    }

    private static string ParseString(string json, ref int index, ref bool success)
    {
        StringBuilder builder = new StringBuilder();
        index++;
        while (index < json.Length)
        {
            char c = json[index++];
            if (c == '"') return builder.ToString();
            if (c != '\\')
            {
                builder.Append(c);
                continue;
            }
            if (index >= json.Length) break;
            c = json[index++];
            switch (c)
            {
                case '"': builder.Append('"'); break;
                case '\\': builder.Append('\\'); break;
                case '/': builder.Append('/'); break;
                case 'b': builder.Append('\b'); break;
                case 'f': builder.Append('\f'); break;
                case 'n': builder.Append('\n'); break;
                case 'r': builder.Append('\r'); break;
                case 't': builder.Append('\t'); break;
                case 'u':
                    if (index + 4 > json.Length || !int.TryParse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
                    {
                        success = false;
                        return null;
                    }
                    builder.Append((char)code);
                    index += 4;
                    break;
                default:
                    success = false;
                    return null;
            }
        }
        success = false;
        return null;
    }

    private static double ParseNumber(string json, ref int index, ref bool success)
    {
        int start = index;
        while (index < json.Length && "0123456789+-.eE".IndexOf(json[index]) >= 0) index++;
        if (!double.TryParse(json.Substring(start, index - start), NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            success = false;
        return number;
    }

    private static bool Word(string json, ref int index, string word)
    {
        if (string.CompareOrdinal(json, index, word, 0, word.Length) != 0) return false;
        index += word.Length;
        return true;
    }

    private static void SkipWhitespace(string json, ref int index)
    {
        while (index < json.Length && char.IsWhiteSpace(json[index])) index++;
    }

    #endregion

    #region writing

    private static void SerializeValue(object value, StringBuilder builder)
    {
        if (value == null)
        {
            builder.Append("null");
        }
        else if (value is string s)
        {
            SerializeString(s, builder);
        }
        else if (value is bool b)
        {
            builder.Append(b ? "true" : "false");
        }
        else if (value is IDictionary dictionary)
        {
            builder.Append('{');
            bool first = true;
            foreach (DictionaryEntry entry in dictionary)
            {
                if (!first) builder.Append(',');
                SerializeString(entry.Key.ToString(), builder);
                builder.Append(':');
                SerializeValue(entry.Value, builder);
                first = false;
            }
            builder.Append('}');
        }
        else if (value is IEnumerable list)
        {
            builder.Append('[');
            bool first = true;
            foreach (object item in list)
            {
                if (!first) builder.Append(',');
                SerializeValue(item, builder);
                first = false;
            }
            builder.Append(']');
        }
        else if (value is char c)
        {
            SerializeString(c.ToString(), builder);
        }
        else if (value is IConvertible number && !(value is Enum) && !(value is DateTime))
        {
            builder.Append(Convert.ToString(number, CultureInfo.InvariantCulture));
        }
        else
        {
            SerializeString(value.ToString(), builder);
        }
    }

    private static void SerializeString(string s, StringBuilder builder)
    {
        builder.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': builder.Append("\\\""); break;
                case '\\': builder.Append("\\\\"); break;
                case '\b': builder.Append("\\b"); break;
                case '\f': builder.Append("\\f"); break;
                case '\n': builder.Append("\\n"); break;
                case '\r': builder.Append("\\r"); break;
                case '\t': builder.Append("\\t"); break;
                default:
                    if (c >= 32 && c <= 126) builder.Append(c);
                    else builder.Append("\\u").Append(((int)c).ToString("x4"));
                    break;
            }
        }
        builder.Append('"');
    }

    #endregion
}
