// Stand-in for LitJson (the studio's fork of the LitJson library): JsonData, JsonType and JsonMapper as src uses them,
// parsing and writing through System.Text.Json. As in the fork, (float) accepts whole numbers and decimals.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace LitJson
{
	public enum JsonType
	{
		None,
		Object,
		Array,
		String,
		Int,
		Long,
		Double,
		Boolean
	}

	public class JsonData : IEnumerable, IEquatable<JsonData>
	{
		JsonType _type;
		OrderedDictionary<string, JsonData> _object;
		List<JsonData> _array;
		string _string;
		long _long;
		double _double;
		bool _boolean;

		public JsonData() { }
		public JsonData(bool boolean) { _type = JsonType.Boolean; _boolean = boolean; }
		public JsonData(int number) { _type = JsonType.Int; _long = number; }
		public JsonData(long number) { _type = JsonType.Long; _long = number; }
		public JsonData(double number) { _type = JsonType.Double; _double = number; }
		public JsonData(string str) { _type = JsonType.String; _string = str; }

		public bool IsArray { get { return _type == JsonType.Array; } }
		public bool IsBoolean { get { return _type == JsonType.Boolean; } }
		public bool IsObject { get { return _type == JsonType.Object; } }
		public bool IsString { get { return _type == JsonType.String; } }

		public int Count
		{
			get
			{
				if (_type == JsonType.Array)
					return _array.Count;
				if (_type == JsonType.Object)
					return _object.Count;
				throw new InvalidOperationException("Instance of JsonData is not a collection");
			}
		}

		public ICollection<string> Keys { get { return AsObject().Keys; } }

		public bool ContainsKey(string key) { return _type == JsonType.Object && _object.ContainsKey(key); }

		OrderedDictionary<string, JsonData> AsObject()
		{
			if (_type == JsonType.None)
			{
				_type = JsonType.Object;
				_object = new OrderedDictionary<string, JsonData>();
			}
			if (_type != JsonType.Object)
				throw new InvalidOperationException("Instance of JsonData is not a dictionary");
			return _object;
		}

		List<JsonData> AsArray()
		{
			if (_type == JsonType.None)
			{
				_type = JsonType.Array;
				_array = new List<JsonData>();
			}
			if (_type != JsonType.Array)
				throw new InvalidOperationException("Instance of JsonData is not a list");
			return _array;
		}

		public JsonData this[string prop_name]
		{
			get { return AsObject()[prop_name]; }
			set { AsObject()[prop_name] = value; }
		}

		// An element of an array, or the value at that place of an object.
		public JsonData this[int index]
		{
			get { return _type == JsonType.Object ? _object.GetAt(index).Value : AsArray()[index]; }
			set
			{
				if (_type == JsonType.Object)
					_object.SetAt(index, value);
				else
					AsArray()[index] = value;
			}
		}

		public int Add(object value)
		{
			List<JsonData> array = AsArray();
			array.Add(value as JsonData ?? Wrap(value));
			return array.Count - 1;
		}

		static JsonData Wrap(object value)
		{
			switch (value)
			{
				case null: return null;
				case bool b: return new JsonData(b);
				case int i: return new JsonData(i);
				case long l: return new JsonData(l);
				case float f: return new JsonData((double)f);
				case double d: return new JsonData(d);
				case string s: return new JsonData(s);
				default: throw new ArgumentException("Unable to wrap " + value.GetType() + " with JsonData");
			}
		}

		public void SetJsonType(JsonType type)
		{
			if (_type == type)
				return;
			_type = type;
			_object = type == JsonType.Object ? new OrderedDictionary<string, JsonData>() : null;
			_array = type == JsonType.Array ? new List<JsonData>() : null;
			_string = type == JsonType.String ? "" : null;
			_long = 0;
			_double = 0;
			_boolean = false;
		}

		public static explicit operator bool(JsonData data)
		{
			if (data._type != JsonType.Boolean)
				throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
			return data._boolean;
		}

		public static explicit operator int(JsonData data)
		{
			if (data._type != JsonType.Int && data._type != JsonType.Long)
				throw new InvalidCastException("Instance of JsonData doesn't hold an int");
			return (int)data._long;
		}

		public static explicit operator float(JsonData data)
		{
			switch (data._type)
			{
				case JsonType.Int:
				case JsonType.Long:
					return data._long;
				case JsonType.Double:
					return (float)data._double;
				default:
					throw new InvalidCastException("Instance of JsonData doesn't hold a number");
			}
		}

		public static explicit operator string(JsonData data)
		{
			if (data._type != JsonType.String)
				throw new InvalidCastException("Instance of JsonData doesn't hold a string");
			return data._string;
		}

		public IEnumerator GetEnumerator()
		{
			if (_type == JsonType.Object)
				return _object.GetEnumerator();
			return AsArray().GetEnumerator();
		}

		public bool Equals(JsonData other)
		{
			if (other == null || other._type != _type)
				return false;
			switch (_type)
			{
				case JsonType.None: return true;
				case JsonType.String: return _string == other._string;
				case JsonType.Int:
				case JsonType.Long: return _long == other._long;
				case JsonType.Double: return _double == other._double;
				case JsonType.Boolean: return _boolean == other._boolean;
				default: return ReferenceEquals(this, other);
			}
		}

		public override bool Equals(object obj) { return Equals(obj as JsonData); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public string ToJson() { return ToJson(false, false); }

		public string ToJson(bool prettyPrint, bool escapeUnicode)
		{
			JsonWriterOptions options = new JsonWriterOptions
			{
				Indented = prettyPrint,
				Encoder = escapeUnicode ? JavaScriptEncoder.Default : JavaScriptEncoder.UnsafeRelaxedJsonEscaping
			};
			using MemoryStream stream = new MemoryStream();
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
				Write(writer);
			return System.Text.Encoding.UTF8.GetString(stream.ToArray());
		}

		void Write(Utf8JsonWriter writer)
		{
			switch (_type)
			{
				case JsonType.Object:
					writer.WriteStartObject();
					foreach (KeyValuePair<string, JsonData> pair in _object)
					{
						writer.WritePropertyName(pair.Key);
						WriteValue(writer, pair.Value);
					}
					writer.WriteEndObject();
					break;
				case JsonType.Array:
					writer.WriteStartArray();
					foreach (JsonData item in _array)
						WriteValue(writer, item);
					writer.WriteEndArray();
					break;
				case JsonType.String: writer.WriteStringValue(_string); break;
				case JsonType.Int:
				case JsonType.Long: writer.WriteNumberValue(_long); break;
				case JsonType.Double: writer.WriteNumberValue(_double); break;
				case JsonType.Boolean: writer.WriteBooleanValue(_boolean); break;
				default: writer.WriteNullValue(); break;
			}
		}

		static void WriteValue(Utf8JsonWriter writer, JsonData value)
		{
			if (value == null)
				writer.WriteNullValue();
			else
				value.Write(writer);
		}

		public override string ToString()
		{
			switch (_type)
			{
				case JsonType.Object: return "JsonData object";
				case JsonType.Array: return "JsonData array";
				case JsonType.String: return _string;
				case JsonType.Int:
				case JsonType.Long: return _long.ToString();
				case JsonType.Double: return _double.ToString();
				case JsonType.Boolean: return _boolean.ToString();
				default: return "Uninitialized JsonData";
			}
		}

		internal static JsonData FromElement(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JsonData obj = new JsonData();
					obj.SetJsonType(JsonType.Object);
					foreach (JsonProperty p in element.EnumerateObject())
						obj._object[p.Name] = FromElement(p.Value);
					return obj;
				case JsonValueKind.Array:
					JsonData arr = new JsonData();
					arr.SetJsonType(JsonType.Array);
					foreach (JsonElement e in element.EnumerateArray())
						arr._array.Add(FromElement(e));
					return arr;
				case JsonValueKind.String: return new JsonData(element.GetString());
				case JsonValueKind.Number:
					if (element.TryGetInt32(out int i))
						return new JsonData(i);
					if (element.TryGetInt64(out long l))
						return new JsonData(l);
					return new JsonData(element.GetDouble());
				case JsonValueKind.True: return new JsonData(true);
				case JsonValueKind.False: return new JsonData(false);
				default: return null;
			}
		}
	}

	public static class JsonMapper
	{
		// Reads JSON text (comments and trailing commas allowed) into JsonData.
		public static JsonData ToObject(string json)
		{
			JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			using JsonDocument doc = JsonDocument.Parse(json, options);
			return JsonData.FromElement(doc.RootElement);
		}
	}
}
