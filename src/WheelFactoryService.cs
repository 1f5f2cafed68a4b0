/*
 * Loads a wheel model from an asset bundle by numeric ID and returns an instantiated GameObject
 * through a callback. Request checks the required services and, unless the debug path is in use,
 * reads version and CRC for the bundle file. It then records a WorkContext in requestList and
 * forwards the load to AssetBundleLoadService. Cancel removes the matching work so a late result
 * is ignored. Static helpers build file names from the ID, and Disassemble pairs a GameObject with
 * its bundle file name.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

[RequireComponent(typeof(AssetBundleLoadService))]
public class WheelFactoryService : MonoBehaviour,IAsyncRequest<WheelFactoryService.RequestContext, WheelFactoryService.ResultContext>
{
	#region request and work class def

	public class RequestContext
	{
		public int wheelId;
	}

	public class ResultContext
	{
		public GameObject wheel;
	}

	protected class WorkContext
	{
		public RequestContext request;
		public AssetBundleLoadService.RequestContext assetBundleRequest;
	}

	/// <summary>
	/// Pending work. The load callback acts only on entries still in this list, which is how Cancel
	/// suppresses results.
	/// </summary>
	private List<WorkContext> requestList = new List<WorkContext>();

	#endregion

	public void	Request(RequestContext req, AsyncCallback<ResultContext> callback)
	{
		var	assetBundleService	= GetComponent<AssetBundleLoadService>();
		var	versionCheckService	= GetComponent<AssetBundleVersionCheckService>();
		var	pathService			= GetComponent<AssetBundlePathService>();

		var	rv	= new ResultContext();
		var	assetVersion	= 0;
		var	assetCrc	= (uint)0;
		var	filename	= default(string);
		
		// Each early failure still calls back, with an empty ResultContext whose wheel is null.
		if(req == null)
		{
			if(callback != null) callback( rv, AsyncRequestError.CarFactoryRequestNull);
			return;
		}
		if(pathService == null)
		{
			if(callback != null) callback( rv, AsyncRequestError.AssetBundlePathServiceNotFound);
			return;
		}

		// With the debug path, version and CRC stay 0 and the version table is not consulted.
		if(!pathService.isDebugPathUsed)
		{

			filename	= MakeAssetBundleFilename(req.wheelId);
			
			if(versionCheckService == null)
			{
				if(callback != null) callback( rv, AsyncRequestError.AssetBundleVersionCheckServiceNotFound );
				return;
			}
			if(versionCheckService.version == null)
			{
				if(callback != null) callback( rv, AsyncRequestError.AssetBundleVersionCheckFaild );
				return;
			}
			
			if(!versionCheckService.version.table.ContainsKey(filename))
			{
				versionCheckService.version.PrintVersion();
				
				if(callback != null) callback( rv, AsyncRequestError.AssetBundleVersionCheckNotFound);
				return;
			}
	
			assetVersion	= versionCheckService.version.table[filename].version;
			// An unparsable CRC string leaves assetCrc at 0, since TryParse outputs 0 on failure.
			uint.TryParse(versionCheckService.version.table[filename].crc, out assetCrc);
		}

		var	work	= new WorkContext();
	
		// Added before the load starts, so Cancel can find it and the callback's Contains check
		// passes.
		requestList.Add(work);

		work.request	= req;
		work.assetBundleRequest				= new AssetBundleLoadService.RequestContext();
		work.assetBundleRequest.url			= MakeDownloadURL(req.wheelId);
		work.assetBundleRequest.assetVersion	= assetVersion;
		work.assetBundleRequest.crc			= assetCrc;
		assetBundleService.Request( work.assetBundleRequest, (c,err)=>{
			// Results for cancelled work are dropped without a callback.
			if( requestList.Contains( work ) )
			{
				if(err == AsyncRequestError.Success)
				{
					rv.wheel	= Instantiate( c.assetBundle );
	
					if(callback != null) {
						requestList.Remove(work);
						callback(rv, err);
					}
				}
				else
				{
					if(callback != null) {
						requestList.Remove(work);
						callback(rv, err);
					}
				}
			}
			
		});
	}

	public bool	Cancel( RequestContext req )
	{
		var		assetBundleService	= GetComponent<AssetBundleLoadService>();
		WorkContext	reqFound	= null;
		// If the same RequestContext is queued twice, the last match is cancelled. The method
		// returns true whether or not anything was found.
		foreach(var e in requestList)
			if(e.request == req)
				reqFound	= e;
			
		if(reqFound != null)
		{
			if(assetBundleService != null)
				assetBundleService.Cancel( reqFound.assetBundleRequest );
			requestList.Remove( reqFound );
		}
		return true;
	}

	private GameObject	Instantiate(AssetBundle mainAsset)
	{
		// Instantiates the bundle's mainAsset and casts it to GameObject.
		return (GameObject)Object.Instantiate( mainAsset.mainAsset );
	}

	protected string	MakeDownloadURL(int id)
	{
		string	rv	= null;
		// Yields null when the global path service is absent; the URL is passed on to the load
		// request as is.
		if(BNGRacing.service.assetBundlePath != null)
			rv	= BNGRacing.service.assetBundlePath.GetAssetBundleURL(MakeAssetBundleFilename(id), false);

		return rv;
	}

	public static string GetName(int id)
	{
		// The ID is zero-padded to six digits: 42 gives Wheel000042, so its bundle file is
		// Wheel000042.unity3d.
		return "Wheel" + id.ToString("d6");
	}
	public static string MakeAssetBundleFilename(int id)
	{
		return GetName(id) + ".unity3d";
	}
	public static string MakePrefabFilename(int id)
	{
		return GetName(id) + ".prefab";
	}

	public class DisassembleInput
	{
		public int	id;
		public GameObject	gameObject;
	}

	public class DisassembleOutput
	{
		public string	filename;
		public Object	mainAsset;
		public Object[]	assetArray;
		public Dictionary<string,string> textAssetDic;
	}

	/// <summary>
	/// WheelFactoryServiceで作られたGameObjectを配布するAssetBundle化用に、
	/// 分解する
	/// </summary>
	/// <param name="input">Input.</param>
	public static DisassembleOutput	Disassemble(DisassembleInput input)
	{
		// Only filename and mainAsset are filled; assetArray and textAssetDic stay null.
		var	rv	= new DisassembleOutput{
			filename	= MakeAssetBundleFilename( input.id ),
			mainAsset	= input.gameObject
		};
		return rv;
	}

	public static DisassembleOutput	DisassembleVersionCheck(DisassembleInput input)
	{
		// Returns exactly what Disassemble returns for the same input.
		return Disassemble (input);
	}



}
