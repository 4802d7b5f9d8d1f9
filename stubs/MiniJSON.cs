// Stand-in for the outside MiniJSON helper: JSON text to and from Hashtable, ArrayList, string, double,
// bool and null. The parsing and writing are handed on to System.Text.Json.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Json;

public class MiniJSON
{
	/// <summary>
	/// Null when the text is not JSON.
	/// </summary>
	public static object jsonDecode(string json)
	{
		if(json == null) return null;
		try
		{
			using(JsonDocument document = JsonDocument.Parse(json))
			{
				return Read(document.RootElement);
			}
		}
		catch(JsonException)
		{
			return null;
		}
	}

	static object Read(JsonElement e)
	{
		switch(e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach(JsonProperty p in e.EnumerateObject()) table[p.Name] = Read(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach(JsonElement item in e.EnumerateArray()) list.Add(Read(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	public static string jsonEncode(object json)
	{
		MemoryStream stream = new MemoryStream();
		// This stub writes indented text, unlike MiniJSON's own encoder, which writes compact JSON
		// with no whitespace.
		using(Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
		{
			Write(writer, json);
		}
		return Encoding.UTF8.GetString(stream.ToArray());
	}

	static void Write(Utf8JsonWriter w, object o)
	{
		if(o == null) w.WriteNullValue();
		else if(o is string) w.WriteStringValue((string)o);
		else if(o is bool) w.WriteBooleanValue((bool)o);
		else if(o is char) w.WriteStringValue(o.ToString());
		else if(o is IDictionary)
		{
			w.WriteStartObject();
			foreach(DictionaryEntry entry in (IDictionary)o)
			{
				w.WritePropertyName(entry.Key.ToString());
				Write(w, entry.Value);
			}
			w.WriteEndObject();
		}
		else if(o is IEnumerable)
		{
			w.WriteStartArray();
			foreach(object item in (IEnumerable)o) Write(w, item);
			w.WriteEndArray();
		}
		else w.WriteNumberValue(Convert.ToDouble(o));
	}
}
