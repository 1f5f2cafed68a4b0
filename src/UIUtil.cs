// 読み込み中表示 (端末のインジケータ)。端末の無いここでは表示するものが無い
public static class UIUtil
{
	/// <summary>
	/// The body is empty, so repeated calls change no state.
	/// </summary>
	public static void StartLoadSpinner() {
	}
}
