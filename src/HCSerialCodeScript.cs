/*
 * Redeems a campaign serial code entered on a web page. OnInput reads the campaign id and code,
 * checks the code's characters locally, and either sends a TopInputSerialCode request or answers
 * the page with the failure JSON. callbackSerialCodePacket turns success into result JSON and
 * shows an error dialog for two serial-code specific server errors. It leaves all other errors to
 * handleRequestError.
 */
using System;
using System.Collections.Generic;
using static JalvoDex.Protocol.TopInputSerialCode;

public class HCSerialCodeScript : htmlControllerBase
{
	const string eventIDInput = "OnInputSerialCode";
	//-------------------------------------------------------------
	void OnInput(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args,true);

		int campaignId;
		string serialCode;
		
		try
		{
			ParseIntErrorCodes pErr1 = new ParseIntErrorCodes();
			pErr1.KeyNotFound    = WebViewErrorCode.SerialCodeInputIdNotFound;
			pErr1.InvalidCast    = WebViewErrorCode.SerialCodeInputIdInvalidCast;
			pErr1.Overflow		 = WebViewErrorCode.SerialCodeInputIdOverflow;
			campaignId = ParseInt(args, "id", pErr1);

			ParseStringErrCodes pErr2 = new ParseStringErrCodes();
			pErr2.KeyNotFound    = WebViewErrorCode.SerialCodeInputCodeNotFound;
			pErr2.InvalidCast    = WebViewErrorCode.SerialCodeInputCodeInvalidCast;
			serialCode = ParseString(args, "code", pErr2);
		}
		catch (Exception)
		{
			return;
		}
		
		//シリアルコードの文字列チェック
		if (this.CheckSerialCodeString(serialCode) == true)
		{
			// The check only filters characters; the code is sent unchanged, so full-width letters
			// and digits reach the server as typed.
			this.requestSerialCode(campaignId, serialCode);
		}
		else
		{
			//失敗レスポンス生成
			string resultJson = ViewJson.Converter.ToInputSerialResult();
			//NextPage → javascript:FlashCallback
			webController.NextPage(resultJson);
		}
	}
	//-------------------------------------------------------------
	private void requestSerialCode(int id, string code)
	{
		// パケットを開く
		var request = new Request();
		request.campaignId = id;
		request.serialCode = code;
		
		this.openSendPacket(request, sendSerialCodePacket);
	}

	//-------------------------------------------------------------
	// パケットを送る
	private void sendSerialCodePacket(Request request)
	{
		// レスポンスのコールバックを登録してパケットを送る
		GARRIREXRacing.service.bsConnection.TopInputSerialCode(
			request, callbackSerialCodePacket);
	}

	//-------------------------------------------------------------
	private void callbackSerialCodePacket(Response response, AsyncRequestError err)
	{
		// 成功
		if (err == AsyncRequestError.None)
		{
			this.closeSendPacket();

			string resultJson = ViewJson.Converter.ToInputSerialResult(response);
			webController.NextPage(resultJson);
		}
		else if (err == AsyncRequestError.REQ_ERR_SERVER_ERR_SERIAL_CODE_ERROR)	// シリアルコードエラー(12035)
		{
			// These two errors close the packet themselves before showing the dialog, and the page
			// moves to ErrorPage once a dialog button is pressed.
			this.closeSendPacket();
			webController.ShowAsyncRequestErrorDialog(err, (ErrorDialogService.ButtonResult btn) => {webController.ErrorPage(null);});
		}
		else if (err == AsyncRequestError.REQ_ERR_SERVER_ERR_SERIAL_CODE_TERM_OUT)	// この機能は終了いたしました(12033)
		{
			this.closeSendPacket();
			webController.ShowAsyncRequestErrorDialog(err, (ErrorDialogService.ButtonResult btn) => {webController.ErrorPage(null);});
		}
		// API リクエストエラー
		else
		{
			this.handleRequestError(err);
		}
	}
	//-------------------------------------------------------------
	private bool CheckSerialCodeString(string s)
	{
		// Accepts ASCII digits and letters and their full-width forms (U+FF10 to U+FF19, U+FF21 to
		// U+FF3A, U+FF41 to U+FF5A), and returns false at the first other character. For example
		// "AB12" passes and "AB-12" fails at '-'. An empty string passes because the loop never
		// runs.
		foreach (char c in s)
		{
			Boolean isOk = false;
			if ( ('0' <= c && c <= '9') )
			{
				isOk = true;
			}
			else if ('A' <= c && c <= 'Z')
			{
				isOk = true;
			}
			else if ('a' <= c && c <= 'z')
			{
				isOk = true;
			}
			if ( ( (0xFF10 <= c && c <= 0xFF19) || (0xFF21 <= c && c <= 0xFF3A) || (0xFF41 <= c && c <= 0xFF5A) ) )
			{
				isOk = true;
			}
			
			if(!isOk)
			{
				return false;
			}
		}
		
		return true;
	}
	//-------------------------------------------------------------
	private void OnEnable()
	{
		// Hides the car garage and plays the MenuMain BGM whenever the component is enabled.
		webController.displayCarGarage(false);
		webController.PlayBGM(WebController.BGM.MenuMain);
	}
	//-------------------------------------------------------------

	public override void AddEventHandler()
	{
		var instance = UIManagerScript.Instance;

		instance.AddEventHandler(eventIDInput, OnInput);
	}
	public override void RemoveEventHandler()
	{
		var instance = UIManagerScript.Instance;

		instance.RemoveEventHandler(eventIDInput, OnInput);
	}
}
