/*
 * Maps the web view's sound enums to SoundManager ids by using each enum value as an index into a
 * table. Because of this, table order must follow the declaration order of WebController.SE and
 * WebController.BGM.
 */
using UnityEngine;

public class WebSoundResourceScript : MonoBehaviour {
	private static readonly SoundManager.SoundID[] soundIdSE = {
		SoundManager.SoundID.SE_DECIDE,
		SoundManager.SoundID.SE_CANCEL,
		SoundManager.SoundID.SE_NEXT,
		SoundManager.SoundID.SE_CHECK,
		SoundManager.SoundID.SE_TOUCH,
		SoundManager.SoundID.SE_SELL,
		SoundManager.SoundID.SE_GARAGE_SET_ENGINE,
		SoundManager.SoundID.SE_GARAGE_SET_TRANSMIT,
		SoundManager.SoundID.SE_GARAGE_SET_TIRE,
		SoundManager.SoundID.SE_NITRO_ON_2D,
		SoundManager.SoundID.SE_GARAGE_SET_PARTS_ECU,
		SoundManager.SoundID.SE_GARAGE_SET_PARTS_FREE,
		SoundManager.SoundID.SE_MENU_OPEN,
		SoundManager.SoundID.SE_USE_ITEM,
		SoundManager.SoundID.SE_GARAGE_SET_TIRE,
		SoundManager.SoundID.SE_IGNITION_START_ENGINE,
		SoundManager.SoundID.SE_ITEM_GET_NORMAL,
		SoundManager.SoundID.SE_ITEM_GET_RARE,
		SoundManager.SoundID.SE_ITEM_GET_SPECIAL_RAREL,
		SoundManager.SoundID.SE_ITEM_GET,
		SoundManager.SoundID.SE_TRUCK_DELIVERY,
		SoundManager.SoundID.SE_SCROLL_MOVE_CLICK,
		SoundManager.SoundID.JNG_RESULT_ITEM_GET,
		SoundManager.SoundID.JNG_LEVELUP,
		SoundManager.SoundID.SE_INFORMATION,
	};

	private static readonly SoundManager.SoundID[] soundIdBGM = {
		SoundManager.SoundID.BGM_MENU01,
		SoundManager.SoundID.BGM_MENU02,
	};

	public SoundManager.SoundID GetSoundID(WebController.SE se) {
		int idx = (int)se;
		// Only the upper bound is checked, and a value past the table's end gives NONE; Decide is
		// 0 and maps to SE_DECIDE.
		return idx < WebSoundResourceScript.soundIdSE.Length ? WebSoundResourceScript.soundIdSE[idx] : SoundManager.SoundID.NONE;
	}

	public SoundManager.SoundID GetSoundID(WebController.BGM bgm) {
		int idx = (int)bgm;
		// MenuBattle is 1 and gives BGM_MENU02; PlayBGM handles None itself before calling this.
		return idx < WebSoundResourceScript.soundIdBGM.Length ? WebSoundResourceScript.soundIdBGM[idx] : SoundManager.SoundID.NONE;
	}
}
