/*
 * Draws a signed drift distance as digit sprites with two decimals, in metres or yards. Diff turns
 * the value into hundredths of the display unit with CalcDispNumberCentValue. setSignSprite then
 * sets the sign, shows or hides the tens digit and shifts the whole object, and setNumberSprite
 * fills the whole and fractional digits. Set isYard before Diff, because Diff reads it when
 * called.
 */
using UnityEngine;

/// <summary>
/// ドリフトの距離体感のうち数値部分
/// </summary>
public class UIDriftDiffNumberScript : MonoBehaviour
{
	public float Diff
	{
		set
		{
			int num = CalcDispNumberCentValue(value, isYard);

			setSignSprite(num);
			setNumberSprite(num);
		}
	}

	//単位切換
	private bool isYard_;
	public bool isYard
	{
		get { return isYard_; }
		set {
			isYard_ = value;
			// Finds the Unit child on every set, and MakePixelPerfect resizes it to the chosen
			// sprite's native size.
			var sprUnit = transform.FindChild("Unit").GetComponent<UISprite>();
			sprUnit.spriteName = value ? "numYd" : "numM";
			sprUnit.MakePixelPerfect();
		}
	}

	//================================================================
	private UISprite spriteSign;
	private float offsetSign;
	[SerializeField] private float offsetX;

	private UISprite[] spritesMeter = new UISprite[2];
	private UISprite[] spritesDN = new UISprite[2];


	private void setSignSprite(int num)
	{
		UIRaceTimeScript.SetSignSprite(spriteSign, (num >= 0));
		// 1000 hundredths is 10.00 units. Below that, the tens digit is hidden, the sign sits by
		// the ones digit and the object returns to x 0; otherwise the object moves to offsetX.
		if(Mathf.Abs(num) < 1000)
		{
			spritesMeter[1].gameObject.SetActive(false);
			spriteSign.transform.localPosition = new Vector3(spritesMeter[0].transform.localPosition.x + offsetSign, 0f, 0f);
			setPositionX(0f);	//左寄せ
		}
		else
		{
			spritesMeter[1].gameObject.SetActive(true);
			spriteSign.transform.localPosition = new Vector3(spritesMeter[1].transform.localPosition.x + offsetSign, 0f, 0f);
			setPositionX(offsetX);	//右寄せ
		}
	}
	private void setNumberSprite(int num)
	{
		// Clamping at 9999 hundredths caps the readout at 99.99; for example, 322 gives meter 3
		// and remainder 22, shown as 3.22.
		num = Mathf.Clamp(Mathf.Abs(num), 0, 9999);
		int meter = num / 100;
		UIRaceTimeScript.SetNumberSprites(spritesMeter, meter);
		int asterisk = num - meter * 100;
		UIRaceTimeScript.SetNumberSprites(spritesDN, asterisk);
	}
	private void setPositionX(float x)
	{
		var pos = transform.localPosition;
		pos.x = x;
		transform.localPosition = pos;
	}

	//================================================================

	/// <summary>ドリフト距離を表示単位の1/100単位の整数値に換算</summary>
	/// <returns>符号付きの1/100単位の値</returns>
	public static int CalcDispNumberCentValue(float distance, bool yard)
	{
		// The sign is taken from the input and the magnitude is rounded on its own, so 3.217 gives
		// 322 and -3.217 gives -322. When yard is true, RaceUIScript.MeterToYard converts the
		// distance first.
		bool isMinus = distance < (0.0f);
		float absNum = Mathf.Abs(yard ? RaceUIScript.MeterToYard(distance) : distance);
		int intNum = Mathf.RoundToInt(absNum * 100f);
		return isMinus ? (-intNum) : (intNum);
	}

	void Awake()
	{
		//数字オブジェクト作成
		spriteSign = transform.FindChild("Sign").GetComponent<UISprite>();
		// Diff must not be set before these children are cached.
		spritesDN[0] = transform.FindChild("DN00").GetComponent<UISprite>();
		spritesDN[1] = transform.FindChild("DN0").GetComponent<UISprite>();
		spritesMeter[0] = transform.FindChild("M1").GetComponent<UISprite>();
		spritesMeter[1] = transform.FindChild("M10").GetComponent<UISprite>();

		// signのオフセットを算出
		offsetSign = spriteSign.transform.localPosition.x - spritesMeter[1].transform.localPosition.x;
	}
}
