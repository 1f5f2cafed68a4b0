/*
 * Holds cubemap capture settings as static fields shared by every instance.
 */
using UnityEngine;

public class CubemapSave : MonoBehaviour {
	public static string ImageFolder;
	public static int cubesize = 256;
	public static bool ShowMirrorBall;
	public static bool shot;
}
