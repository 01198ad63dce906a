// Stand-in for the bundled easy.JSON decoder: JsonDecode hands the text to System.Text.Json and
// answers in the old decoder's shapes: an object is a Hashtable, an array an ArrayList, a number a
// double, then string, bool or null. Text that is not JSON decodes to null.
using System.Collections;
using System.Text.Json;

namespace easy
{
    public static class JSON
    {
        public static object JsonDecode(string json)
        {
            if (json == null) return null;
            try
            {
                using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var table = new Hashtable();
                    foreach (var p in e.EnumerateObject()) table[p.Name] = Convert(p.Value);
                    return table;
                case JsonValueKind.Array:
                    var list = new ArrayList();
                    foreach (var item in e.EnumerateArray()) list.Add(Convert(item));
                    return list;
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
