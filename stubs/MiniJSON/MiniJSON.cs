// Stands in for MiniJSON and its extensions: JSON read and written through the framework's System.Text.Json.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

// Reading gives: object -> Hashtable, array -> ArrayList, string -> string, every number -> double,
// true/false -> bool, null -> null. Invalid JSON gives null.
// Writing takes IDictionary (keys as strings), IList/IEnumerable, string, char, bool, the numeric types and null;
// anything else is written as its ToString() string. Non-finite numbers are written as null.
public class MiniJSON {
	static readonly JsonDocumentOptions readOptions = new JsonDocumentOptions {
		AllowTrailingCommas = true,
		CommentHandling = JsonCommentHandling.Skip
	};

	static readonly JsonWriterOptions writeOptions = new JsonWriterOptions {
		Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
	};

	public static object jsonDecode(string json) {
		if (string.IsNullOrEmpty(json)) return null;
		try {
			using (JsonDocument doc = JsonDocument.Parse(json.TrimStart('\uFEFF'), readOptions)) {
				return Read(doc.RootElement);
			}
		} catch (JsonException) {
			return null;
		}
	}

	public static string jsonEncode(object json) {
		using (MemoryStream ms = new MemoryStream()) {
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, writeOptions)) {
				Write(w, json);
			}
			return Encoding.UTF8.GetString(ms.ToArray());
		}
	}

	static object Read(JsonElement e) {
		switch (e.ValueKind) {
			case JsonValueKind.Object:
				Hashtable h = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) h[p.Name] = Read(p.Value);
				return h;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
		}
		return null;
	}

	static void Write(Utf8JsonWriter w, object value) {
		if (value == null) {
			w.WriteNullValue();
		} else if (value is string || value is char) {
			w.WriteStringValue(value.ToString());
		} else if (value is bool) {
			w.WriteBooleanValue((bool)value);
		} else if (value is IDictionary) {
			w.WriteStartObject();
			foreach (DictionaryEntry e in (IDictionary)value) {
				w.WritePropertyName(e.Key.ToString());
				Write(w, e.Value);
			}
			w.WriteEndObject();
		} else if (value is IEnumerable) {
			w.WriteStartArray();
			foreach (object item in (IEnumerable)value) Write(w, item);
			w.WriteEndArray();
		} else if (value is int || value is long || value is short || value is sbyte || value is byte || value is ushort || value is uint) {
			w.WriteNumberValue(Convert.ToInt64(value));
		} else if (value is ulong) {
			w.WriteNumberValue((ulong)value);
		} else if (value is decimal) {
			w.WriteNumberValue((decimal)value);
		} else if (value is float) {
			float f = (float)value;
			if (float.IsFinite(f)) w.WriteNumberValue(f);
			else w.WriteNullValue();
		} else if (value is double) {
			double d = (double)value;
			if (double.IsFinite(d)) w.WriteNumberValue(d);
			else w.WriteNullValue();
		} else {
			w.WriteStringValue(value.ToString());
		}
	}
}

public static class MiniJsonExtensions {
	// Null unless the text is a JSON object.
	public static Hashtable hashtableFromJson(this string json) {
		return MiniJSON.jsonDecode(json) as Hashtable;
	}

	// Null unless the text is a JSON array.
	public static ArrayList arrayListFromJson(this string json) {
		return MiniJSON.jsonDecode(json) as ArrayList;
	}

	// Takes Hashtable and Dictionary<string, T> alike.
	public static string toJson(this IDictionary obj) {
		return MiniJSON.jsonEncode(obj);
	}

	public static string toJson(this IList obj) {
		return MiniJSON.jsonEncode(obj);
	}
}
