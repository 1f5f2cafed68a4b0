// Stand-in for Unity's UnityEngine.Caching and CrashReport (not the engine): an in-memory record of what
// WWW.LoadFromCacheOrDownload fetched (url, version, size); no native crashes are ever recorded.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Caching
	{
		static readonly Dictionary<string, long> cached = new Dictionary<string, long>();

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
		public static bool CleanCache() { cached.Clear(); return true; }
		internal static void Store(string url, int version, long size) { cached[Key(url, version)] = size; }
	}

	public sealed class CrashReport
	{
		public static CrashReport[] reports { get { return new CrashReport[0]; } }
		public string text { get; private set; }
		public static void RemoveAll() { }
	}
}
