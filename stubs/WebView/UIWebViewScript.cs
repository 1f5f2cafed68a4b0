// Stand-in for the native web-view plug-in's UIWebViewScript (not the plug-in): there is no browser; each load and
// each JavaScript call is printed, a load finishes at once, and the page's messages come from the host's `page` command.
using UnityEngine;

public class UIWebViewScript : MonoBehaviour
{
	public enum WebViewState { None, Finished }

	static UIWebViewScript instance;
	public static UIWebViewScript Instance {
		get {
			if (instance == null) {
				var go = new GameObject("UIWebView");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<UIWebViewScript>();
			}
			return instance;
		}
	}

	public WebViewState State { get; private set; }
	public bool IsLoading { get { return false; } }
	public bool IsVisible { get; private set; }

	public void LoadURL(string url) {
		HostLoop.Print("[webview] load " + url);
		State = WebViewState.Finished;
	}

	public void LoadBlankHTML(bool clear) {
		HostLoop.Print("[webview] blank");
		State = WebViewState.Finished;
	}

	public void CallJavaScript(string script) {
		HostLoop.Print("[js] " + script);
	}

	public void SetVisibility(bool visible) {
		IsVisible = visible;
	}

	public void SetMargins(int left, int top, int right, int bottom) {
	}

	public void SetTransparent(bool transparent) {
	}

	public void SwitchHWAccelerated() {
	}
}
