/*
 * Fetches VS battle selection data for the web page. The OnVsBattleSelect event sends an empty
 * VsBattleSelect request through openSendPacket. On success the callback closes the packet and
 * passes the response, converted to JSON, to webController.NextPage. Request errors go to
 * handleRequestError and send nothing to the page. Only the select event is bound in
 * AddEventHandler and unbound in RemoveEventHandler.
 */
using System;
using System.Collections.Generic;

public partial class HCVSBattleScript : htmlBattleControllerBase
{
	const string eventIDSelect = "OnVsBattleSelect";
	const string eventIDRaceReady = "OnVsBattleReady";
	//-------------------------------------------------------------
	void OnVsBattleSelect(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args,true);
		
		// No values are read from args, so this handler has no parse failure path.
		this.requestVsBattleSelect();
	}		
	//-------------------------------------------------------------
	private void requestVsBattleSelect()
	{
		// パケットを開く
		var request = new JalvoDex.Protocol.VsBattleSelect.Request();
		
		this.openSendPacket(request, sendVsBattleSelectPacket);
	}
	//-------------------------------------------------------------
	// パケットを送る
	private void sendVsBattleSelectPacket(JalvoDex.Protocol.VsBattleSelect.Request request)
	{
		// レスポンスのコールバックを登録してパケットを送る
		GARRIREXRacing.service.bsConnection.VsBattleSelect(
			request,
			callbackVsBattleSelectPacket
			);
	}
	//--------------------------------------
	/**
	 * Vsバトル取得に対するコールバック。値を受け取ったらWebViewに通知。
	 * @param Response API取得結果
	 * @param AsyncRequestError エラーコード 成功時はNone
	 */
	private void callbackVsBattleSelectPacket(JalvoDex.Protocol.VsBattleSelect.Response response, AsyncRequestError err)
	{
		// 成功
		if (err == AsyncRequestError.None)
		{
			this.closeSendPacket();
			
			string resultJson = ViewJson.Converter.ToVsBattleSelect(response);
			//NextPage → javascript:FlashCallback
			webController.NextPage(resultJson);
		}
		// API リクエストエラー
		else
		{
			this.handleRequestError(err);
		}
	}	
	
	public override void AddEventHandler()
	{
		var instance = UIManagerScript.Instance;
		instance.AddEventHandler(eventIDSelect, OnVsBattleSelect);
	}

	public override void RemoveEventHandler()
	{
		var instance = UIManagerScript.Instance;
		instance.RemoveEventHandler(eventIDSelect, OnVsBattleSelect);
	}
}
