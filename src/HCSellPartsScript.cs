/*
 * Drives the parts-selling screens of a web view. Each UI event handler parses the page arguments,
 * works on one cached ViewJson.SaleParts object, and answers with a JSON page through
 * webController.NextPage. The cache is filled asynchronously: requestGetSellPartsInfo nulls it and
 * sends a packet, the callback stores the converted response, and the list handler waits in a
 * coroutine until it is non-null before rendering. Selecting, clearing and confirming all act on
 * that same cache, and selling sends the selected have IDs and replaces the cache with the list
 * from the server's answer. The chosen category is kept in selectCategory and combined with sort
 * settings stored in OutGamePlayerPrefs.sellParts.
 */
using System.Collections;
using System.Collections.Generic;
using ViewJson;

public class HCSellPartsScript : htmlSortControllerBase
{
    [UIEvent(TABLET)]
    private const string eventIDTop = "OnSellTop";
    [UIEvent(TABLET)]
    private const string eventIDList = "OnSellPartsList";
    [UIEvent(TABLET)]
    private const string eventIDChangeSelect = "OnChangeSellPartsSelect";
    [UIEvent(TABLET)]
    private const string eventIDRemoveSelect = "OnRemoveAllSellParts";
    [UIEvent(TABLET)]
    private const string eventIDConfirm = "OnSellPartsConfirm";
    [UIEvent(TABLET)]
    private const string eventIDSell = "OnSellParts";

    /// <summary>
    /// Cached sale list together with its selection state. Null means no response has arrived yet,
    /// and both the coroutine wait and the handlers' null checks depend on that.
    /// </summary>
    private ViewJson.SaleParts salePartsInfo;
    /// <summary>
    /// Category carried between list requests. GetPartsSort copies it into every sort set it
    /// builds, and it is reset to All on a fresh list load and before a sale.
    /// </summary>
    private PlayerDataScript.PartsPowerUpCategory selectCategory;

    #region	WebViewイベント

    private void OnSellTop(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, true);

        string json = Converter.ToSaleTop(GARRIREXRacing.instance.playerData);

