/*
 * Shows up to three nitro bottles and the drain of the one in use. InitNum sets the starting count
 * and shows that many objects. Later Num changes hide bottles from the start of the array. The
 * bottle in use is picked as InitNum minus Num, and its fill follows the remaining time scaled by
 * Duration.
 */
using System;
using UnityEngine;

/// <summary>
/// ニトロ残量制御クラス
/// </summary>
public class UINitroTankScript : MonoBehaviour {

	private const int					MaxNum					= 3;
	
	[SerializeField]private GameObject[]objectsNitro			= null;
	
	private	int							currentIndex			= -1;
	private int							InitNum_				= 0;
	private int							Num_					= 0;
		
	private float						durationFactor			= 3.0f;
	
	/// <summary>
	/// 初回ニトロ本数設定
	/// </summary>
	/// <value>ニトロ 0本以上 3本以下</value>
	public int 	InitNum	{
		set {
			int num = Mathf.Clamp(value, 0, 3);
			this.InitNum_ = num;
			this.Num = num;
			InitActiveObjectNitro(num);
		}
		get {
			return this.InitNum_;
		}
	}

	/// <summary>
	/// ニトロ本数設定
	/// </summary>
	/// <value>ニトロ 0本以上 3本以下</value>
	public int 	Num  {
		set{
			int num = Mathf.Clamp(value, 0, 3);
			if (this.Num_ != num)
			{
				SetActiveObjectNitro(num);
				this.Num_ = num;
			}
		}
		get {
			return this.Num_;
		}
	}

	/// <summary>
	/// ニトロ継続秒数設定
	/// </summary>
	/// <value>制御点の継続秒数 0.0秒以上</value>
	public float Duration {
		set {
			this.durationFactor = 1.0f / value;
		}
	}

		
	/// <summary>
	/// ニトロまたはSPニトロが有効化された通知を受ける
	/// </summary>
	/// <param name="remainTime">継続残秒数　単位：秒</param>
	public void enableUseNitro(float remainTime)
	{
		// With InitNum 3 and Num 2, index 1 is the first bottle still shown.
		var currIndex = this.InitNum - this.Num;	// 0～3
		if (this.currentIndex != currIndex) {
			this.currentIndex = currIndex;
			
		}
		
		this.RemainTime = remainTime;
		
	}
	
	// ニトロが無効化された通知を受ける
	public void disableUseNitro()
	{
		this.currentIndex = -1;
	}
		
	
	/// <summary>
	/// ニトロ消費時間設定 Offset=1.0：継続時間が無限大　Offset=0.0：一瞬で消費する
	/// </summary>
	/// <value>もう１回使用可能になるまでの残り時間</value>
	private float RemainTime {
		set {
			try {
				UISprite	sprite    = this.objectsNitro[this.currentIndex].GetComponent<UISprite>();
				// Fill is remaining time divided by Duration: a Duration of 3 with 1.5 s left
				// gives 0.5. After disableUseNitro the index is -1, the caught exception is taken,
				// and every fill stays as it was.
				sprite.fillAmount	  = Mathf.Clamp01(value * this.durationFactor);
			}
			catch (IndexOutOfRangeException){}
			catch (NullReferenceException){}
		}
	}
	
	private	void		InitActiveObjectNitro(int num)
	{
		int n = this.objectsNitro.Length;
		for (int i = 0; i < n; i++)
		{
			this.objectsNitro[i].SetActive(i < num);
		}
	}

	private void 		SetActiveObjectNitro(int num)
	{
		// Objects before offset are hidden; InitNum 3 and num 1 give offset 2, so only index 2
		// stays visible.
		int offset = this.InitNum - num;
		for (int i = 0; i < this.InitNum; i++)
		{
			this.objectsNitro[i].SetActive(i >= offset);
		}
	}
	
	private void Awake()
	{
		this.InitActiveObjectNitro(this.Num);
	}

}
