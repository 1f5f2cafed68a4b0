// Stand-in for CRIWARE's CriWare class (not the real SDK): there is no CRI library object, so managerObject is null.
public static class CriWare
{
	public static UnityEngine.GameObject managerObject { get { return null; } }
}
