/*
 * Shows the time gap at a checkpoint as a coloured panel with a signed seconds-and-milliseconds
 * readout that tweens in, stays for displayTime, then tweens out. Setting timeDiff picks the
 * background, places the sign, fills the digit sprites through UIRaceTimeScript and restarts the
 * show sequence. Showing and hiding share one UITweener on objectBase: its finished callback is
 * switched from OnFinishedShow to OnFinishedHide, and the waitForHide coroutine holds the panel in
 * between. Awake must have cached the sprites before timeDiff is first set.
 */
using System.Collections;
using UnityEngine;


/// <summary>チェックポイント、数値表示</summary>
public class UICheckPointScript : MonoBehaviour
{
	/// <summary>
	/// Larger gaps are clamped, so the readout tops out at 99 seconds and 999 milliseconds.
	/// </summary>
	private const float MaxTimeDiff = 99.999f;

	[SerializeField] private GameObject objectBase;
	private UISprite spriteBg;

	[SerializeField] private GameObject objectNumber;
	private UISprite spriteSign;
	private float offsetSign;

	[SerializeField] private float rangeEven = 0.1f;

	[SerializeField] private float displayTime = 1f;
	[SerializeField] private float tweenDuration = 0.25f;

	private UISprite[] spritesSec = new UISprite[2];
	private UISprite[] spritesDN = new UISprite[3];


	/// <summary>タイム差の設定、及び表示開始</summary>
	public float timeDiff
	{
		set
		{
			SetBackgroundSprite(value);
			SetSignSprite(value);

			// Example: -2.5 gives absTime 2.5, so the seconds sprites get 2 and the three
			// millisecond sprites get placeDN 500.
			float absTime = Mathf.Clamp( Mathf.Abs(value), 0f, MaxTimeDiff);
			int intTime = (int)absTime;
			UIRaceTimeScript.SetNumberSprites(spritesSec, intTime);
			int placeDN = (int)((absTime - intTime) * 1000);
			UIRaceTimeScript.SetNumberSprites(spritesDN, placeDN);

			startDisplay();
		}
	}
	/// <summary>
	/// A negative gap means ahead. With rangeEven 0.1, -0.5 shows Adv, 0.5 shows Dis and 0.05 shows
	/// Even; exactly ±0.1 also counts as even.
	/// </summary>
	private void SetBackgroundSprite(float time)
	{
		if(time < -rangeEven)
		{
			spriteBg.spriteName = "CheckPoint_Adv";
		}
		else if(rangeEven < time)
		{
			spriteBg.spriteName = "CheckPoint_Dis";
		}
		else
		{
			spriteBg.spriteName = "CheckPoint_Even";
		}
	}
	private void SetSignSprite(float time)
	{
		UIRaceTimeScript.SetSignSprite(spriteSign, time);
		// Under ten seconds the tens digit is hidden and the sign moves beside the ones digit, at
		// the same offsetSign gap that Awake measured from the tens digit.
		if(Mathf.Abs(time) < 10f)
		{
			spritesSec[1].gameObject.SetActive(false);
			spriteSign.transform.localPosition = new Vector3(spritesSec[0].transform.localPosition.x + offsetSign, 0f, 0f);
		}
		else
		{
			spritesSec[1].gameObject.SetActive(true);
			spriteSign.transform.localPosition = new Vector3(spritesSec[1].transform.localPosition.x + offsetSign, 0f, 0f);
		}
	}

	/// <summary>
	/// 表示の開始
	/// </summary>
	private void startDisplay()
	{
		// Cancels a pending hide, so a new gap that arrives mid-display restarts the whole
		// sequence; this works because the coroutine is started by name.
		StopCoroutine("waitForHide");
		
		UITweener tween = objectBase.GetComponent<UITweener>();
		// If the last toggle reversed the tween to hide the panel, it is flipped back to forward
		// before replaying.
		if(tween.direction == AnimationOrTween.Direction.Reverse)
		{
			tween.Toggle();
		}
		
		tween.duration = tweenDuration;
		EventDelegate.Set(tween.onFinished, OnFinishedShow);
		tween.ResetToBeginning();
		tween.Play(true);
		
		objectBase.SetActive(true);
	}
	private void OnFinishedShow()
	{
		// UITweener.current is the tween whose finish fired this callback, so the coroutine
		// reverses that same tween.
		StartCoroutine("waitForHide", UITweener.current);
	}
	private IEnumerator waitForHide(UITweener tween)
	{
		yield return new WaitForSeconds(displayTime);
		// The callback is swapped before reversing, so the end of the reverse play deactivates the
		// panel instead of starting another hold.
		EventDelegate.Set(tween.onFinished, OnFinishedHide);
		tween.Toggle();
	}
	private void OnFinishedHide()
	{
		objectBase.SetActive(false);
	}

	//--------------------------------------------------------
	void Awake()
	{
		//背景オブジェクト作成
		spriteBg = objectBase.transform.FindChild("Background").GetComponent<UISprite>();

		//数字オブジェクト作成
		spriteSign = objectNumber.transform.FindChild("Sign").GetComponent<UISprite>();
		spritesSec[0] = objectNumber.transform.FindChild("Sec1").GetComponent<UISprite>();
		spritesSec[1] = objectNumber.transform.FindChild("Sec10").GetComponent<UISprite>();
		spritesDN[0] = objectNumber.transform.FindChild("DN000").GetComponent<UISprite>();
		spritesDN[1] = objectNumber.transform.FindChild("DN00").GetComponent<UISprite>();
		spritesDN[2] = objectNumber.transform.FindChild("DN0").GetComponent<UISprite>();

		//全体を使用しない
		offsetSign = spriteSign.transform.localPosition.x - spritesSec[1].transform.localPosition.x;
		// The panel stays hidden until the first gap is set.
		objectBase.SetActive(false);
	}
}
