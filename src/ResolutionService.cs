/*
 * Awake records the start size once, and ratio scales from it: 0.5 on 1920×1080 gives 960×540.
 */
using UnityEngine;

// 描画解像度を起動時の画面サイズの ratio 倍にする
public class ResolutionService : MonoBehaviour
{
	private int width, height;

	void Awake()
	{
		width = Screen.width;
		height = Screen.height;
	}

	public float ratio {
		set { Screen.SetResolution((int)(width * value), (int)(height * value), Screen.fullScreen); }
	}
}
