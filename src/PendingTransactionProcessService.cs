/*
 * CheckStart fills the shared result in one synchronous call. It stores the first missing
 * prerequisite as code, checking in turn the store service, the connection service and then the
 * birthday, or stores Success if none is missing.
 */
using UnityEngine;

// 完了していない課金の後処理の確認。課金のスタンドインには未完了の購入が無いので、前提の確認だけで終わる
public class PendingTransactionProcessService : MonoBehaviour
{
	public enum ResultState { Process, Success }

	public class Result
	{
		public ResultState state = ResultState.Success;
		public AsyncRequestError code = AsyncRequestError.Success;
	}

	public Result result = new Result();

	public void CheckStart()
	{
		var	service	= GARRIREXRacing.service;
		result.state	= ResultState.Process;
		if (service.inGameStore == null)
			result.code	= AsyncRequestError.PendingTransactionInGameStoreServiceNotFound;
		else if (service.bsConnection == null)
			result.code	= AsyncRequestError.PendingTransactionBsConnectionServiceNotFound;
		else if (service.termsOfService.GetBirthday() == null)
			result.code	= AsyncRequestError.PendingTransactionBirthdayNotFound;
		else
			result.code	= AsyncRequestError.Success;
		// State is set to Success even when code holds an error, so state only says that the check
		// has ended.
		result.state	= ResultState.Success;
	}
}
