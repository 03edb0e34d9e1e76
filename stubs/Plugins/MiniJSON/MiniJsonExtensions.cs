// Stands in for the MiniJSON plug-in's extension methods: a Hashtable or ArrayList written as JSON.
using System.Collections;

public static class MiniJsonExtensions
{
    public static string toJson(this Hashtable obj)
    {
        return MiniJSON.jsonEncode(obj);
    }

    public static string toJson(this ArrayList obj)
    {
        return MiniJSON.jsonEncode(obj);
    }
}
