using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// A JSON object built up field by field for an API request; ToString gives its JSON text.
/// </summary>
public class FGJsonObject
{
	JObject root = new JObject();

	/// <summary>
	/// Adds a field; a nested FGJsonObject becomes a nested object, arrays become JSON arrays.
	/// </summary>
	public void Add(string key, object value)
	{
		FGJsonObject nested = value as FGJsonObject;
		if(nested != null)
			root[key] = nested.root;
		else
			root[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
	}

	/// <summary>
	/// Serializes obj (with its JsonProperty names) and adds it under key.
	/// </summary>
	public void AddAndSerialize(string key, object obj)
	{
		root[key] = JToken.Parse(JsonConvert.SerializeObject(obj));
	}

	/// <summary>
	/// Serializes obj and merges its fields into this object.
	/// </summary>
	public void AppendAndSerialize(object obj)
	{
		root.Merge(JObject.Parse(JsonConvert.SerializeObject(obj)));
	}

	public override string ToString()
	{
		return root.ToString(Formatting.None);
	}
}
