/*
 * Wraps a terms-of-service controller that shows the terms, collects and stores the user's birth
 * date and confirms purchases. Defining JAPANESE here keeps the call to the
 * Conditional("JAPANESE") CreateController in Start, and Start is what creates the controller on a
 * child object. Init and every other method therefore need Start to have run first. On iPhone,
 * each dialog method first sets the frame percentages of the dialogs its flow can open, then hands
 * the flow and its callback to the controller.
 */
#define JAPANESE

using UnityEngine;
using System.Diagnostics;

public class TOSService : MonoBehaviour {
	/// <summary>
	/// Created by CreateController in Start; null until then.
	/// </summary>
	private TermsOfServiceController ToSController;
	
	// TOSファイルURL
	private static string urlTOS{ get { return GARRIREXRacingServerPath.webView + "legal_a/TOS/TOS.html"; } }

	// TOSバージョンファイルURL
	private static string urlVer{ get { return GARRIREXRacingServerPath.webView + "legal_a/TOS/TOSversion.txt"; } }
	
	// エラーファイルURL
	private static string urlError{
		get {
			// Local Android asset page the controller shows on errors.
			return "file:///android_asset/TermsOfService/error.html";
		}
	} 
	
	// 処理初期化
	public void Init(){
		
		// UIコントローラ初期化
		ToSController.Init(urlTOS);

		// エラー画面ファイルパス
		ToSController.SetErrorHtmlPath(urlError);
	}
	
	// オープニングで使用
	public void CheckTermsOfService(System.Action<bool> callback){
		
		// iPhone用レイアウト
		if (TermsOfServiceController.IsiPhone()){
			
			// URL確認ダイアログ
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.ConfirmURL, 10, 5, 80, 90);

			// OTS確認ダイアログ
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.ConfirmTOS, 10, 5, 80, 90);

			// 生年月日入力ダイアログ
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.InputBirthday, 10, 10, 80, 80);

			// 課金確認ダイアログ
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.ConfirmPurchase, 10, 5, 80, 90);
			
			// TOS終了ダイアログ
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.ShowTOS, 10, 5, 80, 90);
		}
		ToSController.CheckTermsOfService(callback);
	}

	// TOSファイルを無条件で表示
	public void ShowTermsOfService(){
		
		// iPhone用レイアウト
		if (TermsOfServiceController.IsiPhone()){
			
			// TOS終了ダイアログ
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.ShowTOS, 10, 5, 80, 90);
		}

		// TOSファイルを無条件で表示
		ToSController.ShowTOSDialog();
	}
	
	// マイページで使用
	public void InputBirthday(System.Action<bool> callback){
		
		// iPhone用レイアウト
		if (TermsOfServiceController.IsiPhone()){
			
			// 生年月日入力ダイアログ
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.InputBirthdayEx, 10, 5, 80, 90);
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.ConfirmBirthday, 10, 5, 80, 90);
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.ErrorConfirm, 10, 5, 80, 90);
		}
		ToSController.InputBirthdayDialog(callback);
	}

	// 課金確認
	public void CheckPurchase(System.Action<bool> callback){
		if (TermsOfServiceController.IsiPhone()){
			
			// 生年月日入力ダイアログ
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.InputBirthdayEx, 10, 5, 80, 90);
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.ConfirmBirthday, 10, 5, 80, 90);
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.ErrorConfirm, 10, 5, 80, 90);

			// 課金確認ダイアログ
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.ConfirmPurchaseEx, 10, 5, 80, 90);

			// TOSファイルを無条件で表示
			ToSController.SetFrameSizePercent(TermsOfServiceController.DlgType.ShowTOS, 10, 5, 80, 90);
		}
		ToSController.CheckPurchase(callback);
	}
	
	// TOSが更新されたかどうかをチェック
	public void CheckUpdate(){
		// Hands the URL of the version text file on the server to the controller for its
		// comparison.
		ToSController.CheckTOSUpdate(urlVer);
	}

	// 生年月日（YYYY-MM-DD）を文字列を取得
	public string GetBirthday(){
		string strBirthDay = ToSController.GetBirthday();

		if (strBirthDay != null){
			// Expects eight digits; inserting at 6 before 4 keeps the first insert from shifting
			// the second position, so "YYYYMMDD" becomes "YYYYMM-DD" and then "YYYY-MM-DD". A null
			// from the controller is returned as is.
			strBirthDay = strBirthDay.Insert(6, "-");
			strBirthDay = strBirthDay.Insert(4, "-");
		}
		return strBirthDay;
	}
	
	// 生年月日（YYYY-MM-DD）を文字列を保存
	public void SetBirthday(string birthday){
		// 生年月日情報を保存
		if (birthday != null){
			// Removing every hyphen gives back the stored form, "YYYY-MM-DD" to "YYYYMMDD"; a null
			// argument saves nothing.
			string[] items = birthday.Split('-');
			string RetDate = string.Concat(items);
			ToSController.SaveBirthday(RetDate);
		}
	}

	// デバッグ用：TOS関連データ削除
	[Conditional("DEBUG")]
	public void ClearData(){
		// Conditional("DEBUG") drops calls to this method from builds without DEBUG; besides the
		// controller's data, it also resets the older acceptance flag kept in OutGamePlayerPrefs.
		ToSController.ClearData();

		// 以下は古いデータ保存のため、時間経過で削除
		if (OutGamePlayerPrefs.acceptedTermsOfService){

			// 同意フラグ破棄
			OutGamePlayerPrefs.acceptedTermsOfService = false;
		}
	}
	
	// データ保存Object作成
	[Conditional("JAPANESE")]
	void CreateController(){
		GameObject ToSObject = new GameObject();
		ToSObject.name = "TermsOfService";
		// Parenting under this service puts the controller object inside its hierarchy, so it is
		// destroyed along with it.
		ToSObject.transform.parent = transform;
		ToSController = ToSObject.AddComponent<TermsOfServiceController>();
	}
	
	// Use this for initialization
	void Start () {
		// データ保存Object作成
		CreateController();
	}
}
