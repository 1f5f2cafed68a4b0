// Stand-in for NGUI (Tasharen) layout components: UIRoot, UIGrid, UISlider (values kept, nothing drawn).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	// NGUI's flexible (pixel-perfect) scaling: the screen height kept within minimum..maximum
	public int activeHeight { get { return Mathf.Clamp(Mathf.Max(2, Screen.height), minimumHeight, maximumHeight); } }
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 200f;
	public bool repositionNow = false;	// the caller places the rows itself; no layout is computed here
}

public class UISlider : MonoBehaviour
{
	public float value = 1f;
}
