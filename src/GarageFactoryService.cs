/*
 * Loads a garage model asynchronously from an asset bundle named after the id, then instantiates
 * the bundle's main asset. Outside the debug path, the version table supplies the version and CRC.
 * Pending loads are tracked per request, so Cancel can forward to AssetBundleLoadService and a
 * cancelled load's callback is dropped.
 */
using UnityEngine;
using System.Collections.Generic;

// ガレージのモデル: アセットバンドル Garage%06d.unity3d の mainAsset を生成する (WheelFactoryService と同じ手順)
[RequireComponent(typeof(AssetBundleLoadService))]
public class GarageFactoryService : MonoBehaviour, IAsyncRequest<GarageFactoryService.RequestContext, GarageFactoryService.ResultContext>
{
	public class RequestContext
	{
		public int id;
	}

	public class ResultContext
	{
		public GameObject garage;
	}

	private Dictionary<RequestContext, AssetBundleLoadService.RequestContext> requestList = new Dictionary<RequestContext, AssetBundleLoadService.RequestContext>();

	public void Request(RequestContext req, AsyncCallback<ResultContext> callback)
	{
		var	pathService			= GetComponent<AssetBundlePathService>();
		var	versionCheckService	= GetComponent<AssetBundleVersionCheckService>();
		var	rv		= new ResultContext();
		var	load	= new AssetBundleLoadService.RequestContext();
		var	filename	= MakeAssetBundleFilename(req.id);

		if (!pathService.isDebugPathUsed)
		{
			// Without a fetched version table or an entry for this file, the callback runs at once
			// with an error and nothing loads.
			if (versionCheckService.version == null) { callback(rv, AsyncRequestError.AssetBundleVersionCheckFaild); return; }
			if (!versionCheckService.version.table.ContainsKey(filename)) { callback(rv, AsyncRequestError.AssetBundleVersionCheckNotFound); return; }
			load.assetVersion	= versionCheckService.version.table[filename].version;
			// A CRC string that fails to parse leaves load.crc at 0.
			uint.TryParse(versionCheckService.version.table[filename].crc, out load.crc);
		}
		load.url	= pathService.GetAssetBundleURL(filename);

		requestList[req]	= load;
		GetComponent<AssetBundleLoadService>().Request(load, (c, err) => {
			// If Cancel already removed the entry, the late result is discarded and the caller's
			// callback never runs.
			if (!requestList.Remove(req))
				return;
			if (err == AsyncRequestError.Success)
				rv.garage	= (GameObject)Object.Instantiate(c.assetBundle.mainAsset);
			callback(rv, err);
		});
	}

	public bool Cancel(RequestContext req)
	{
		AssetBundleLoadService.RequestContext load;
		if (requestList.TryGetValue(req, out load))
		{
			GetComponent<AssetBundleLoadService>().Cancel(load);
			requestList.Remove(req);
		}
		// Returns true even when nothing was pending.
		return true;
	}

	public static string MakeAssetBundleFilename(int id)
	{
		// d6 zero-pads to six digits, so id 42 gives Garage000042.unity3d.
		return "Garage" + id.ToString("d6") + ".unity3d";
	}
}
