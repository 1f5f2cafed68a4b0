/*
 * Converts Unity Color values to and from JSON through a plain class with four public float
 * fields, so Json.NET writes and reads a color as an object with r, g, b and a. WriteJson copies
 * the color into that class before serializing it, and ReadJson deserializes that class and builds
 * a new Color from it.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class JsonColrConverter : JsonConverter
{
	public class ColorInternal
	{
		public float r;

		public float g;

		public float b;

		public float a;

		public ColorInternal()
		{
		}

		public ColorInternal(Color c)
		{
			r = c.r;
			g = c.g;
			b = c.b;
			a = c.a;
		}
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		Color c = (Color)value;
		ColorInternal value2 = new ColorInternal(c);
		serializer.Serialize(writer, value2);
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		ColorInternal colorInternal = serializer.Deserialize<ColorInternal>(reader);
		Color result = new Color(colorInternal.r, colorInternal.g, colorInternal.b, colorInternal.a);
		return result;
	}

	public override bool CanConvert(Type objectType)
	{
		// Only the exact Color type matches, so a nullable Color is not handled here.
		return objectType == typeof(Color);
	}
}
