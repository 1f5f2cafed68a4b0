/*
 * Instance creates the manager on first use and keeps it across scene loads. Handlers are
 * multicast delegates keyed by event ID, and sendForm parses the JSON once for all of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Web ページからのイベント (sendForm) を登録されたハンドラへ配る。1 つの ID に複数のハンドラを持てる
public class UIManagerScript : MonoBehaviour
{
	static UIManagerScript instance;
	public static UIManagerScript Instance {
		get {
			if (instance == null) {
				var go = new GameObject("UIManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<UIManagerScript>();
			}
			return instance;
		}
	}

	// Web View のエラー (エラーコード)
	public event Action<int> ErrorHandler;

	readonly Dictionary<string, Action<IDictionary<string, object>>> handlers = new Dictionary<string, Action<IDictionary<string, object>>>();

	public void AddEventHandler(string id, Action<IDictionary<string, object>> handler) {
		Action<IDictionary<string, object>> h;
		handlers.TryGetValue(id, out h);
		// A new ID gives h as null, and null + handler is just handler.
		handlers[id] = h + handler;
	}

	public void RemoveEventHandler(string id, Action<IDictionary<string, object>> handler) {
		Action<IDictionary<string, object>> h;
		// Removing the last handler leaves a null entry, which sendForm treats the same as no
		// handler.
		if (handlers.TryGetValue(id, out h)) handlers[id] = h - handler;
	}

	// ページからのメッセージ: イベントID と引数 (JSON オブジェクト)
	public void sendForm(string eventId, string json) {
		Action<IDictionary<string, object>> h;
		if (!handlers.TryGetValue(eventId, out h) || h == null) {
			Debug.Log("no handler for " + eventId);
			return;
		}
		// Unity と同じく、メッセージ処理の例外はログに出してゲームを続ける
		try {
			// Empty or null json reaches the handlers as null. If one handler throws, the handlers
			// after it in the chain are skipped.
			h(string.IsNullOrEmpty(json) ? null : JsonHelper.Deserialize<IDictionary<string, object>>(json));
		} catch (Exception e) {
			Debug.LogException(e);
		}
	}

}
