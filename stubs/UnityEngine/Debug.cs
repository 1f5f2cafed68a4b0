// Stand-in for Unity's UnityEngine.Debug (not the engine): log lines printed as "[log] ...", "[warning] ...", "[error] ...".
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static bool developerConsoleVisible { get; set; }

		public static void Log(object message) { HostLoop.Print("[log] " + message); }
		public static void LogWarning(object message) { HostLoop.Print("[warning] " + message); }
		public static void LogError(object message) { HostLoop.Print("[error] " + message); }
		public static void LogException(Exception exception) { LogError(exception); }
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
	}
}
