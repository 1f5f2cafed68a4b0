/*
 * W passes a message unchanged to Unity's warning log.
 */
namespace UnityLogger
{
	public static class Logger
	{
		public static void W(string message)
		{
			UnityEngine.Debug.LogWarning(message);
		}
	}
}
