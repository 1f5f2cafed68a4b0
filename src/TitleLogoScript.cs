/*
 * Start is a coroutine with three steps, each run only if the previous err is Success. It waits by
 * yielding one frame while err stays Uninitialized.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

// TitleLogo シーン: アセットバンドルのパス設定、バージョン確認、テキストリストの読み込みをしてから OutGame へ
// (RaceControllerSceneInitScript の最初の手順と同じ。失敗したらエラーダイアログ)
public class TitleLogoScript : MonoBehaviour
{
	IEnumerator Start()
	{
		var	service	= GARRIREXRacing.service;
		var	err		= AsyncRequestError.Uninitialized;
		// No wait follows this request, so its callback must run before Request returns; otherwise
		// err stays Uninitialized and the error dialog is shown.
		service.assetBundlePath.Request(null, (o, e) => err = e);
		if (err == AsyncRequestError.Success)
		{
			err	= AsyncRequestError.Uninitialized;
			service.assetBundleVersionCheck.Request(null, (o, e) => err = e);
			while (err == AsyncRequestError.Uninitialized)
				yield return null;
		}
		if (err == AsyncRequestError.Success)
		{
			service.assetBundleVersionCheck.TouchChachedAssetBundle();
			service.textList.LoadText();
			while (service.textList.lastLoadError == AsyncRequestError.Uninitialized)
				yield return null;
			err	= service.textList.lastLoadError;
		}
		if (err == AsyncRequestError.Success)
		{
			SceneManager.LoadScene("OutGame");
			yield break;
		}
		// Retry reloads this scene to start over; any other button goes back to Boot.
		service.errorDialog.ShowErrorMessage((int)err, btn => SceneManager.LoadScene(btn == ErrorDialogService.ButtonResult.Retry ? "TitleLogo" : "Boot"));
	}
}
