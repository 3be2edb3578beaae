// Stand-in for MiniJSON (MiniJSON.Json): parses JSON into Dictionary<string,object>, List<object>,
// string, bool, null and numbers as the callers unbox them (int for whole numbers that fit, long for
// larger ones, double otherwise), and serialises the same back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Null for text that is not JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}
		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
					return d;
				case JsonValueKind.Array:
					List<object> l = new List<object>();
					foreach (JsonElement x in e.EnumerateArray()) l.Add(Convert(x));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number:
					int i; long n;
					// Whole numbers that fit in an int come back as int, unlike MiniJSON, which
					// gives long for every whole number and double for the rest.
					if (e.TryGetInt32(out i)) return i;
					if (e.TryGetInt64(out n)) return n;
					return e.GetDouble();
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}
		static void Write(StringBuilder sb, object v)
		{
			if (v == null) { sb.Append("null"); return; }
			if (v is string || v is char) { sb.Append(JsonSerializer.Serialize(v.ToString())); return; }
			if (v is bool) { sb.Append((bool)v ? "true" : "false"); return; }
			if (v is IDictionary)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry kv in (IDictionary)v)
				{
					if (!first) sb.Append(',');
					first = false;
					Write(sb, kv.Key.ToString());
					sb.Append(':');
					Write(sb, kv.Value);
				}
				sb.Append('}');
				return;
			}
			if (v is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object x in (IEnumerable)v) { if (!first) sb.Append(','); first = false; Write(sb, x); }
				sb.Append(']');
				return;
			}
			if (v is float || v is double || v is decimal) { sb.Append(((IFormattable)v).ToString("R", CultureInfo.InvariantCulture)); return; }
			if (v is IConvertible && v.GetType().IsPrimitive) { sb.Append(((IConvertible)v).ToString(CultureInfo.InvariantCulture)); return; }
			Write(sb, v.ToString());
		}
	}
}
