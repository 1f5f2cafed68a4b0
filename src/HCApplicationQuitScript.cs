/*
 * Asks the user to confirm quitting the app or going back to the title screen, each triggered by
 * its own web-page event. Both handlers look up the confirmation text by message id, show an
 * OK/Cancel dialog, and act only when OK is pressed; Cancel just closes the dialog. Handlers are
 * registered only while the component is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * Webviewのアプリケーション終了 クラス
 */
public class HCApplicationQuitScript : htmlControllerBase {
	private const string eventIDQuit = "OnApplicationQuit";
	private const string eventIDTitle = "OnReturnTitle";
	private const string msgQuitID = "901100000";
	private const string msgTitleID = "901100001";

	void OnQuit(IDictionary<string, object> args) {
		OnUIEventHandlerBase (args, false);

		var errDialog = GARRIREXRacing.service.errorDialog;
		var msg = errDialog.GetText(msgQuitID); ;
		errDialog.ShowErrorMessage(string.Empty, msg,
			AlertDialogScript.ButtonType.OKCancel,
			btn => {
				if (btn == ErrorDialogService.ButtonResult.OK) {
					Application.Quit();
				}
			});
	}

	void OnTitle(IDictionary<string, object> args) {
		OnUIEventHandlerBase (args, false);

		var errDialog = GARRIREXRacing.service.errorDialog;
		var msg = errDialog.GetText(msgTitleID); ;
		errDialog.ShowErrorMessage(string.Empty, msg,
			AlertDialogScript.ButtonType.OKCancel,
			btn => {
				if (btn == ErrorDialogService.ButtonResult.OK) {
					// Goes through the web controller, which shows the maintenance page instead
					// when the app started in maintenance.
					htmlControllerBase.webController.TitlePage();
				}
			});
	}

	void OnEnable() {
		UIManagerScript ui = UIManagerScript.Instance;
		ui.AddEventHandler (eventIDQuit, OnQuit);
		ui.AddEventHandler (eventIDTitle, OnTitle);
	}

	void OnDisable() {
		UIManagerScript ui = UIManagerScript.Instance;
		ui.RemoveEventHandler (eventIDQuit, OnQuit);
		ui.RemoveEventHandler (eventIDTitle, OnTitle);
	}
}
