/*
 * Shows the sprite object and, when it has a UISprite, sets the sprite name chosen by the
 * countdown value.
 */
using UnityEngine;

/// <summary>
/// スタートのカウントダウン (3, 2, 1, GO) の表示.
/// </summary>
public class UIStartPanelScript : MonoBehaviour
{
	[SerializeField]
	private GameObject objectSprite;
	[SerializeField]
	private string[] spriteNames;	// RaceUIScript.StartCountDown の順

	public void displaySprite(RaceUIScript.StartCountDown sprite)
	{
		objectSprite.SetActive(true);
		UISprite uiSprite = objectSprite.GetComponent<UISprite>();
		if (uiSprite != null) {
			// spriteNames needs an entry for every StartCountDown value, or this index throws.
			uiSprite.spriteName = spriteNames[(int)sprite];
			uiSprite.MakePixelPerfect();
		}
	}
}
