/*
 * Fills a child label with the text found by messageID; Awake hides the object, so the lookup in
 * Start waits until something activates it.
 */
using UnityEngine;

/// <summary>
/// メッセージIDからメッセージを取得するスクリプト.
/// </summary>
public class UIMessageIDLabelScript : MonoBehaviour
{
	/// <summary> メッセージID </summary>
	public string	messageID	= null;
	
	/// <summary> ラベル（子のオブジェクト） </summary>
	private UILabel	uiLabel		= null;
	
	
	private void Start()
	{
		// メッセージの取得
		if (this.messageID != null && this.messageID.Length > 0) {
		    this.uiLabel.text = GARRIREXRacing.service.textList.GetText(this.messageID);
		}

	}
	
	private void Awake()
	{
		uiLabel = GetComponentInChildren<UILabel>();
		
		base.gameObject.SetActive(false);
	}
}
