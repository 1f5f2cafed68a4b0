/*
 * Draws Speed as three digit sprites each frame, converting to miles when isMile is set; the
 * isMile setter also swaps the unit sprite.
 */
using UnityEngine;

/// <summary>
/// スピードメーター表示クラス。
/// </summary>
public class UISpeedMeterScript: MonoBehaviour
{
    [SerializeField]
	private GameObject meterObject;

    private UISprite sprite1;
    private UISprite sprite10;
    private UISprite sprite100;
    
    public float    Speed;
    private bool	isMile_;

    private void Start()
    {
	}
    
    private void Update()
    {
    	// マイル表示
    	var	speed	= (this.isMile == true) ? RaceUIScript.KilometerToMile(Speed) : Speed;
    	// Clamping to 0–999 keeps every digit in 0–9: 123.7 floors to 123 and shows 1, 2 and 3,
    	// while 1200 shows 999.
    	speed		= Mathf.Clamp(speed, 0, 999);
    	
    	var	num		= Mathf.FloorToInt(speed);
		var	num100	= num / 100;		// 100単位
		this.setNumberSprite(this.sprite100, num100);
		num		-= (num100 * 100);
		var	num10	= num / 10;			// 10単位
		this.setNumberSprite(this.sprite10, num10);
		num		-= (num10 * 10);
		this.setNumberSprite(this.sprite1, num);
    }

    private void	Awake()
    {
    	this.sprite1	= this.meterObject.transform.FindChild("1"  ).GetComponent<UISprite>();
    	this.sprite10	= this.meterObject.transform.FindChild("10" ).GetComponent<UISprite>();
    	this.sprite100	= this.meterObject.transform.FindChild("100").GetComponent<UISprite>();
    }
    
    // 数字イメージを切替
    private void  setNumberSprite(UISprite sprite, int num)
    {
		// Digit sprites are named speed0 to speed9, and MakePixelPerfect resizes the widget to fit
		// the new image.
		sprite.spriteName = "speed" + num.ToString();
		sprite.MakePixelPerfect();
    }
    
    /// <summary> 
    /// マイル表示設定
    /// </summary>
    /// <value>マイル表示=TRUE KM表示=FALSE</value>
    public bool	isMile
    {
    	set
    	{
    		this.isMile_ = value;
    		
    		// 単位画像切替
			var	name	= "speed_";
    		// The unit sprite becomes speed_mph or speed_kmh; the digits switch to the new unit on
    		// the next Update.
    		if (value == true) {
    			name += "mph";		// mile per hour
    			
    		} else {
    			name += "kmh";		// kilo meter per hour
    		}
    		
			var	sprite	= this.meterObject.transform.FindChild("Unit").GetComponent<UISprite>();
			sprite.spriteName	= name;
			sprite.MakePixelPerfect();
    	}
    	get {
    		return this.isMile_;
    	}
    }
}
