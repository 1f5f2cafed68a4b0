/*
 * Loads a stage's model from its own asset bundle and builds it, and also packs a model GameObject
 * into the parts its bundle build needs. Request derives the bundle name from the model name and
 * takes version and CRC from the version check service unless the path service uses its debug
 * path. It then loads the bundle and has Instantiate clone the bundle's main asset and apply the
 * JSON text asset stored under the matching name. Disassemble writes that JSON under the same
 * naming rule, so loading works only if both sides add the "StageModel_" prefix the same way.
 */
using UnityEngine;
using System.Collections.Generic;

//--------------------------------------------------------------------------
public class StageModelFactoryService : MonoBehaviour, IAsyncRequest<StageModelFactoryService.RequestContext, StageModelFactoryService.ResultContext>
{
	//--------------------------------------------------------------------------
	// リクエスト
	//--------------------------------------------------------------------------
	public class RequestContext
	{
		/// <summary>
		/// Model name as read from the stage bundle's text asset; it may come with or without the
		/// "StageModel_" prefix.
		/// </summary>
		public string modelName;
	};

	//--------------------------------------------------------------------------
	// レスポンス
	//--------------------------------------------------------------------------
	public class ResultContext
	{
		/// <summary>
		/// Null unless the bundle load succeeded.
		/// </summary>
		public GameObject model;
	};

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	public void Request(RequestContext requestContext, AsyncCallback<ResultContext> callback)
	{
		// Same lookups and checks as StageFactoryService.Request, except that the bundle name
		// comes from the model name rather than a stage id.
		AssetBundleLoadService assetBundleLoadService		= GetComponent<AssetBundleLoadService>();
		AssetBundleVersionCheckService assetBundleCheckService = GetComponent<AssetBundleVersionCheckService>();
		AssetBundlePathService assetBundlePathService		= GetComponent<AssetBundlePathService>();

		ResultContext result = new ResultContext();
		
		int assetVersion	= 0;
		uint crc			= 0;
		string filename		= null;
		if (assetBundlePathService == null) {
			if (callback != null) {
				callback(result, AsyncRequestError.AssetBundlePathServiceNotFound);
			}
			return;
		}
		if (!assetBundlePathService.isDebugPathUsed) {
			// E.g. the model names "Desert" and "StageModel_Desert" both give
			// "StageModel_Desert.unity3d", the key looked up in the version table.
			filename = MakeAssetBundleFilename(requestContext.modelName);
			if (assetBundleCheckService == null) {
				if (callback != null) {
					callback(result, AsyncRequestError.AssetBundleVersionCheckServiceNotFound);
				}
				return;
			}
			if (assetBundleCheckService.version == null) {
				if (callback != null) {
					callback(result, AsyncRequestError.AssetBundleVersionCheckFaild);
				}
				return;
			}
			if (!assetBundleCheckService.version.table.ContainsKey(filename)) {
				assetBundleCheckService.version.PrintVersion();
				if (callback != null) {
					callback(result, AsyncRequestError.AssetBundleVersionCheckNotFound);
				}
				return;
			}
			assetVersion = assetBundleCheckService.version.table[filename].version;
			// A CRC string that does not parse leaves crc at 0.
			uint.TryParse(assetBundleCheckService.version.table[filename].crc, out crc);
		}

		AssetBundleLoadService.RequestContext assetBundleLoadServiceRequestContext = new AssetBundleLoadService.RequestContext();
		assetBundleLoadServiceRequestContext.url		  = MakeDownloadURL(requestContext.modelName);
		assetBundleLoadServiceRequestContext.assetVersion = assetVersion;
		assetBundleLoadServiceRequestContext.crc = crc;
		// The callback gets the load service's error code either way; the model is built only on
		// success.
		assetBundleLoadService.Request(assetBundleLoadServiceRequestContext, (mainContext, mainErr) => {
			if (mainErr == AsyncRequestError.Success) {
				result.model = Instantiate(mainContext.assetBundle);
			}
			if (callback != null) {
				callback(result, mainErr);
			}
		});
	}

