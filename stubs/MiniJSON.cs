// Stand-in for MiniJSON, a public-domain JSON reader: hands on to System.Text.Json and returns
// ArrayList, Hashtable, string, double, bool or null.
using System.Collections;
using System.Text.Json;

public static class MiniJSON
{
	public static object JsonDecode (string json)
	{
		try {
			return Convert (JsonDocument.Parse (json).RootElement);
		}
		catch (JsonException) {
			return null;
		}
	}

	static object Convert (JsonElement e)
	{
		switch (e.ValueKind) {
		case JsonValueKind.Array:
			ArrayList list = new ArrayList ();
			foreach (JsonElement item in e.EnumerateArray ())
				list.Add (Convert (item));
			return list;
		case JsonValueKind.Object:
			Hashtable ht = new Hashtable ();
			foreach (JsonProperty p in e.EnumerateObject ())
				ht [p.Name] = Convert (p.Value);
			return ht;
		case JsonValueKind.String:
			return e.GetString ();
		case JsonValueKind.Number:
			return e.GetDouble ();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}
}
