using System;
using Newtonsoft.Json;

/// <summary>
/// Reads and writes a GameMeterData as one number in user meters, as the tables give sizes.
/// </summary>
public class GameMeterDataConverter : JsonConverter
{
	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(GameMeterData);
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		GameMeterData meter = new GameMeterData();
		meter.MeterUser = Convert.ToSingle(reader.Value);
		return meter;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		writer.WriteValue(((GameMeterData)value).MeterUser);
	}
}
