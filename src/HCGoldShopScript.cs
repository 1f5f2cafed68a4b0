/*
 * Runs the web-view gold shop: showing the shop and buying gold are each a chain of asynchronous
 * requests. Each request is handed to openSendPacket with its send method, and its callback calls
 * closeSendPacket before starting the next step. Showing the shop starts the pending-transaction
 * check, asks the store whether payments are allowed, gets a birthday, and waits for the check to
 * finish. It then fetches gold info and store product data and builds the shop page. Buying runs
 * agreement, server pre-check, store purchase, server buy, repeated verification and store finish,
 * with transactionIdentifier shared across these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AchievementService.Protocol;
using JalvoDex.Protocol;
using InGameStore;
using InGameStore.Protocol;

public class HCGoldShopScript : htmlControllerBase {
	private const string eventIDShowShop  = "OnShowGoldShop";
	private const string eventIDBuyGold = "OnGoldShopBuyGold";
	/// <summary>
	/// Filled by the gold-info callback and read by the product-data callback to build the page. It
	/// is null before the gold-info request and after the product-data success path.
	/// </summary>
	private ShopsGetGoldsInfo.Response goldsInfoResponse;
	/// <summary>
	/// Store transaction ID from a PurchaseProduct with status Ok, sent on the buy, verify and
	/// finish requests. While it is non-null no new store purchase is started. clearTransaction,
	/// OnEnable and the FaildNotCloseTransaction branch set it back to null.
	/// </summary>
	private string transactionIdentifier;
	/// <summary>
	/// Reset to 0 for each ShopsBuyGold request and set only on a verify Success. A
	/// FaildCanCloseTransaction therefore ends on a result page showing 0.
	/// </summary>
	private int buyGold;
	public HCGoldShopScript() {
	}
	private void OnShowShop(IDictionary<string, object> args) {
		OnUIEventHandlerBase(args, true);
		// The pending-transaction check is started before the payment query, so it can run while
		// the user answers the birthday prompt; waitForPendingTransaction later waits for its
		// result.
		GARRIREXRacing.service.pendingTransactionProcess.CheckStart();
		requestCanMakePayment();
	}

	private void OnBuyGold(IDictionary<string, object> args) {
		OnUIEventHandlerBase(args, true);
		string product_id;
		try {
			// ParseString gets the web-view error code for a missing key and for a value of the
			// wrong type; any exception ends the handler without starting a purchase.
			var keyErrors = new ParseStringErrCodes() {
				KeyNotFound = WebViewErrorCode.GoldShopBuyGoldProductIdNotFound,
				InvalidCast = WebViewErrorCode.GoldShopBuyGoldProductIdInvalidCast,
			};
			product_id = ParseString(args, "product_id", keyErrors);
		}
		catch ( Exception ) {
			// if catch exception on ParseXXX()
			return;
		}

		// Nothing is sent to the server until the terms-of-service purchase agreement returns
		// true; a refusal goes to the error page.
		checkPurchaseAgreement(product_id);
	}


	/////////////////////////////////////////////////
	// Send packet methods
	/////////////////////////////////////////////////
	private void requestCanMakePayment() {
		var request = new CanMakePayments.Request();
		openSendPacket( request, sendCanMakePaymentPacket );
	}
	private void sendCanMakePaymentPacket(CanMakePayments.Request request) {
		GARRIREXRacing.service.inGameStore.CanMakePayments(request, callbackCanMakePaymentPacket);
	}
	/// <summary>
	/// On Success, payment-allowed leads to the birthday prompt and then the pending-transaction
	/// wait; payment-refused shows GoldShopRefusePayment and then the error page. Other errors go
	/// to handleRequestError.
	/// </summary>
	private void callbackCanMakePaymentPacket(CanMakePayments.Response response, AsyncRequestError err) {
		if( err == AsyncRequestError.Success) {
			closeSendPacket();
			if(response.canMakePayments) {
				Action shop = ()=>{
					var transaction = GARRIREXRacing.service.pendingTransactionProcess;
					// A check that already finished with PendingTransactionBirthdayNotFound is
					// started again here, once the birthday prompt has returned true.
					if( transaction.result.state == PendingTransactionProcessService.ResultState.Success &&
						transaction.result.code == AsyncRequestError.PendingTransactionBirthdayNotFound) {
						transaction.CheckStart();
					}
					Action purchaseCheck = ()=>{
						requestShopsGoldsInfo();
					};
					// The coroutine is started by its string name, so the cancel button in its
					// wait dialog can stop it with StopCoroutine by the same name.
					StartCoroutine("waitForPendingTransaction", purchaseCheck);
				};
				inputBirthday(shop);
			}
			else {
				webController.ShowWebViewErrorDialog(WebViewErrorCode.GoldShopRefusePayment,
					delegate(ErrorDialogService.ButtonResult btn) {
						webController.ErrorPage(null);
					}); 
			}
		}
		else {
			handleRequestError(err);
		}
	}
	private void inputBirthday(Action action) {
		// The given action runs only when InputBirthday reports true; otherwise the error page is
		// shown instead.
		GARRIREXRacing.service.termsOfService.InputBirthday(delegate(bool input) {
			if(input) {
				action();
			}
			else {
				webController.ErrorPage(null);
			}
		});
	}
	/// <summary>
	/// Polls the pending-transaction result once per frame while its state is Process, then runs
	/// the action only if the final code is Success. Unauthorized leads to the title page, and any
	/// other code to a cancel-button dialog and the error page.
	/// </summary>
	private IEnumerator waitForPendingTransaction(Action action) {
		bool dialog = false;
		var transaction = GARRIREXRacing.service.pendingTransactionProcess;
		var elapsed = 0f;
		while( transaction.result.state == PendingTransactionProcessService.ResultState.Process) {
			elapsed += UnityEngine.Time.unscaledDeltaTime;
			// Unscaled time is used, so game time scaling does not affect it. The wait dialog
			// appears only after 0.5 s; at 60 fps that is about 30 frames of silent waiting, and a
			// check that ends sooner shows no dialog.
			if(elapsed < 0.5f) {
				yield return null;
				continue;
			}
			if(!dialog) {
				GARRIREXRacing.service.errorDialog.ShowWaitMessage(22202, delegate(ErrorDialogService.ButtonResult btn) {
					// cancel
					StopCoroutine("waitForPendingTransaction");
					webController.ErrorPage(null);
				});
				dialog = true;
			}
			yield return null;
		}
		if(dialog) {
			GARRIREXRacing.service.errorDialog.CloseMessage();
		}

		// The code is read only after the loop, when the state is no longer Process.
		var code = transaction.result.code;
		if(code == AsyncRequestError.Success) {
			action();
		}
		else if(code == AsyncRequestError.HttpProtocolUnauthorized) {
			webController.ShowAsyncRequestErrorDialog(code, delegate(ErrorDialogService.ButtonResult btn) {
				webController.TitlePage();
			});
		}
		else {
			webController.ShowAsyncRequestErrorDialogCancelButton(code, ()=>{
				webController.ErrorPage(null);
			});
		}
	}
	private void requestShopsGoldsInfo() {
		var request = new ShopsGetGoldsInfo.Request();
		request.birthday = GARRIREXRacing.service.termsOfService.GetBirthday();
		// Cleared before sending, so only a response from this request can be used by the
		// product-data step.
		goldsInfoResponse = null;
		openSendPacket( request, sendShopsGoldsInfoPacket );
	}
	private void sendShopsGoldsInfoPacket(ShopsGetGoldsInfo.Request request) {
		GARRIREXRacing.service.bsConnection.ShopsGetGoldsInfo(request, callbackShopsGoldsInfoPacket);
	}
	private void callbackShopsGoldsInfoPacket(ShopsGetGoldsInfo.Response response, AsyncRequestError err) {
		if( err == AsyncRequestError.Success) {
			closeSendPacket();
			goldsInfoResponse = response;
			// The server's product ID list is passed to the store; an empty list ends on the
			// GoldShopNoProducts dialog.
			if(response.productId.Length > 0) {
				requestGameStoreProductData(response.productId);
			}
			else {
				webController.ShowWebViewErrorDialog(WebViewErrorCode.GoldShopNoProducts,
					delegate(ErrorDialogService.ButtonResult btn) {
						webController.ErrorPage(null);
					});
			}
		}
		else if(isLANDALINError(err)) {
			closeSendPacket();
			webController.ShowAsyncRequestErrorDialog(err, delegate(ErrorDialogService.ButtonResult btn) {
				webController.ErrorPage(null);
			});
		}
		else {
			handleRequestError(err);
		}
	}

	private void requestGameStoreProductData(string[] productId) {
		var request = new RequestProductData.Request();
		request.productId = productId;
		openSendPacket( request, sendGameStoreProductDataPacket );
	}
	private void sendGameStoreProductDataPacket(RequestProductData.Request request) {
		GARRIREXRacing.service.inGameStore.RequestProductData(request, callbackGameStoreProductDataPacket);
	}
	private void callbackGameStoreProductDataPacket(RequestProductData.Response response, AsyncRequestError err) {
		if( err == AsyncRequestError.Success) {
			closeSendPacket();
			if(response.products.Length > 0) {
				// The page JSON combines player data, the raw server gold info saved in
				// goldsInfoResponse, and the store's product data.
				var json = ViewJson.Converter.ToShopGoldInfo(GARRIREXRacing.instance.playerData, goldsInfoResponse.raw, response);
				webController.NextPage(json);
			}
			else {
				webController.ShowWebViewErrorDialog(WebViewErrorCode.GoldShopNoProducts,
					delegate(ErrorDialogService.ButtonResult btn) {
						webController.ErrorPage(null);
					});
			}
			goldsInfoResponse = null;
		}
		else if(err == AsyncRequestError.InGameStoreRequestProductDataFaild) {
			closeSendPacket();
			// A non-empty error message from the store is shown directly; otherwise a generic
			// dialog is built from the error code.
			if(response != null && !string.IsNullOrEmpty(response.errorMessage)) {
				webController.ShowErrorDialog(string.Empty, response.errorMessage, ()=>{
					webController.ErrorPage(null);
				});
			}
			else {
				webController.ShowAsyncRequestErrorDialog(err, delegate(ErrorDialogService.ButtonResult btn) {
					webController.ErrorPage(null);
				});
			}
		}
		else {
			handleRequestError(err);
		}
	}
	
	
	private void checkPurchaseAgreement (string product_id) {
		GARRIREXRacing.service.termsOfService.CheckPurchase(delegate(bool agreement) {
			if(agreement) {
				requestShopsBeforeBuyGold(product_id);
			}
			else {
				webController.ErrorPage(null);
			}
		});
	}

	private void requestShopsBeforeBuyGold(string product_id) {
		var request = new ShopsBeforeBuyGold.Request();
		request.productId = product_id;
		openSendPacket( request, sendShopsBeforeBuyGoldPacket );
	}
	private void sendShopsBeforeBuyGoldPacket(ShopsBeforeBuyGold.Request request) {
		GARRIREXRacing.service.bsConnection.ShopsBeforeBuyGold(request, callbackShopsBeforeBuyGoldPacket);
	}
	private void callbackShopsBeforeBuyGoldPacket(ShopsBeforeBuyGold.Response response, AsyncRequestError err) {
		if( err == AsyncRequestError.Success) {
			closeSendPacket();
			// Always buys a quantity of 1, passing on the product ID and payload returned by the
			// server pre-check.
			requestGameStorePurchaseProduct(response.productId, 1, response.payload);
		}
		else {
			handleRequestError(err);
		}
	}
	
	private void requestGameStorePurchaseProduct(string productID, int quantity, string payload) {
		// While a transaction ID is held, the call returns without sending anything.
		if(transactionIdentifier == null) {
			var request = new PurchaseProduct.Request();
			request.productIdentifier = productID;
			request.quantity = quantity;
			request.payload = payload;
			openSendPacket( request, sendGameStorePurchaseProductPacket );
		}
	}
	private void sendGameStorePurchaseProductPacket(PurchaseProduct.Request request) {
		GARRIREXRacing.service.inGameStore.PurchaseProduct(request, callbackGameStorePurchaseProductPacket);
	}
	private void callbackGameStorePurchaseProductPacket(PurchaseProduct.Response response, AsyncRequestError err) {
		if( err == AsyncRequestError.Success) {
			closeSendPacket();
			// Only status Ok records the transaction ID and goes on to the server buy; any other
			// status goes to the error page with no ID stored.
			if(response.status == PurchaseProduct.Response.Status.Ok) {
				transactionIdentifier = response.transactionIdentifier;
				requestShopsBuyGold(response.productIdentifier, response.transactionReceipt, response.transactionReceipt2, response.currency, response.unitPrice);
			}
			else {
				webController.ErrorPage(null);
			}
		}
		else if(err == AsyncRequestError.InGameStoreRequestPurchaseFailed) {
			closeSendPacket();
			if(response != null && !string.IsNullOrEmpty(response.errorMessage)) {
				webController.ShowErrorDialog(string.Empty, response.errorMessage, ()=>{
					webController.ErrorPage(null);
				});
			}
			else {
				webController.ShowAsyncRequestErrorDialog(err, delegate(ErrorDialogService.ButtonResult btn) {
					webController.ErrorPage(null);
				});
			}
		}
		else {
			// Errors other than InGameStoreRequestPurchaseFailed go to the title page rather than
			// handleRequestError.
			webController.TitlePage();
		}
	}

	private void clearTransaction() {
		this.transactionIdentifier = null;
	}
	
	private void requestShopsBuyGold(string productId, string reciept, string reciept2, string currency, float unitPrice) {
		buyGold = 0;
		var request = new ShopsBuyGold.Request();
		request.productId = productId;
		// The transaction ID comes from the field set by the PurchaseProduct callback, not from a
		// parameter.
		request.transactionId = transactionIdentifier;
		request.receipt = reciept;
		request.receipt2 = reciept2;
		request.currency = currency;
		request.unitPrice = unitPrice;
		openSendPacket( request, sendShopsBuyGoldPacket );
	}
	private void sendShopsBuyGoldPacket(ShopsBuyGold.Request request) {
		recordCurrentTime();
		GARRIREXRacing.service.bsConnection.ShopsBuyGold(request, callbackShopsBuyGoldPacket);
	}
	private void callbackShopsBuyGoldPacket(ShopsBuyGold.Response response, AsyncRequestError err) {
		if( err == AsyncRequestError.Success) {
			closeSendPacket();
			// Verification starts 1.0 s after the buy response, using the verify_id, verify_key
			// and requestId the server returned.
			startRecordDelayExec(1.0f, ()=>{
				requestShopsVerifyBuyGold(response.productId, response.verify_id, response.verify_key, response.requestId, response.currency, response.unitPrice);
			});
		}
		else if(isLANDALINError(err)) {
			closeSendPacket();
			webController.ShowAsyncRequestErrorDialog(err, delegate(ErrorDialogService.ButtonResult btn) {
				clearTransaction();
				webController.ErrorPage(null);
			});
		}
		else {
			// On other errors the transaction ID is dropped through handleRequestError's callback,
			// so a later purchase can start.
			handleRequestError(err, ()=>{
				clearTransaction();
			});
		}
	}
	
	private void requestShopsVerifyBuyGold(string product_id, string id, string key, string request_id, string currency, float unitPrice) {
		var request = new ShopsVerifyBuyGold.Request();
		request.product_id = product_id;
		request.transaction_id = this.transactionIdentifier;
		request.verify_id = id;
		request.verify_key = key;
		request.requestId = request_id;
		request.currency = currency;
		request.unitPrice = unitPrice;
		request.reference = GARRIREXRacing.instance.playerData;
		openSendPacket( request, sendShopsVerifyBuyGoldPacket );
	}
	private void sendShopsVerifyBuyGoldPacket(ShopsVerifyBuyGold.Request request) {
		recordCurrentTime();
		GARRIREXRacing.service.bsConnection.ShopsVerifyBuyGold(request, callbackShopsVerifyBuyGoldPacket);
	}
	private void callbackShopsVerifyBuyGoldPacket(ShopsVerifyBuyGold.Response response, AsyncRequestError err) {
		if( err == AsyncRequestError.Success) {
			switch(response.result) {
				// The packet is not closed here; retrySendPacket is scheduled 2.0 s later,
				// repeating until the result leaves Process.
				case ShopsVerifyBuyGold.Response.Result.Process:
					startRecordDelayExec(2.0f, retrySendPacket);
					break;
				case ShopsVerifyBuyGold.Response.Result.Success:
					closeSendPacket();
					buyGold = response.buyGold;
					requestGameStoreFinishTransaction();
					break;
				// The store transaction is still finished, but buyGold stays at the 0 set in
				// requestShopsBuyGold.
				case ShopsVerifyBuyGold.Response.Result.FaildCanCloseTransaction:
					closeSendPacket();
					requestGameStoreFinishTransaction();
					break;
				case ShopsVerifyBuyGold.Response.Result.FaildNotCloseTransaction:
				{
					// The ID is cleared here and the store transaction is not finished; each
					// listed server error code maps to its own web-view code.
					transactionIdentifier = null;
					closeSendPacket();
					var errorCode = WebViewErrorCode.GoldShopVerifyUnexpectedError;
					// Codes not listed below keep GoldShopVerifyUnexpectedError.
					switch (response.errorCode) {
					case ShopsVerifyBuyGold.Response.ErrorCode.AppleServerError:
						errorCode = WebViewErrorCode.GoldShopVerifyAppleServerError;
						break;
					case ShopsVerifyBuyGold.Response.ErrorCode.AppleServerNoResponse:
						errorCode = WebViewErrorCode.GoldShopVerifyAppleServerNoResponse;
						break;
					case ShopsVerifyBuyGold.Response.ErrorCode.PluginBug:
						errorCode = WebViewErrorCode.GoldShopVerifyPluginBug;
						break;
					case ShopsVerifyBuyGold.Response.ErrorCode.InvalidProductId:
						errorCode = WebViewErrorCode.GoldShopVerifyProductIDError;
						break;
					case ShopsVerifyBuyGold.Response.ErrorCode.InvalidPublicKey:
						errorCode = WebViewErrorCode.GoldShopVerifyPublicKeyError;
						break;
					case ShopsVerifyBuyGold.Response.ErrorCode.Unknown:
						errorCode = WebViewErrorCode.GoldShopVerifyUnknown;
						break;
					}
					webController.ShowWebViewErrorDialog(errorCode,
						delegate(ErrorDialogService.ButtonResult btn) {
							webController.ErrorPage(null);
						});
					break;
				}
			}
		}
		else if(isLANDALINError(err)) {
			closeSendPacket();
			webController.ShowAsyncRequestErrorDialog(err, delegate(ErrorDialogService.ButtonResult btn) {
				clearTransaction();
				webController.ErrorPage(null);
			});
		}
		else {
			handleRequestError(err, ()=>{
				clearTransaction();
			});
		}
	}
	
	private void requestGameStoreFinishTransaction() {
		var request = new FinishPendingTransaction.Request();
		request.transactionIdentifier = transactionIdentifier;
		openSendPacket(request, sendGameStoreFinishTransactionPacket);
	}

	private void sendGameStoreFinishTransactionPacket(FinishPendingTransaction.Request request) {
		GARRIREXRacing.service.inGameStore.FinishPendingTransaction(request, callbackGameStoreFinishTransactionPacket);
	}
	
	private void callbackGameStoreFinishTransactionPacket(FinishPendingTransaction.Response response, AsyncRequestError err) {
		if( err == AsyncRequestError.Success) {
			closeSendPacket();
			clearTransaction();
			NextBuyGoldPage(buyGold);
		}
		else if(err == AsyncRequestError.InGameSrorePendingTransactionTransactionIdentifierNotFound) {
			closeSendPacket();
			clearTransaction();
			NextBuyGoldPage(0);
		}
		else {
			handleRequestError(err, ()=>{
				clearTransaction();
			});
		}
	}

	private void NextBuyGoldPage(int buy_gold) {
		var json = ViewJson.Converter.ToShopBuyGoldGold(GARRIREXRacing.instance.playerData, buy_gold);
		webController.NextPage(json);
	}

	/// <summary>
	/// True only for the two login errors; callers show their dialog and the error page instead of
	/// using handleRequestError.
	/// </summary>
	public static bool isLANDALINError(AsyncRequestError err) {
		return err == AsyncRequestError.GarrirexIdLoginUserNotFound || 
			err == AsyncRequestError.GarrirexIdLoginRetryOverLimit;
	}
	/// <summary>
	/// Enabling the component drops any held transaction ID, so the next purchase is not blocked by
	/// the guard in requestGameStorePurchaseProduct.
	/// </summary>
	private void OnEnable() {
		this.transactionIdentifier = null;
	}
	/////////////////////////////////////////////////
	// Override htmlControllerBase
	/////////////////////////////////////////////////
	public override void AddEventHandler() {
		// Registers both handlers on UIManagerScript by event ID; RemoveEventHandler below must
		// remove the same pairs.
		var manager = UIManagerScript.Instance;
		manager.AddEventHandler( eventIDShowShop, OnShowShop );
		manager.AddEventHandler( eventIDBuyGold, OnBuyGold );
	}
	public override void RemoveEventHandler() {
		var manager = UIManagerScript.Instance;
		manager.RemoveEventHandler( eventIDShowShop, OnShowShop );
		manager.RemoveEventHandler( eventIDBuyGold, OnBuyGold );
	}
}
