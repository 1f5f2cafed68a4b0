// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (not the engine): the load happens at the end of the frame (HostLoop).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { HostLoop.pendingScene = sceneName; }
	}
}
