/*
 * Fills the font name list of a shared dynamic Font and hands that Font to a UIFont on this
 * object. iPhone gets a fixed list. Other platforms use the comma-separated names from
 * GARRIREXRacing.instance.fontName, with Roboto placed first on Android.
 */
using UnityEngine;

public class DynamicFontScript : MonoBehaviour
{
	[SerializeField]
	private Font baseFont;

	private const string defaultAndroidFontName = "Roboto";

	// Use this for initialization
	void Start()
	{
		string fontName = GARRIREXRacing.instance.fontName;
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			baseFont.fontNames = new string[]{ "Arial", "Hiragino Sans" };
			assignFont();
		}
		else if(!string.IsNullOrEmpty(fontName))
		{
			string[] split = fontName.Split(',');
			createDynamicFont(split);
			assignFont();
		}
	}

	private void createDynamicFont(string[] fontnames)
	{
		// For example, "A,B" on Android gives {Roboto, A, B}; the one extra slot is reserved for
		// Roboto.
		int len = fontnames.Length;

		// AndroidはRobotoをデフォルトで入れておく
		string[] fonts = new string[len+1];
		int count = 0;
		if(Application.platform == RuntimePlatform.Android)
			fonts[count++] = defaultAndroidFontName;

		foreach(string f in fontnames)
		{
			fonts[count++] = f;
		}

		baseFont.fontNames = fonts;
	}

	private void assignFont()
	{
		UIFont targetFont = this.gameObject.GetComponent<UIFont>();
		if(targetFont != null)
		{
			targetFont.dynamicFont = baseFont;
		}
	}
}
