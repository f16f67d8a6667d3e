// Stand-in for the maker's MiniJSON variant (MiniJSON_dortador.jsonDecode): hands the text on to System.Text.Json
// and gives back what the callers cast to: objects as Dictionary<string, object> (an IDictionary), arrays as
// List<object> (an IList), strings, numbers as double, true/false as bool, null; text that isn't JSON gives null.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

public class MiniJSON_dortador
{
    public static object jsonDecode(string json)
    {
        if (json == null)
        {
            return null;
        }
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return ToObject(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static object ToObject(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    dict[p.Name] = ToObject(p.Value);
                }
                return dict;
            case JsonValueKind.Array:
                List<object> list = new List<object>();
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(ToObject(item));
                }
                return list;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                double d;
                if (e.TryGetDouble(out d))
                {
                    return d;
                }
                return double.Parse(e.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}
