/*
 * Shows the goal sprite and runs its tween. displaySprite makes the sprite visible and sets its
 * sprite name by indexing spriteNames with the RaceUIScript.Goal value. isTween reports whether
 * the tween controller is still running.
 */
using UnityEngine;

public class UIGoalPanelScript : MonoBehaviour {
	[SerializeField]
	private GameObject objectSprite;
	private UISprite uiSprite;
	[SerializeField]
	private UITweenerControlScript tweenController;

	// 表示切替
	bool displayFlag
	{
		set
		{
			objectSprite.SetActive(value);
		}
	}

	[SerializeField]
	private string[] spriteNames;
	private RaceUIScript.Goal spriteIndex;
	/// <summary>
	/// The last sprite set, so displaySprite skips the rename and pixel-perfect resize when the
	/// value has not changed.
	/// </summary>
	private RaceUIScript.Goal spriteIndexOld;
	private void SetupSprite()
	{
		if(uiSprite != null)
		{
			uiSprite.spriteName = spriteNames[(int)spriteIndex];
			uiSprite.MakePixelPerfect();
			spriteIndexOld = spriteIndex;
		}
	}

	// 表示時に使用する
	public void displaySprite(RaceUIScript.Goal sprite)
	{
		spriteIndex = sprite;
		displayFlag = true;
		if(spriteIndex != spriteIndexOld)
			SetupSprite();
	}

	public void StartTween()
	{
		tweenController.StartTween();
	}

	public bool isTween()
	{
		return !tweenController.isDone;
	}

	// Use this for initialization
	void Start () {
		SetupSprite();
	}

	// Awake is called before initializing.
	void Awake () {
		uiSprite = objectSprite.GetComponent<UISprite>();
		displayFlag = false;
	}
}
