// Stand-in for the JSONObject plug-in (JSON parsing), over System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

// One JSON value. An object keeps its values in list and their names in keys; an array its items in
// list; a string is in str, a number in n, a boolean in b. Text that does not parse gives a null value.
public class JSONObject {
	public string str;
	public float n;
	public bool b;
	public List<JSONObject> list = new List<JSONObject>();
	private List<string> keys = new List<string>();

	private bool isNull = true;

	public JSONObject (string str) : this(str, false) {
	}

	// System.Text.Json parses strictly whichever way strict is given.
	public JSONObject (string str, bool strict) {
		try {
			using (JsonDocument document = JsonDocument.Parse(str ?? "")) {
				read(document.RootElement);
			}
		} catch (JsonException) {
		}
	}

	private JSONObject (JsonElement element) {
		read(element);
	}

	private void read (JsonElement element) {
		isNull = element.ValueKind == JsonValueKind.Null;
		switch (element.ValueKind) {
		case JsonValueKind.Object:
			foreach (JsonProperty property in element.EnumerateObject()) {
				keys.Add(property.Name);
				list.Add(new JSONObject(property.Value));
			}
			break;
		case JsonValueKind.Array:
			foreach (JsonElement item in element.EnumerateArray()) {
				list.Add(new JSONObject(item));
			}
			break;
		case JsonValueKind.String:
			str = element.GetString();
			break;
		case JsonValueKind.Number:
			n = (float)element.GetDouble();
			break;
		case JsonValueKind.True:
		case JsonValueKind.False:
			b = element.GetBoolean();
			break;
		}
	}

	public int Count {
		get { return list.Count; }
	}

	// null past the end
	public JSONObject this[int index] {
		get { return index < list.Count ? list[index] : null; }
	}

	// null when there is no such field
	public JSONObject GetField (string name) {
		int index = keys.IndexOf(name);
		return index < 0 ? null : list[index];
	}

	public static implicit operator bool (JSONObject o) {
		return o != null && !o.isNull;
	}
}