        webController.NextPage(json);
    }

    private void OnPartsList(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, true);

        // ソートの情報が設定されていない場合
        if (!ContainsPartsSortArguments(args))
        {
            // With no sort arguments this is treated as a fresh entry to the list. The category
            // goes back to All before GetPartsSort reads it, and a new server fetch starts, which
            // nulls the cache.
            resetSelectCategory();
            requestGetSellPartsInfo();
        }

        // The sort is read after the possible reset, so the saved set carries the current
        // category. It is then persisted so that later GetPartsSort(null) calls rebuild the same
        // settings.
        PartsSortSet sort = GetPartsSort(args);
        SavePartsSort(sort);

        // If the cache is already filled (sort arguments given, so no new fetch), the coroutine
        // runs the action on its first step. Otherwise it waits frame by frame for the callback to
        // store the response.
        StartCoroutine(waitGetSellPartsInfo(() =>
        {
            string json = Converter.ToSalePartsSelect(salePartsInfo, sort.Category, sort.Sort, sort.Order);
            webController.NextPage(json);
        }));
    }

    private void OnPartsChangeSelect(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, true);

        if (salePartsInfo != null)
        {
            int haveId;
            bool selected;

            // The error-code values are assigned field by field with no constructor, so every
            // field must be set before they can be passed. Any exception from either parse ends
            // the handler without sending a page.
            try
            {
                ParseIntErrorCodes intErrors;
                intErrors.KeyNotFound = WebViewErrorCode.SellPartsSelectHaveIdNotFound;
                intErrors.InvalidCast = WebViewErrorCode.SellPartsSelectHaveIdInvalidCast;
                intErrors.Overflow = WebViewErrorCode.SellPartsSelectHaveIdOverflow;
                haveId = ParseInt(args, "have_id", intErrors, true);
                ParseBoolErrorCodes boolErrors;
                boolErrors.KeyNotFound = WebViewErrorCode.SellPartsSelectSelectedNotFound;
                boolErrors.InvalidCast = WebViewErrorCode.SellPartsSelectSelectedInvalidCast;
                selected = ParseBool(args, "selected", boolErrors, true);
            }
            catch (System.Exception)
            {
                return;
            }

            // Select updates the selection for this have ID inside the cached object. The returned
            // schema describes only that change, and it is converted and sent back.
            ViewJson.Schema.SalePartsSelectChanged schema = salePartsInfo.Select(haveId, selected);
            string json = Converter.ToSalePartsSelectChanged(schema);

            webController.NextPage(json);
        }
        else
        {
            showSalePartsInfoNull();
        }
    }

    private void OnPartsRemoveSelect(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, true);

        if (salePartsInfo != null)
        {
            salePartsInfo.ClearAllSelected();

            // A null payload is passed after clearing, because no new data comes with this page.
            webController.NextPage(null);
        }
        else
        {
            showSalePartsInfoNull();
        }
    }

    private void OnPartsConfirm(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, true);

        if (salePartsInfo != null)
        {
            string json = Converter.ToSalePartsConfirm(salePartsInfo);

            webController.NextPage(json);
        }
        else
        {
            showSalePartsInfoNull();
        }
    }

    private void OnPartsSell(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, true);

        if (salePartsInfo != null)
        {
            // Resetting here means the list shown after the sale uses the All category, whether
            // this method or callbackSellPartsPacket renders it.
            resetSelectCategory();

            int[] sellHaveIdArray = salePartsInfo.selectedPartsHaveIdArray;
            // With nothing selected, no packet is sent and the current list is simply rendered
            // again with the saved sort.
            if (sellHaveIdArray.Length > 0)
            {
                // The sell sound plays when the request starts, before the server answers.
                webController.PlaySE(WebController.SE.Sell);
                requestSellParts(sellHaveIdArray);
            }
            else
            {
                PartsSortSet sort = GetPartsSort(null);
                string json = Converter.ToSalePartsSelect(salePartsInfo, sort.Category, sort.Sort, sort.Order);
                webController.NextPage(json);
            }
        }
        else
        {
            showSalePartsInfoNull();
        }
    }

    #endregion

    #region	パケット送受信

    private void requestGetSellPartsInfo()
    {
        // Clearing the cache first makes waitGetSellPartsInfo wait for this request's response
        // instead of using the older list.
        salePartsInfo = null;

        JalvoDex.Protocol.SalesGetPartsInfo.Request request = new JalvoDex.Protocol.SalesGetPartsInfo.Request();
        request.reference = GARRIREXRacing.instance.playerData;

        openSendPacket(request, sendGetSellPartsInfoPacket);
    }

    private void sendGetSellPartsInfoPacket(JalvoDex.Protocol.SalesGetPartsInfo.Request request)
    {
        GARRIREXRacing.service.bsConnection.SalesGetPartsInfo(request, callbackGetSellPartsInfoPacket);
    }

    private void callbackGetSellPartsInfoPacket(JalvoDex.Protocol.SalesGetPartsInfo.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.NoError)
        {
            closeSendPacket();

            // On an error the cache stays null, so a waiting coroutine keeps looping.
            salePartsInfo = Converter.GetSaleParts(response);
        }
        else
        {
            handleRequestError(err);
        }
    }

    /// <summary>
    /// Yields once per frame until salePartsInfo is non-null, then runs the action.
    /// </summary>
    private IEnumerator waitGetSellPartsInfo(System.Action action)
    {
        while (salePartsInfo == null)
        {
            yield return null;
        }

        action();
    }

    private void requestSellParts(int[] ids)
    {
        JalvoDex.Protocol.SalesSaleParts.Request request = new JalvoDex.Protocol.SalesSaleParts.Request();
        request.haveId = ids;
        request.reference = GARRIREXRacing.instance.playerData;

        openSendPacket(request, sendSellPartsPacket);
    }

    private void sendSellPartsPacket(JalvoDex.Protocol.SalesSaleParts.Request request)
    {
        GARRIREXRacing.service.bsConnection.SalesSaleParts(request, callbackSellPartsPacket);
    }

    private void callbackSellPartsPacket(JalvoDex.Protocol.SalesSaleParts.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.NoError)
        {
            closeSendPacket();

            // The cache is replaced by whatever GetSaleParts builds from the sale response, and
            // then it is rendered with the saved sort.
            salePartsInfo = ViewJson.Converter.GetSaleParts(response);

            PartsSortSet sort = GetPartsSort(null);
            string json = Converter.ToSalePartsSelect(salePartsInfo, sort.Category, sort.Sort, sort.Order);
            webController.NextPage(json);
        }
        else
        {
            handleRequestError(err);
        }
    }

    #endregion

    #region ソート

    /// <summary>
    /// Loads the saved sort preferences, forces the category to selectCategory, and then lets
    /// ParsePartsSortArguments apply any page arguments on top. Callers pass null when there are no
    /// page arguments.
    /// </summary>
    private PartsSortSet GetPartsSort(IDictionary<string, object> args)
    {
        PartsSortSet sort;
        processLoadPartsSort(out sort, OutGamePlayerPrefs.sellParts);
        sort.Category = selectCategory;

        return ParsePartsSortArguments(args, sort);
    }

    private void SavePartsSort(PartsSortSet sort)
    {
        // The ref argument lets processSavePartsSort write straight into
        // OutGamePlayerPrefs.sellParts. The category is mirrored into selectCategory for the next
        // GetPartsSort.
        processSavePartsSort(sort, ref OutGamePlayerPrefs.sellParts);

        selectCategory = sort.Category;
    }

    private void resetSelectCategory()
    {
        selectCategory = PlayerDataScript.PartsPowerUpCategory.All;
    }

    #endregion

    private void showSalePartsInfoNull()
    {
    }

    /// <summary>
    /// Dropping the cache on disable means the next visit does not start from the earlier list and
    /// its selection.
    /// </summary>
    private void OnDisable()
    {
        salePartsInfo = null;
    }

    /// <summary>
    /// Each event ID constant is paired with its handler here, and RemoveEventHandler must undo
    /// exactly these pairs.
    /// </summary>
    public override void AddEventHandler()
 	{
        UIManagerScript uiManager = UIManagerScript.Instance;
        uiManager.AddEventHandler(eventIDTop, OnSellTop);
        uiManager.AddEventHandler(eventIDList, OnPartsList);
        uiManager.AddEventHandler(eventIDChangeSelect, OnPartsChangeSelect);
        uiManager.AddEventHandler(eventIDRemoveSelect, OnPartsRemoveSelect);
        uiManager.AddEventHandler(eventIDConfirm, OnPartsConfirm);
        uiManager.AddEventHandler(eventIDSell, OnPartsSell);
 	}
    
    public override void RemoveEventHandler()
    {
        UIManagerScript uiManager = UIManagerScript.Instance;
        uiManager.RemoveEventHandler(eventIDTop, OnSellTop);
        uiManager.RemoveEventHandler(eventIDList, OnPartsList);
        uiManager.RemoveEventHandler(eventIDChangeSelect, OnPartsChangeSelect);
        uiManager.RemoveEventHandler(eventIDRemoveSelect, OnPartsRemoveSelect);
        uiManager.RemoveEventHandler(eventIDConfirm, OnPartsConfirm);
        uiManager.RemoveEventHandler(eventIDSell, OnPartsSell);
    }
}
