/*
 * Asynchronous contract for in-app purchases: checking whether payments are possible, fetching
 * product data, purchasing, and finishing a pending transaction, each answering through a
 * callback.
 */
using InGameStore.Protocol;

// アプリ内課金サービス (HCGoldShopScript から使う)
public interface IInGameStoreService
{
	void CanMakePayments(CanMakePayments.Request req, AsyncCallback<CanMakePayments.Response> callback);
	void RequestProductData(RequestProductData.Request req, AsyncCallback<RequestProductData.Response> callback);
	void PurchaseProduct(PurchaseProduct.Request req, AsyncCallback<PurchaseProduct.Response> callback);
	void FinishPendingTransaction(FinishPendingTransaction.Request req, AsyncCallback<FinishPendingTransaction.Response> callback);
}
