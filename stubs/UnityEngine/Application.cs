// Stand-in for Unity's UnityEngine.Application (not the engine): platform and language as settings, real folders, OpenURL/Quit printed, Quit ends the host.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

		static string persistent;

		// Settable by the host; else GARRIREX_DATA, else ~/.garrirex (created on first use, as Unity does).
		public static string persistentDataPath
		{
			get
			{
				string path = persistent ?? Environment.GetEnvironmentVariable("GARRIREX_DATA");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".garrirex");
				Directory.CreateDirectory(path);
				return path;
			}
			set { persistent = value; }
		}

		public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "Assets"); } }
		public static string streamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "StreamingAssets");
		public static string temporaryCachePath { get; set; } = Path.Combine(Path.GetTempPath(), "garrirex-cache");	// the host puts it under its save folder

		public static void OpenURL(string url) { HostLoop.Print("[openurl] " + url); }
		public static void Quit() { HostLoop.Print("[quit]"); if (HostLoop.quit != null) HostLoop.quit(); }

		// Nothing is rendered, so there is no screen to capture.
		public static void CaptureScreenshot(string filename, int superSize = 0) { }
	}
}
