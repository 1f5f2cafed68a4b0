/*
 * Tachometer built on UIMeterScript: it maps RPM to a needle angle and shows the warning lamp only
 * between the two RPM thresholds.
 */
using UnityEngine;

// 
//  読み込み専用 note RPM
//  
public class UITachoMeterScript : UIMeterScript
{
	private UISprite 	spriteWarningLamp;
	
	public float		rpmLampGreen;		// 以上でオレンジ表示
	public float		rpmLampRed;			// 以上で赤表示
	
	public float		RPM;
	

	
	private void Start()
	{
		base.InitializeNeedleRotation(90.0f);
	}
		
	
	new private void Update()
	{
		// 針の角度
		float limit = Mathf.Clamp(this.RPM, 0, 9000.0f);
		// RPM 0 gives 90°, 3000 gives 0°, and the 9000 cap gives −180°. The target is set before
		// base.Update, so the needle eases toward it in the same frame.
		float r		= 90.0f - (0.03f * limit);
		base.SetNeedleRotation(r);
		
		// 警告ランプ
		if (this.RPM < this.rpmLampGreen) {
			this.spriteWarningLamp.gameObject.SetActive(false);
		} else if (this.RPM < this.rpmLampRed) {
			this.spriteWarningLamp.gameObject.SetActive(true);	// オレンジ
		} else {
			this.spriteWarningLamp.gameObject.SetActive(false);		// 赤ランプはこちら
		}
		
		base.Update();
	}


	
	new private void	Awake()
	{
		base.Awake();
		GameObject	objLamp	= this.meterSetObj.transform.FindChild("WarningLamp").gameObject;
		this.spriteWarningLamp	= objLamp.GetComponent<UISprite>();
	}
}
