/*
 * Shows one dialog at a time by storing its button set and callback and printing its text through
 * HostLoop. Update polls HostLoop for a click on any shown button. The first match closes the
 * dialog and then invokes the stored callback with that button. A later Show replaces a pending
 * dialog and its callback without calling it.
 */
using UnityEngine;
using System;

// エラー・確認・待ちのダイアログ。文言はテキストリストから引き、押されたボタンをコールバックに返す
public class ErrorDialogService : MonoBehaviour
{
	public enum ButtonResult { OK, Cancel, Retry }

	private ButtonResult[] buttons;		// 表示中のダイアログのボタン (null: 表示なし)
	private Action<ButtonResult> callback;

	public string GetText(string id)
	{
		return GARRIREXRacing.service.textList.GetText(id);
	}

	public void ShowErrorMessage(int messageId, Action<ButtonResult> callback)
	{
		// The message id serves both as the text-list key and as the printed dialog id.
		Show(messageId.ToString(), GetText(messageId.ToString()), callback, ButtonResult.OK, ButtonResult.Retry);
	}

	public void ShowErrorMessageOneButton(int messageId, Action callback, ButtonResult button)
	{
		// The pressed button is discarded; the callback only learns that the dialog closed.
		Show(messageId.ToString(), GetText(messageId.ToString()), btn => callback?.Invoke(), button);
	}

	public void ShowErrorMessage(string title, string message, Action callback)
	{
		Show(title, message, btn => callback?.Invoke(), ButtonResult.OK);
	}

	public void ShowErrorMessage(string title, string message, AlertDialogScript.ButtonType type, Action<ButtonResult> callback)
	{
		if (type == AlertDialogScript.ButtonType.OKCancel) {
			Show(title, message, callback, ButtonResult.OK, ButtonResult.Cancel);
		} else {
			Show(title, message, callback, ButtonResult.OK);
		}
	}

	// 処理待ちの表示。キャンセルだけ押せる
	public void ShowWaitMessage(int messageId, Action<ButtonResult> callback)
	{
		Show(messageId.ToString(), GetText(messageId.ToString()), callback, ButtonResult.Cancel);
	}

	public void CloseMessage()
	{
		buttons = null;
		callback = null;
	}

	private void Show(string id, string text, Action<ButtonResult> callback, params ButtonResult[] buttons)
	{
		this.buttons = buttons;
		this.callback = callback;
		HostLoop.Print("[dialog " + id + "] " + text + " (buttons: " + string.Join(", ", buttons) + ")");
	}

	void Update()
	{
		if (buttons == null) {
			return;
		}
		foreach (ButtonResult btn in buttons) {
			if (HostLoop.TakeClick(btn.ToString())) {
				// The callback is copied and the dialog closed before invoking it, so a callback
				// that opens a new dialog is not wiped by CloseMessage.
				Action<ButtonResult> cb = callback;
				CloseMessage();
				if (cb != null) {
					cb(btn);
				}
				// Returns after the first clicked button, so at most one callback fires per frame.
				return;
			}
		}
	}
}
