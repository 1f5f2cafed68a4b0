/*
 * Drives a meter's needle and fades the meter's child objects in and out. Setting display only
 * raises a request flag; Update consumes it once, starts alpha tweens on each child gathered in
 * Awake, and keeps the meter object's active state matching display_. The needle's shown angle
 * chases the angle given to SetNeedleRotation at a capped rate per frame. When the needle's
 * fade-out tween finishes, a static callback finds this component through the tween's event
 * receiver and clears display_.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メーター用共通スクリプト
/// </summary>
public class UIMeterScript : MonoBehaviour
{
	[SerializeField]
	protected GameObject	meterSetObj;
	private GameObject		needleObj;
	
	private bool			display_;
	/// <summary>
	/// Pending requests from the display setter, cleared by Update once their tweens start.
	/// </summary>
	private bool 			startFadeIn;
	private bool			startFadeOut;
	
	[SerializeField]
	private float			fadeInDuration;
	[SerializeField]
	private float			fadeInDelay;
	[SerializeField]
	private float			fadeOutDuration;
	[SerializeField]
	private float			fadeOutDelay;
	
	/// <summary>
	/// currentRotation is the target angle; dispRotation is the angle actually applied to the
	/// needle.
	/// </summary>
	private float			currentRotation;
	private float			dispRotation;
	private List<GameObject>objList			= new List<GameObject>() ;
	
	public float			dispAlpha		= 1.0f;
	
	[SerializeField]
	private float			limitRotation	= 25.0f;
	
	
	/// <summary>
	/// 表示/非表示切り替え
	/// </summary>
	public bool display
	{
		set {
			if (value == true) {
				this.startFadeIn = true;	// フェードイン開始
			} else {
				this.startFadeOut = true;	// フェードアウト開始
			}
		}
		get {
			return this.display_;
		}
	}
	
	// 針の角度を設定
	protected void 	SetNeedleRotation(float r)
	{
		this.currentRotation = r ;
	}
	// 針の角度を設定（即時）
	protected void 	InitializeNeedleRotation(float r)
	{
		this.currentRotation = this.dispRotation = r ;
	}

	
	protected void	Update()
	{
		this.UpdateNeedle();
		
		// 表示が設定されていれば（スピードメーターは設定されてない）
		if (meterSetObj != null)
		{
			// フェードアウト開始
			if (this.startFadeOut == true) {
				foreach(GameObject obj in this.objList) {
					TweenAlpha	fade = TweenAlpha.Begin(obj, this.fadeOutDuration, 0.0f);
					fade.delay				= this.fadeOutDelay;			// 終了後の補完位置に戻ってしまうので、ここで実行
					fade.ignoreTimeScale= false;
				}
				// The needle is one of the children tweened above, so its TweenAlpha signals the
				// end of fade-out.
				TweenAlpha	needleFade = this.needleObj.GetComponent<TweenAlpha>();
				EventDelegate.Add(needleFade.onFinished, FinishFadeout);
				needleFade.eventReceiver = base.gameObject;
				
				this.startFadeOut = false;
			}
			
			// フェードイン開始開始
			if (this.startFadeIn == true) {				
				this.display_ = true;
				this.meterSetObj.SetActive(this.display_);
				
				foreach(GameObject obj in this.objList)
				{
					TweenAlpha fade = TweenAlpha.Begin(obj, fadeInDuration, this.dispAlpha);
					fade.from 				= 0.0f;
					fade.delay				= this.fadeInDelay;				// 終了後の補完位置に戻ってしまうので、ここで実行
					fade.ignoreTimeScale	= false;
				}
				this.startFadeIn = false;
			}
			
			// Runs every frame, so the meter stays active through fade-out until FinishFadeout
			// clears display_.
			this.meterSetObj.SetActive(this.display_);
		}
	}
	
	// 画面外の針を処理、針は物理的に動いているので、徐々に角度に追いつかせる
	private void	UpdateNeedle()
	{
		if (this.needleObj != null) {
			// With limitRotation 25 and deltaTime 0.02, limit is 5; moving from 10 toward 30 gives
			// sub 20, so dispRotation becomes 15.
			float	limit	= this.limitRotation * 10.0f * Time.deltaTime;
			float	sub		= this.currentRotation - this.dispRotation;
			if (sub < -limit) {
				this.dispRotation -= limit;
				
			} else if (sub <= limit) {
				// Within one step of the target it snaps there instead of overshooting.
				this.dispRotation	= this.currentRotation;
				
			} else {
				this.dispRotation += limit;
			}
			
			this.needleObj.transform.rotation = Quaternion.Euler(0, 0, this.dispRotation);
		}
	}
	
	// 最初にオブジェクトのリストを作成しておく※activeなものしか返さないので
	protected void	Awake()
	{
		if (this.meterSetObj != null) {
			this.needleObj = this.meterSetObj.transform.FindChild("Needle").gameObject;
		
			// Only direct children are collected.
			foreach(Transform tr in this.meterSetObj.transform)
			{
				this.objList.Add(tr.gameObject);
			}
		}
		
	}
	
	// フェードアウト終了で非表示
    private static void FinishFadeout()
	{
		UIMeterScript	script		= UITweener.current.eventReceiver.GetComponent<UIMeterScript>();
		script.display_	= false;
	}
	
	
	// 破棄
    private void OnDestroy()
	{
		objList.Clear();
		
	}
	
}

//EOF