	//--------------------------------------------------------------------------
	// ステージのモデルを生成する
	//--------------------------------------------------------------------------
	protected GameObject Instantiate(AssetBundle assetBundle)
	{
		// The clone is made from the bundle's main asset, which Disassemble sets to the model
		// itself.
		UnityEngine.Object prefab = assetBundle.mainAsset;
	    
	    List<UnityEngine.Object> textAssetList = new List<UnityEngine.Object>();
	    textAssetList.AddRange(assetBundle.LoadAllAssets(typeof(TextAsset)));
	    
	    // ゲームオブジェクトを生成する
	    GameObject obj = (GameObject)GameObject.Instantiate(prefab);
		// Resets the clone's name to the prefab's, since the JSON asset name is derived from it
		// below.
		obj.name = prefab.name;
	    
	    // モデルをJSONデシリアライズする
	    TextAsset loadedSerializeTextAsset = null;
	    foreach (UnityEngine.Object textAsset in textAssetList) {
			// The expected name is the object's name with the prefix added if missing, the same
			// key Disassemble used; with no break, the last match wins.
			if (textAsset.name == MakeSerializedJsonTextAssetName(obj.name)) {
	            loadedSerializeTextAsset = (TextAsset)textAsset;
	        }
	    }
		// A model bundle without a matching JSON asset still yields the plain clone.
		if (loadedSerializeTextAsset != null) {
	        MonoBehaviourJsonSerializer.Deserialize(obj, loadedSerializeTextAsset.text);
	    }
		
	    return obj;
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	public static string GetStageNamePrefix()
	{
		// Prefix shared by model bundle names and model JSON asset names; the helpers below add it
		// only when a name lacks it, so it is never doubled.
		return "StageModel_";
	}
	
	//--------------------------------------------------------------------------
	protected string MakeDownloadURL(string name)
	{
		string filename = null;
		// Null when the global path service is absent.
		if (GARRIREXRacing.service.assetBundlePath != null) {
			filename = GARRIREXRacing.service.assetBundlePath.GetAssetBundleURL(MakeAssetBundleFilename(name), false);
		}
		return filename;
	}


	//--------------------------------------------------------------------------
	protected static string MakeSerializedJsonTextAssetName(string modelName)
	{
		// E.g. "Desert" gives "StageModel_Desert", while "StageModel_Desert" stays unchanged.
		string prefix = (modelName.StartsWith(GetStageNamePrefix())) ? string.Empty : GetStageNamePrefix();
		return prefix + modelName;
	}
	
	//--------------------------------------------------------------------------
	public static string MakeAssetBundleFilename(GameObject model)
	{
		// Same rule as the string overload, applied to the object's name.
		string prefix = (model.name.StartsWith(GetStageNamePrefix())) ? string.Empty : GetStageNamePrefix();
		return prefix + model.name + ".unity3d";
	}

	//--------------------------------------------------------------------------
	public static string MakeAssetBundleFilename(string gameObjectName)
	{
		string prefix = (gameObjectName.StartsWith(GetStageNamePrefix())) ? string.Empty : GetStageNamePrefix();
		return prefix + gameObjectName + ".unity3d";
	}

	//--------------------------------------------------------------------------
	public static string MakePrefabFilename(string filenameNoExt) { return filenameNoExt + ".prefab"; }

	//--------------------------------------------------------------------------
	public class DisassembleOutput
	{
		public string filename;
		public UnityEngine.Object mainAsset;    // ステージが持つモデルのprefab
		public UnityEngine.Object[] assetArray; // versionリストを作る時に必要
		public Dictionary<string, string> textAssetDic; // テキストアセットをdisassembleする為の変換先
	};
	//--------------------------------------------------------------------------
	public static DisassembleOutput Disassemble(GameObject model)
	{
		DisassembleOutput output = new DisassembleOutput();

		// モデルをシリアライズしたテキストアセットを生成する
		Dictionary<string, string> textAssetDic = new Dictionary<string, string>();
		// The JSON asset's name follows the model's name, which Instantiate later reproduces from
		// the cloned prefab's name.
		string serializeJsonText = MonoBehaviourJsonSerializer.Serialize(model, true /* 可読性 */);
		textAssetDic.Add(MakeSerializedJsonTextAssetName(model.name), serializeJsonText);
		
		output.filename    = MakeAssetBundleFilename(model);
		output.mainAsset   = model;
		output.assetArray  = null;
		output.textAssetDic = textAssetDic;
		return output;
	}
	//--------------------------------------------------------------------------
	// バージョンチェックサービスが参照できなければいけないので、assetBundleにすべて内包する必要がある
	public static DisassembleOutput DisassembleVersionCheck(GameObject model)
	{
		DisassembleOutput output = new DisassembleOutput();
		output.filename    = MakeAssetBundleFilename(model);
		output.mainAsset   = null;
		// Only the file name and the model in assetArray are set; mainAsset and textAssetDic stay
		// null.
		output.assetArray  = new Object[]{ model };
		return output;
	}
}
