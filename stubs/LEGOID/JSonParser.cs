// Stand-in for the LEGO ID SDK's JSON helper (JSonParser, JsonNode, JsonObject, JsonValue): JSON text parsed into a tree
// of objects and values through System.Text.Json. Anything but an object (arrays too) is a value kept as its text.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public static class JSonParser
{
	public static JsonNode Parse(string json)
	{
		using (JsonDocument document = JsonDocument.Parse(json))
			return JsonNode.From(document.RootElement);
	}
}

public abstract class JsonNode
{
	// The child under that key (objects only), else null.
	public virtual JsonNode this[string key] { get { return null; } }

	// Writes the node to the log as JSON text.
	public virtual void Print()
	{
		Debug.Log(ToString());
	}

	internal static JsonNode From(JsonElement element)
	{
		if (element.ValueKind != JsonValueKind.Object)
			return new JsonValue(element);
		JsonObject node = new JsonObject();
		foreach (JsonProperty property in element.EnumerateObject())
			node._children[property.Name] = From(property.Value);
		return node;
	}
}

public class JsonObject : JsonNode
{
	internal readonly Dictionary<string, JsonNode> _children = new Dictionary<string, JsonNode>();

	public override JsonNode this[string key]
	{
		get
		{
			JsonNode child;
			_children.TryGetValue(key, out child);
			return child;
		}
	}

	public override string ToString()
	{
		return "{" + string.Join(",", _children.Select(c => JsonSerializer.Serialize(c.Key) + ":" + c.Value)) + "}";
	}
}

public class JsonValue : JsonNode
{
	readonly string _raw;	// a string's own text, else the JSON text
	readonly string _json;

	internal JsonValue(JsonElement element)
	{
		_json = element.GetRawText();
		_raw = element.ValueKind == JsonValueKind.String ? element.GetString() : _json;
	}

	public string GetRaw()
	{
		return _raw;
	}

	// False when the value is not a boolean.
	public bool GetAsBool(out bool value)
	{
		return bool.TryParse(_raw, out value);
	}

	public override string ToString()
	{
		return _json;
	}
}
