/*
 * Holds the ordered text-list keys that UITutorialMessageScript looks up by message number.
 */
using UnityEngine;

/// <summary>
/// UITutorialMessageScriptに使うメッセージリストを格納するスクリプト
/// </summary>
public class UITutorialMessageListScript : MonoBehaviour
{
	public string[] messageIDs;
}
