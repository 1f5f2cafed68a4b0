// Stand-in for NGUI (Tasharen) NGUITools: helpers the project calls.
using UnityEngine;

public static class NGUITools
{
	// a new child GameObject of parent (local identity transform, parent's layer) holding a new T
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		string name = typeof(T).ToString();
		if (name.StartsWith("UI")) name = name.Substring(2);
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go.AddComponent<T>();
	}
}
