// Stand-in for NGUI (Tasharen) widgets: UIRect, UIWidget, UISprite, UILabel, UITexture, UIPanel, UIAtlas, UIFont.
// Nothing is drawn; each widget keeps the values set on it so what a job shows can be read back.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIWidget : UIRect
{
	// NGUI: the camera that draws this widget's layer
	public Camera anchorCamera
	{
		get
		{
			int mask = 1 << gameObject.layer;
			foreach (Camera cam in Camera.allCameras)
			{
				if ((cam.cullingMask & mask) != 0) return cam;
			}
			return null;
		}
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;

	// NGUI sizes the widget to the sprite's pixels; there is no atlas art here, so the size stays as it is
	public void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : UIRect
{
}

public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
}

public class UIFont : MonoBehaviour
{
	public Font dynamicFont;
}
