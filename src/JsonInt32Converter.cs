/*
 * Acts only when reading. CanWrite is false, so Json.NET writes ints and longs itself. Integer
 * tokens bound for int or long are converted to the target type with Convert.ChangeType, and other
 * tokens go back to the serializer.
 */
using Newtonsoft.Json;
using System;

public class JsonInt32Converter : JsonConverter
{
	public override bool CanWrite
	{
		get
		{
			return false;
		}
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		throw new NotSupportedException();
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		if (reader.TokenType == JsonToken.Integer)
		{
			return Convert.ChangeType(reader.Value, objectType);
		}
		return serializer.Deserialize(reader);
	}

	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(int) || objectType == typeof(long) || objectType == typeof(int);
	}
}
