/*
 * Shows a web page in the lower half of the screen. The user types a hex code, and its character
 * appears in a label and in the page.
 */
using UnityEngine;

public class cyrerenTest2 : MonoBehaviour {

	[SerializeField]
	private UILabel labelText;
	string stringToEdit = "00";

	// Use this for initialization
	void Start () {
		UIWebViewScript.Instance.LoadURL("https://assets.example/mojicode/test.html");
		UIWebViewScript.Instance.SetTransparent(true);
		UIWebViewScript.Instance.SetMargins(0,Screen.height/2,0,0);
	}

	//テキストエリア
	void OnGUI () {
		//テキストフィールド
		GUILayout.BeginHorizontal();
		GUILayout.Label("Unicode Character Code:");
		GUILayoutOption [] options = new GUILayoutOption[2];
		options [0] = GUILayout.MinHeight(48);
		options [1] = GUILayout.MinWidth(160);
		stringToEdit = GUILayout.TextField(stringToEdit, 16, options);
		//選択したunicode文字を出力
		if(GUILayout.Button("show", options)){
			try {
				// E.g. "41" parses to 65, shown as A and sent as String.fromCharCode(65). Bad hex,
				// or a value outside char range, is caught and ignored.
				int hex = System.Convert.ToInt32(stringToEdit, 16);
				char ch = System.Convert.ToChar(hex);
				labelText.text = ch.ToString();

				string saved = "setText(String.fromCharCode("+hex+"));";
				UIWebViewScript.Instance.CallJavaScript(saved);
			} catch(System.Exception) {
			}
		}
		GUILayout.EndHorizontal();
		
	}
}
