// Stand-in for the MiniJSON library in its two forms: the static class MiniJSON (jsonDecode/jsonEncode,
// Hashtable/ArrayList/double) and MiniJSON.Json (Deserialize/Serialize, Dictionary/List/long/double).
// Parsing and writing hand on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

/// <summary>
/// JSON text to and from plain objects. jsonDecode gives Hashtable for objects, ArrayList for
/// arrays, string, double for every number, bool and null; text that is not JSON gives null.
/// Files that name MiniJSON in a using line take the nested Json class with <c>using static MiniJSON;</c>.
/// </summary>
public static class MiniJSON
{
	public static object jsonDecode(string pJson)
	{
		return Decode(pJson, false);
	}

	public static string jsonEncode(object pJson)
	{
		return Encode(pJson);
	}

	/// <summary>
	/// The second form: Deserialize gives Dictionary&lt;string, object&gt; for objects,
	/// List&lt;object&gt; for arrays, long for whole numbers and double for the others; text that is
	/// not JSON gives null.
	/// </summary>
	public static class Json
	{
		public static object Deserialize(string pJson)
		{
			return Decode(pJson, true);
		}

		public static string Serialize(object pObject)
		{
			return Encode(pObject);
		}
	}

	private static object Decode(string pJson, bool pGenericForm)
	{
		if (pJson == null)
			return null;
		try
		{
			using (JsonDocument document = JsonDocument.Parse(pJson))
			{
				return Convert(document.RootElement, pGenericForm);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	private static object Convert(JsonElement pElement, bool pGenericForm)
	{
		switch (pElement.ValueKind)
		{
			case JsonValueKind.Object:
				if (pGenericForm)
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in pElement.EnumerateObject())
						dictionary[property.Name] = Convert(property.Value, true);
					return dictionary;
				}
				Hashtable table = new Hashtable();
				foreach (JsonProperty property in pElement.EnumerateObject())
					table[property.Name] = Convert(property.Value, false);
				return table;
			case JsonValueKind.Array:
				if (pGenericForm)
				{
					List<object> list = new List<object>();
					foreach (JsonElement item in pElement.EnumerateArray())
						list.Add(Convert(item, true));
					return list;
				}
				ArrayList array = new ArrayList();
				foreach (JsonElement item in pElement.EnumerateArray())
					array.Add(Convert(item, false));
				return array;
			case JsonValueKind.String:
				return pElement.GetString();
			case JsonValueKind.Number:
				long whole;
				if (pGenericForm && pElement.TryGetInt64(out whole))
					return whole;
				return pElement.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	private static string Encode(object pObject)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				Write(writer, pObject);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	private static void Write(Utf8JsonWriter pWriter, object pValue)
	{
		if (pValue == null)
		{
			pWriter.WriteNullValue();
		}
		else if (pValue is string)
		{
			pWriter.WriteStringValue((string)pValue);
		}
		else if (pValue is bool)
		{
			pWriter.WriteBooleanValue((bool)pValue);
		}
		else if (pValue is IDictionary)
		{
			pWriter.WriteStartObject();
			foreach (DictionaryEntry entry in (IDictionary)pValue)
			{
				pWriter.WritePropertyName(entry.Key.ToString());
				Write(pWriter, entry.Value);
			}
			pWriter.WriteEndObject();
		}
		else if (pValue is IEnumerable)
		{
			pWriter.WriteStartArray();
			foreach (object item in (IEnumerable)pValue)
				Write(pWriter, item);
			pWriter.WriteEndArray();
		}
		else if (pValue is float || pValue is double || pValue is decimal)
		{
			pWriter.WriteNumberValue(System.Convert.ToDouble(pValue, CultureInfo.InvariantCulture));
		}
		else if (pValue is ulong)
		{
			pWriter.WriteNumberValue((ulong)pValue);
		}
		else if (pValue is sbyte || pValue is byte || pValue is short || pValue is ushort || pValue is int || pValue is uint || pValue is long)
		{
			pWriter.WriteNumberValue(System.Convert.ToInt64(pValue, CultureInfo.InvariantCulture));
		}
		else if (pValue is char || pValue is Enum)
		{
			pWriter.WriteStringValue(pValue.ToString());
		}
		else
		{
			pWriter.WriteStringValue(System.Convert.ToString(pValue, CultureInfo.InvariantCulture));
		}
	}
}
