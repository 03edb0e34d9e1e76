// Stands in for the game's server: what an operator sets on it (the page module's switches and
// lists, products, coupons, picture books, the word castle, daily tasks, the app version offered).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    /// <summary>
    /// catalog.json in the data folder, read again for every request so that an operator's edit
    /// shows at once. Entries carry the keys the game reads, passed on as they are, and a few the
    /// server reads itself: "recommend" on a book (1: in the recommended list), "uid", "products",
    /// "start" and "end" on a coupon, "course" on a task. "{host}" in a value stands for this
    /// server's host and port.
    /// </summary>
    public class Catalog
    {
        /// <summary>The data of each page/... reply by its name (NavigationSwitch, AppRecommendPopup, Start_ads, ...); a page not here answers no data.</summary>
        public Dictionary<string, JsonElement> Pages = new Dictionary<string, JsonElement>();
        public List<Dictionary<string, JsonElement>> Products = new List<Dictionary<string, JsonElement>>();
        public List<Dictionary<string, JsonElement>> Coupons = new List<Dictionary<string, JsonElement>>();
        public List<Dictionary<string, JsonElement>> PictureBookThemes = new List<Dictionary<string, JsonElement>>();
        public List<Dictionary<string, JsonElement>> PictureBooks = new List<Dictionary<string, JsonElement>>();
        public Dictionary<string, JsonElement> PictureBookShare = new Dictionary<string, JsonElement>();
        public List<Dictionary<string, JsonElement>> WordThemes = new List<Dictionary<string, JsonElement>>();
        /// <summary>Each word's "speaking_url" names a file of the data folder's words/ that the server serves.</summary>
        public List<Dictionary<string, JsonElement>> Words = new List<Dictionary<string, JsonElement>>();
        public List<Dictionary<string, JsonElement>> Tasks = new List<Dictionary<string, JsonElement>>();
        /// <summary>The app version offered as an update ("" offers none), and whether it is forced (ForceUpdate 1) or may be put off (0).</summary>
        public string AppVersion = "";
        public int ForceUpdate;

        /// <summary>An entry's value as text ("" when absent): a string's value, else the JSON.</summary>
        public static string Text(Dictionary<string, JsonElement> entry, string key)
        {
            JsonElement value;
            return entry.TryGetValue(key, out value) ? value.ToString() : "";
        }

        /// <summary>The entries whose value of that key is that text.</summary>
        public static Dictionary<string, JsonElement>[] Where(List<Dictionary<string, JsonElement>> entries, string key, string text)
        {
            return entries.Where(e => Text(e, key) == text).ToArray();
        }

        /// <summary>A copy of the entry with the server's values added or put in place of the operator's.</summary>
        public static Dictionary<string, object> With(Dictionary<string, JsonElement> entry, Dictionary<string, object> values)
        {
            Dictionary<string, object> copy = entry.ToDictionary(p => p.Key, p => (object)p.Value);
            foreach (KeyValuePair<string, object> value in values)
            {
                copy[value.Key] = value.Value;
            }
            return copy;
        }
    }
}
