/*
 * Writes a message to the Unity console; the channel argument is accepted but not used.
 */
using UnityEngine;

public static class GarrirexLog
{
	public static void Log(LogChannel channel, string message)
	{
		Debug.Log(message);
	}
}
