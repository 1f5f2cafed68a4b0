// Stand-in for Unity's UnityEngine.Caching and CrashReport (not the engine): a record of what WWW.LoadFromCacheOrDownload
// fetched (url, version, size), kept across runs in cache.json under Application.temporaryCachePath (read again when that
// folder changes); the bundle itself is read from its URL each time. No native crashes are ever recorded.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Caching
	{
		internal static Dictionary<string, long> index;	// dropped by HostLoop.Reset: a new program run reads the file again
		static string loadedFrom;
		static string file { get { return Path.Combine(Application.temporaryCachePath, "cache.json"); } }

		static Dictionary<string, long> cached
		{
			get
			{
				if (index == null || loadedFrom != file) {
					loadedFrom = file;
					index = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, long>>(File.ReadAllText(file)) : new Dictionary<string, long>();
				}
				return index;
			}
		}

		static void Save()
		{
			Directory.CreateDirectory(Application.temporaryCachePath);
			File.WriteAllText(file, JsonConvert.SerializeObject(cached, Formatting.Indented));
		}

		public static bool enabled { get { return true; } }
		public static bool ready { get { return true; } }
		public static long maximumAvailableDiskSpace { get; set; } = 4294967296L;
		public static int expirationDelay { get; set; } = 12960000;
		public static long spaceOccupied { get { return cached.Values.Sum(); } }
		public static long spaceFree { get { return maximumAvailableDiskSpace - spaceOccupied; } }

		// keyed by the URL without its query, like the bundle's file
		static string Key(string url, int version) { return url.Split('?')[0] + "#" + version; }
		public static bool IsVersionCached(string url, int version) { return cached.ContainsKey(Key(url, version)); }
		public static bool MarkAsUsed(string url, int version) { return IsVersionCached(url, version); }
		public static bool CleanCache() { cached.Clear(); Save(); return true; }
		internal static void Store(string url, int version, long size) { cached[Key(url, version)] = size; Save(); }
	}

	public sealed class CrashReport
	{
		public static CrashReport[] reports { get { return new CrashReport[0]; } }
		public string text { get; private set; }
		public static void RemoveAll() { }
	}
}
