// 端末のアラートダイアログ。呼び出し側はボタン構成の種類だけを使う
public class AlertDialogScript
{
	public enum ButtonType
	{
		/// <summary>
		/// The enum's only value: an OK and a Cancel button.
		/// </summary>
		OKCancel,
	}
}
