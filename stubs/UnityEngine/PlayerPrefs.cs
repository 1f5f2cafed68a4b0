// Stand-in for Unity's UnityEngine.PlayerPrefs (not the engine): a key/value store kept in PlayerPrefs.json under persistentDataPath
// (read again when that folder changes; written by Save and at each change, as Unity writes them at quit, which the host has no hook for).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> prefs;	// dropped by HostLoop.Reset: a new program run reads the file again
		static string loadedFrom;
		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> all
		{
			get
			{
				if (prefs == null || loadedFrom != file) {
					loadedFrom = file;
					prefs = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : null;
					prefs = prefs ?? new Dictionary<string, object>();
				}
				return prefs;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return all.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return all.TryGetValue(key, out var v) && v is double d ? (float)d : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return all.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { all[key] = (long)value; Save(); }
		public static void SetFloat(string key, float value) { all[key] = (double)value; Save(); }
		public static void SetString(string key, string value) { all[key] = value; Save(); }
		public static bool HasKey(string key) { return all.ContainsKey(key); }
		public static void DeleteKey(string key) { if (all.Remove(key)) Save(); }
		public static void DeleteAll() { all.Clear(); Save(); }
		public static void Save() { File.WriteAllText(file, JsonConvert.SerializeObject(all, Formatting.Indented)); }
	}
}
