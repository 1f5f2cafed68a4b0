// Stand-in for Unity's UnityEngine.Input (not the engine): headless, so no key or mouse button is ever down.
namespace UnityEngine
{
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return false; }
	}
}
