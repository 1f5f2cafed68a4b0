using System.Collections.Generic;
using System.Collections;
using UnityEngine;


/// <summary>
/// ローディング画面を制御
/// </summary>
public class UILoadingPanelScript : MonoBehaviour
{
	/// <summary>
	/// プログレスバーオブジェクト
	/// </summary>
	[SerializeField]
	UISlider			progressBar		= null;
	
	
	/// <summary>
	/// サブプログレスバーオブジェクト
	/// </summary>
	[SerializeField]
	UISlider			progressSubBar		= null;

	/// <summary>
	/// 読み込みのお知らせ
	/// </summary>
	[SerializeField]
	UILoadingTipsScript	loadingTips		= null;

	//--------------------------------
	//  プロパティ
	//--------------------------------

	/// <summary>
	/// 表示を設定
	/// </summary>
	/// <value>true:表示 false:非表示.</value>
	public bool    display {
		set {
			base.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// サブバー表示を設定
	/// </summary>
	/// <value>true:表示 false:非表示.</value>
	public bool		displaySubBar {
		set {
			// progressSubBar must be assigned. This setter does not check for null the way the
			// progress setters do.
			this.progressSubBar.gameObject.SetActive(value);
		}
	}
	
	/// <summary>
	/// プログレスバーの進捗を設定
	/// </summary>
	/// <value>進捗メーター 0.0 以上 1.0 以下
	public float progressBarValue {
		set {
			this.setProgressBarValue(this.progressBar, value);
		}
	}

	/// <summary>
	/// サブプログレスバーの進捗を設定
	/// </summary>
	/// <value>進捗メーター 0.0 以上 1.0 以下
	public float progressSubBarValue {
		set {
			this.setProgressBarValue(this.progressSubBar, value);
		}
	}

	//--------------------------------
	//  メソッド
	//--------------------------------

	/// <summary>
	/// 読み込みのお知らせの文章を設定する
	/// </summary>
	public void setupTipsText()
	{
		// 文章設定
		this.loadingTips.setupText(true);
	}
	
	//--------------------------------
	//  非公開メソッド
	//--------------------------------

	/// <summary>
	/// プログレスバーの進捗を設定
	/// </summary>
	/// <param name="bar">操作対象プログレスバー</param>
	/// <param name="val">進捗メーター 0.0 以上 1.0 以下<param name="val">
	private void setProgressBarValue(UISlider bar, float val)
	{
		// A null bar is skipped. Otherwise the bar eases to val over 0.2 s instead of jumping.
		if (bar != null) {
			UITweenProgressBarScript.Begin(bar.gameObject, 0.2f, val);
		}
	}

	void Start()
	{
		base.StartCoroutine(this.prerequestPercentLabelFonts());
	}
	
	//--------------------------------
	//  非公開メソッド
	//--------------------------------

	/// <summary>
	/// 事前に使用パーセントラベルフォントをロードをさせる(なぜかロードされない)<br />
	/// UILabel―SetEnable―UIFont.texture―Start にて処理が止まるため対応.<br />
	/// 原因：Texture2Dの読み込みが3フレーム後になる為.<br />
	/// 意図：Awakeだと３フレーム後にTexture2Dの読み込みが始まり描画遅延が発生する.
	/// </summary>
	private IEnumerator	prerequestPercentLabelFonts()
	{
		// Only children of progressBar named PercentLabel get the warm-up, and progressBar must be
		// assigned.
		UILabel[]	labels = this.progressBar.gameObject.GetComponentsInChildren<UILabel>();
		foreach (var label in labels) {
			if (label.gameObject.name == "PercentLabel") {
				// Every glyph the label can show is put in its text once, so the font texture gets
				// loaded before real values appear.
				label.text = "0123456789%";
				label.enabled	= false;
				// raceSceneMain().Start()以降で確認して作っている為、
				// 一時的にTexture2D読み込みの３フレーム(Start呼び出しから2フレーム)後に延ばす
				yield return null;
				yield return null;
				yield return null;
				// The label goes back to 0% only if nobody set a value during the three waited
				// frames. A progress value set meanwhile is kept.
				if (label.text == "0123456789%") {
					label.text = "0%";
				}
				label.enabled	= true;
			}
		}
		yield return null;
	}
}
