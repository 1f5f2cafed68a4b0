/*
 * Passes object serialization and typed deserialization straight through to JsonHelper.
 */
namespace JalvoDex
{
	public static class JsonSerializer
	{
		public static string Serialize(object o)
		{
			return JsonHelper.Serialize(o, false);
		}

		public static T Deserialize<T>(string json)
		{
			return JsonHelper.Deserialize<T>(json);
		}
	}
}
