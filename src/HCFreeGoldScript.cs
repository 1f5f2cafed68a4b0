/*
 * Handles the free-gold screen. One event opens the offer wall through tapjoyService, and the
 * other tells the page whether the offers were opened before. The player id is passed to the
 * service only once per process, guarded by a static flag that all instances share.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class HCFreeGoldScript : htmlControllerBase
{
	private const string eventIDShowOffers = "OnShowTapjoyOffers";
	private const string eventIDGetAccess = "OnGetTapjoyAccessed";

	private void OnShowOffers(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);

		TapjoyService tapjoyService = GARRIREXRacing.service.tapjoyService;
		if (!isSetPlayerID)
		{
			tapjoyService.SetPlayerID(webController.GetPlayerID());
			isSetPlayerID = true;
		}

		// The callback turns the result into NextPage on success or ErrorPage on any error.
		tapjoyService.ShowOfferWall( (error) => {
			if (error == AsyncRequestError.None)
			{
				webController.NextPage(null);
			}
			else
			{
				webController.ErrorPage(null);
			}
		} );
	}

	private void OnGetTapjoyAccess(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, false);

		// The flag is read before it is set to true, so the first call answers {"accessed":false}
		// and later calls answer true.
		bool accessed = OutGamePlayerPrefs.tapjoyAccess;

		StringBuilder json = new StringBuilder(64);
		json.Append("{");
		json.Append("\"accessed\":").Append(accessed.ToJsonString());
		json.Append("}");
		webController.NextPage(json.ToString());

		OutGamePlayerPrefs.tapjoyAccess = true;
	}

	private static Action<AsyncRequestError> tu;
	private static bool isSetPlayerID = false;

	public override void AddEventHandler()
	{
		UIManagerScript ui = UIManagerScript.Instance;
		ui.AddEventHandler(eventIDShowOffers, OnShowOffers);
		ui.AddEventHandler(eventIDGetAccess, OnGetTapjoyAccess);
	}

	public override void RemoveEventHandler()
	{
		UIManagerScript ui = UIManagerScript.Instance;
		ui.RemoveEventHandler(eventIDShowOffers, OnShowOffers);
		ui.RemoveEventHandler(eventIDGetAccess, OnGetTapjoyAccess);
	}
}
