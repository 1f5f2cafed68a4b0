// Stand-in for Input.Touches' IT_Gesture (not the real plug-in): the host has no touch screen, so no gesture event is raised.
public static class IT_Gesture
{
	public static event System.Action<UnityEngine.Vector2> onDoubleTapE;
}
