/*
 * Shows a title and a rotating loading tip, choosing the tip text through a counter kept in player
 * prefs under prefsKey. Awake binds the Title and Text child labels. Start turns the stored
 * counter into currentTextID and shows that tip without advancing. Each setupText(true) shows the
 * current tip and then raises the stored counter, so the next call shows the following ID. When an
 * ID has no text, the counter wraps back to zero.
 */
using UnityEngine;

//
// 読み込みのお知らせをするスクリプト
//

/// <summary>
/// 読み込みのお知らせの文言を制御
/// </summary>
public class UILoadingTipsScript : MonoBehaviour
{
	private const	string	textIDTitle		= "100800000";
	private const	string	prefsKey		= "LoadingTips";

	/// <summary>
	/// お知らせのタイトル
	/// </summary>
	private UILabel			labelTitle		= null;
	
	/// <summary>
	/// お知らせの本文
	/// </summary>
	private UILabel			labelText		= null;
	

	[SerializeField]
	private	int				startTextID		= 100800001;
	/// <summary>
	/// Text ID used by the next setupText call; Start fills it from the stored counter, and every
	/// advancing call moves it to the following number.
	/// </summary>
	private	string			currentTextID	= string.Empty;



	//--------------------------------
	//  メソッド
	//--------------------------------

	/// <summary>
	/// お知らせの文章を設定する
	/// </summary>
	public void	setupText(bool next)
	{
		TextListService ts = GARRIREXRacing.service.textList;

		// お知らせの文章を設定する
		this.labelTitle.text = ts.GetText(textIDTitle);

		string  text  = ts.GetText(this.currentTextID);
		// With next true, an empty text for the current ID is taken as the end of the list: the
		// counter returns to zero, the first tip is shown instead, and the counter then moves on
		// to one.
		if (next == true) {
			// 次のお知らせを表示する場合

			if (string.IsNullOrEmpty(text) == true) {
				// お知らせの文章がない場合は ID を初期化して最初から表示する
				this.currentTextID	= this.resetTextID();
				text				= ts.GetText(this.currentTextID);
			}

			// 次のテキストIDを発行する
			this.currentTextID	= this.nextTextID();
		}

		this.labelText.text = text;
	}
	
	//--------------------------------
	//  非公開メソッド
	//--------------------------------

	/// <summary>
	/// お知らせの現在ID を取得する
	/// </summary>
	/// <returns></returns>
	private	string		getCurrentTextID()
	{
		var		playerPrefs	= GARRIREXRacing.service.playerPrefs;
		int		results		= 0;

		if (playerPrefs.HasKey(prefsKey) == true) {
			results	= playerPrefs.GetInt(prefsKey);
		}

		return this.toTextID(results);
	}


	/// <summary>
	/// お知らせの次のID を取得する
	/// </summary>
	/// <returns>次のID</returns>
	private	string		nextTextID()
	{
		var		playerPrefs = GARRIREXRacing.service.playerPrefs;
		int		nextNo		= 0;

		if (playerPrefs.HasKey(prefsKey) == true) {
			nextNo	= playerPrefs.GetInt(prefsKey);
		}
		nextNo ++;

		playerPrefs.SetInt(prefsKey, nextNo);

		return this.toTextID(nextNo);
	}

	/// <summary>
	/// お知らせの次のID をリセットする
	/// </summary>
	/// <returns></returns>
	private	string		resetTextID()
	{
		var		playerPrefs = GARRIREXRacing.service.playerPrefs;

		// When the key is absent nothing is written; nextTextID then reads 0 anyway, so the
		// outcome matches.
		if (playerPrefs.HasKey(prefsKey) == true) {
			playerPrefs.SetInt(prefsKey, 0);
		}

		return this.toTextID(0);
	}

	/// <summary>
	/// NoからテキストIDをだす
	/// </summary>
	/// <param name="no">テキストIDの番号</param>
	/// <returns>テキストID</returns>
	private	string		toTextID(int no)
	{
		// Adds the counter to startTextID and zero-pads to nine digits; with the default start, no
		// 2 gives "100800003".
		return (this.startTextID + no).ToString("d09");
	}

	private void Start()
	{
		this.currentTextID = this.getCurrentTextID();

		this.setupText(false);
	}

	private void	Awake()
	{
		this.labelTitle = base.transform.FindChild("Title").GetComponent<UILabel>();
		this.labelText  = base.transform.FindChild("Text" ).GetComponent<UILabel>();
	}
}
