// Stand-in for MiniJSON: hands on to System.Text.Json. Deserialize gives Dictionary<string, object>, List<object>,
// long, double, string, bool or null (null for invalid text); Serialize writes dictionaries, lists, strings, numbers,
// bools and null, and anything else as its ToString() string (enums as their number).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = Read(p.Value);
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long l;
					string raw = e.GetRawText();
					if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l)) return l;
					return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			MemoryStream stream = new MemoryStream();
			using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(w, obj);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static void Write(Utf8JsonWriter w, object obj)
		{
			// Enums are written as numbers here, where MiniJSON writes an enum's name as a string;
			// a decimal falls through to a quoted ToString() here, where MiniJSON writes it as a
			// number.
			if (obj == null) w.WriteNullValue();
			else if (obj is string) w.WriteStringValue((string)obj);
			else if (obj is bool) w.WriteBooleanValue((bool)obj);
			else if (obj is IDictionary)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)obj)
				{
					w.WritePropertyName(entry.Key.ToString());
					Write(w, entry.Value);
				}
				w.WriteEndObject();
			}
			else if (obj is IList)
			{
				w.WriteStartArray();
				foreach (object item in (IList)obj) Write(w, item);
				w.WriteEndArray();
			}
			else if (obj is Enum) w.WriteRawValue(Convert.ToInt64(obj).ToString(CultureInfo.InvariantCulture));
			else if (obj is sbyte || obj is byte || obj is short || obj is ushort || obj is int || obj is uint || obj is long || obj is ulong)
				w.WriteRawValue(Convert.ToString(obj, CultureInfo.InvariantCulture));
			else if (obj is float || obj is double)
			{
				double d = Convert.ToDouble(obj);
				// JSON has no NaN or infinity: those are written as null.
				if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteNullValue();
				else w.WriteRawValue(obj is float ? ((float)obj).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture));
			}
			else w.WriteStringValue(obj.ToString());
		}
	}
}
