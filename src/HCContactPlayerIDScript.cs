/*
 * Handles two contact-screen events. One builds the contact page JSON from player data and shows
 * it. The other copies the player id to the device clipboard and moves the page on without data.
 */
using System;
using System.Collections.Generic;

public class HCContactPlayerIDScript : htmlControllerBase
{
	private const string eventIDShowPlayerID = "OnShowPlayerID";
	private const string eventIDCopyPlayerID = "OnCopyClipboardPlayerID";

	private void OnShowPlayerID(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		
		var json = ViewJson.Converter.ToContactUs(GARRIREXRacing.instance.playerData);
		webController.NextPage(json);
	}

	private void OnCopyPlayerID(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, false);	// htmlControllerBase.onBackKeyByAndroidを呼ばないようにオプション設定

		string playerID = GARRIREXRacing.instance.playerData.playerId;
		// NextPage(null) runs after this call, so the page moves on only once the copy call has
		// returned.
		NativeLib.CopyToClipboard(playerID);

		webController.NextPage(null);
	}

	public override void AddEventHandler()
	{
		var ui = UIManagerScript.Instance;
		ui.AddEventHandler(eventIDShowPlayerID, OnShowPlayerID);
		ui.AddEventHandler(eventIDCopyPlayerID, OnCopyPlayerID);
	}
	
	public override void RemoveEventHandler()
	{
		var ui = UIManagerScript.Instance;
		ui.RemoveEventHandler(eventIDShowPlayerID, OnShowPlayerID);
		ui.RemoveEventHandler(eventIDCopyPlayerID, OnCopyPlayerID);
	}
}
