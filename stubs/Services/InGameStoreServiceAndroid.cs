// Stand-in for the Google Play billing service InGameStoreServiceAndroid (not the real store): payments can't be made
// (CanMakePayments answers false), there are no products, nothing is ever paid and there is no pending transaction.
using UnityEngine;
using InGameStore.Protocol;

public class InGameStoreServiceAndroid : MonoBehaviour, IInGameStoreService
{
	public void CanMakePayments(CanMakePayments.Request req, AsyncCallback<CanMakePayments.Response> callback)
	{
		callback(new CanMakePayments.Response { canMakePayments = false }, AsyncRequestError.Success);
	}

	public void RequestProductData(RequestProductData.Request req, AsyncCallback<RequestProductData.Response> callback)
	{
		var res = new RequestProductData.Response { products = new RequestProductData.Response.Product[0], errorMessage = "Billing is not available." };
		callback(res, AsyncRequestError.InGameStoreRequestProductDataFaild);
	}

	public void PurchaseProduct(PurchaseProduct.Request req, AsyncCallback<PurchaseProduct.Response> callback)
	{
		var res = new PurchaseProduct.Response { status = InGameStore.Protocol.PurchaseProduct.Response.Status.Failed, errorMessage = "Billing is not available." };
		callback(res, AsyncRequestError.InGameStoreRequestPurchaseFailed);
	}

	public void FinishPendingTransaction(FinishPendingTransaction.Request req, AsyncCallback<FinishPendingTransaction.Response> callback)
	{
		callback(new FinishPendingTransaction.Response(), AsyncRequestError.InGameSrorePendingTransactionTransactionIdentifierNotFound);
	}
}
