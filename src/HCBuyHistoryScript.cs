/*
 * Hides the car garage and plays the main menu BGM when enabled.
 */
using UnityEngine;
using JalvoDex.Protocol;

public class HCBuyHistoryScript : htmlControllerBase
{
	private void OnEnable()
	{
		webController.displayCarGarage(false);
        webController.PlayBGM( WebController.BGM.MenuMain );
	}
}
