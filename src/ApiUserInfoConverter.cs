using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// Reads and writes ApiUserInfo under its JsonProperty names. Being the class's own converter, it
/// fills and writes the members one by one: handing the whole object to the serializer would
/// come back here.
/// </summary>
public class ApiUserInfoConverter : JsonConverter
{
	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(ApiUserInfo);
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		if (reader.TokenType == JsonToken.Null)
			return null;
		object item = Activator.CreateInstance(objectType);
		serializer.Populate(reader, item);
		return item;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		JsonObjectContract contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(value.GetType());
		writer.WriteStartObject();
		foreach (JsonProperty property in contract.Properties)
		{
			if (property.Ignored || !property.Readable)
				continue;
			writer.WritePropertyName(property.PropertyName);
			serializer.Serialize(writer, property.ValueProvider.GetValue(value));
		}
		writer.WriteEndObject();
	}
}
