/*
 * Serializes and deserializes objects with Json.NET, building its settings lazily on the first
 * call and reusing them afterwards. Writing uses the Color converter and writes enums as their
 * names. Reading uses three converters. The first turns untyped values into dictionaries, ints or
 * typed arrays. The second converts integer tokens. The third rebuilds Colors.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class JsonHelper
{
	private static JsonSerializerSettings deserializeSettings;

	/// <summary>
	/// Created on the first Serialize call and kept for every later call.
	/// </summary>
	private static JsonSerializer serializer = null;

	public static string Serialize(object o, bool prettyPrint = false)
	{
		if (serializer == null)
		{
			JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
			jsonSerializerSettings.Converters.Add(new JsonColrConverter());
			jsonSerializerSettings.Converters.Add(new StringEnumConverter());
			jsonSerializerSettings.NullValueHandling = NullValueHandling.Include;
			jsonSerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
			serializer = JsonSerializer.Create(jsonSerializerSettings);
		}
		StringWriter stringWriter = new StringWriter();
		JsonTextWriter jsonTextWriter = new JsonTextWriter(stringWriter);
		serializer.Serialize(jsonTextWriter, o);
		return stringWriter.ToString();
	}

	public static T Deserialize<T>(string json)
	{
		if (deserializeSettings == null)
		{
			deserializeSettings = new JsonSerializerSettings();
			deserializeSettings.Converters.Add(new DictionaryObjectConverter());
			deserializeSettings.Converters.Add(new JsonInt32Converter());
			deserializeSettings.Converters.Add(new JsonColrConverter());
			deserializeSettings.NullValueHandling = NullValueHandling.Include;
			deserializeSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
			// Keeps date-like strings as plain strings instead of turning them into DateTime
			// values.
			deserializeSettings.DateParseHandling = DateParseHandling.None;
		}
		return JsonConvert.DeserializeObject<T>(json, deserializeSettings);
	}
}
/// <summary>
/// Handles object-typed targets. JSON objects become Dictionary&lt;string, object&gt;, integers
/// become int, and arrays whose elements share one type become typed arrays.
/// </summary>
internal class DictionaryObjectConverter : Newtonsoft.Json.Converters.CustomCreationConverter<IDictionary<string, object>>
{
	public override IDictionary<string, object> Create(Type objectType)
	{
		return new Dictionary<string, object>();
	}

	public override bool CanConvert(Type objectType)
	{
		// Claiming plain object makes every untyped member pass through here, not only dictionary
		// members.
		return objectType == typeof(object) || base.CanConvert(objectType);
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		// Objects and nulls go to the base converter, which fills the Dictionary made by Create.
		if (reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.Null)
		{
			return base.ReadJson(reader, objectType, existingValue, serializer);
		}
		if (reader.TokenType == JsonToken.Integer)
		{
			// Convert.ToInt32 throws OverflowException for an integer outside the int range.
			return Convert.ToInt32(reader.Value);
		}
		// Strings, floats and booleans come back as plain values, and arrays come back as JArray.
		object obj = serializer.Deserialize(reader);
		if (obj.GetType() == typeof(JArray))
		{
			try
			{
				JArray jArray = (JArray)obj;
				JTokenType jTokenType = JTokenType.None;
				// An empty array becomes an empty object[].
				if (jArray.Count == 0)
				{
					obj = new object[0];
				}
				else
				{
					{
						foreach (JToken item in jArray)
						{
							// Tracks one shared element type, where Integer and Float mixed widen
							// to Float and any other mismatch resets it to None. For example, [1,
							// 2.5, 3] goes Integer, then Float, then stays Float and gives
							// float[]. ["a", 1] ends at None, so the result stays a JArray.
							if (jTokenType != JTokenType.None && jTokenType != item.Type)
							{
								if (item.Type == JTokenType.Float && jTokenType == JTokenType.Integer)
								{
									jTokenType = JTokenType.Float;
									continue;
								}
								if (item.Type == JTokenType.Integer && jTokenType == JTokenType.Float)
								{
									jTokenType = JTokenType.Float;
									continue;
								}
								jTokenType = JTokenType.None;
								break;
							}
							jTokenType = item.Type;
						}
						if (jTokenType != JTokenType.None)
						{
							// Element types other than these four, such as objects or nulls, leave
							// the JArray unchanged. If one of the conversions throws, the catch
							// keeps the JArray.
							switch (jTokenType)
							{
							case JTokenType.Integer:
								obj = jArray.ToObject<int[]>();
								break;
							case JTokenType.Boolean:
								obj = jArray.ToObject<bool[]>();
								break;
							case JTokenType.Float:
								obj = jArray.ToObject<float[]>();
								break;
							case JTokenType.String:
								obj = jArray.ToObject<string[]>();
								break;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
		return obj;
	}
}
