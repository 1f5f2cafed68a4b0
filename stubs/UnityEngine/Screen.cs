// Stand-in for Unity's UnityEngine.Screen (not the engine): a 1280x720 screen whose size SetResolution changes (printed).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; } = true;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
			HostLoop.Print("[screen] " + width + "x" + height);
		}
	}
}
