using UnityEngine;

/// <summary>
/// カウントタイム制御クラス
/// </summary>
public class UIRaceTimeScript : MonoBehaviour
{
	/// <summary>
	/// Maximum time. – 9分59秒999
	/// </summary>
	private const float MaxTime = ( 9 * 60) + 59.999f ;		// 9分59秒999
	
	[SerializeField]
	private GameObject 	objectNumber 	= null;
	
	private UISprite	spriteMin1;		//  ２桁以上必要な場合はListにしてください
	private UISprite[]	spritesSec 		= new UISprite[2];
	private UISprite[]	spritesDN		= new UISprite[3];

	[SerializeField]
	private GameObject	objectBase		= null;
	
	/// <summary>
	/// カウントする時間です。 – 単位:秒
	/// （0～9分59秒999） – [0.0f～MaxTime(float)]
	/// </summary>
	public float time
	{
		set {
			// 単位(秒)
			float display	= Mathf.Clamp(value, 0, MaxTime);
        
	        // 分を表示
			int d 		= (int)(display * (1.0f / 60.0f));
			// Only one minute digit exists, and MaxTime of 9:59.999 keeps d between 0 and 9.
			SetNumberSprite(this.spriteMin1, d);
			
			// 秒を表示(0～59秒)
			display		= display - (d * 60);
			int s 		= (int)display;
        	SetNumberSprites(this.spritesSec, s);
		
			// 10進数表示(0.000f～0.999f)
			int dn		= (int)((display - s) * 1000);
        	SetNumberSprites(this.spritesDN, dn);
		}
	}
	
	/// <summary>
	/// 表示/非表示 – 切り替え
	/// </summary>
	public bool display
	{
		set
		{
			if (objectBase != null)
			{
				// カウントの表示を切り替え
				objectBase.SetActive(value);
			}
		}
		get
		{
			if (objectBase != null)
			{
			    return objectBase.activeInHierarchy;
			}
			return false;
		}
	}
	
	/// <summary>
	/// 2～3桁の数値を表示(10の位以下切り捨て)
	/// </summary>
	/// <param name="sprites">数値表示する順番に並んでいるリスト</param>
	/// <param name="number">0～999の数値（2～3桁）</param>
	public static void SetNumberSprites(UISprite[] sprites, int number)
	{
		int temp = number;
		
		// Digits are written lowest first, so sprites[0] gets the ones digit. Digits beyond the
		// array are dropped. Example: 250 into three sprites gives 0, 5, 2, and 7 into two gives
		// 7, 0.
		foreach (UISprite sprite in sprites)
		{
			int u	= temp / 10;				// 繰り上がり分
			int s	= temp - (u * 10);			// sprite表示用
			
			SetNumberSprite(sprite, s);
			temp	= u;
			
		}
	}
	
	/// <summary>
	/// ± の記号を設定(0は＋扱い)
	/// </summary>
	/// <param name="sprite">対象のスプライト</param>
	/// <param name="number">値 0以上は＋ 0未満は−</param>
	public static void SetSignSprite(UISprite sprite, float number)
	{
		SetSignSprite(sprite, (number >= 0.0f));
	}
	
	/// <summary>
	/// ± の記号を設定
	/// </summary>
	/// <param name="sprite">対象のスプライト</param>
	/// <param name="plus">値 trueは＋ falseは−</param>
	public static void SetSignSprite(UISprite sprite, bool plus)
	{
		sprite.spriteName = plus ? "numPlus" : "numMinus";
		sprite.MakePixelPerfect();
	}

	/// <summary>
	/// １桁の数値を表示
	/// </summary>
	/// <param name="sprite">対象のスプライト.</param>
	/// <param name="num">0～9の数値（1桁）.</param>
	public static void  SetNumberSprite(UISprite sprite, int num)
	{
		// Expects sprites named num0 to num9. MakePixelPerfect resizes the sprite for each glyph.
		sprite.spriteName  = "num" + num.ToString();
		sprite.MakePixelPerfect();
	}

	private void	Awake()
	{
		this.spriteMin1 	= objectNumber.transform.FindChild("Min1").GetComponent<UISprite>();
		
		// Index 0 is the lowest digit, matching SetNumberSprites. The same holds for spritesDN,
		// where DN000 is the millisecond ones digit.
		this.spritesSec[0] 	= objectNumber.transform.FindChild("Sec1" ).GetComponent<UISprite>();		
		this.spritesSec[1]	= objectNumber.transform.FindChild("Sec10").GetComponent<UISprite>();		
		
		this.spritesDN[0]	= objectNumber.transform.FindChild("DN000").GetComponent<UISprite>();
		this.spritesDN[1]	= objectNumber.transform.FindChild("DN00").GetComponent<UISprite>();
		this.spritesDN[2]	= objectNumber.transform.FindChild("DN0").GetComponent<UISprite>();

		// The count stays hidden until display is set true.
		this.objectBase.SetActive(false);
	}
	
}
