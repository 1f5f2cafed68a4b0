/*
 * Shows tutorial text on a MessageLabel child, either as given or looked up by index through the
 * key list on the same object. Awake clears the label and hides the object, and display then shows
 * or hides it.
 */
using UnityEngine;

/// <summary>
/// Tutorial中のMessageを表示するスクリプト
/// </summary>
public class UITutorialMessageScript : MonoBehaviour
{
	private UILabel labelMessage;
	private UITutorialMessageListScript messageList;
	//================================================================
	/// <summary>表示非表示を設定</summary>
	public bool display { set{ gameObject.SetActive(value); } }

	//================================================================
	/// <summary>Messageを文字列で設定</summary>
	public void SetMessage(string message)
	{
		labelMessage.text = message;
	}
	/// <summary>Messageを文字列のIDで設定</summary>
	public void SetMessage(int messageNo)
	{
		// An index at or past the list's end is ignored, and the current text stays.
		if(messageNo < messageList.messageIDs.Length)
		{
			labelMessage.text = GARRIREXRacing.service.textList.GetText(messageList.messageIDs[messageNo]);
		}
	}
	//================================================================

	void Awake()
	{
		labelMessage = transform.FindChild("MessageLabel").GetComponent<UILabel>();
		labelMessage.text = string.Empty;
		messageList = GetComponent<UITutorialMessageListScript>();
		gameObject.SetActive(false);
	}
}
