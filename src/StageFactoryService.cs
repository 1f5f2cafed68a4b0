/*
 * Loads a stage from an asset bundle and builds its objects, and also packs a stage GameObject
 * into the parts an asset bundle build needs. Request first takes the bundle's version and CRC
 * from the version check service, unless the path service uses its debug path. It then loads the
 * bundle, reads the model name from a text asset inside it and asks the global
 * StageModelFactoryService to load that model. Only when that succeeds does Instantiate clone the
 * stage prefabs and restore JSON state on those tagged "Stage". All bundle and asset names come
 * from MakeFilename, so Disassemble on the build side and Request on the load side agree on them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

//--------------------------------------------------------------------------
public class StageFactoryService : MonoBehaviour, IAsyncRequest<StageFactoryService.RequestContext, StageFactoryService.ResultContext>
{
	//--------------------------------------------------------------------------
	// リクエスト
	//--------------------------------------------------------------------------
	public class RequestContext
	{
		/// <summary>
		/// Stage number; MakeFilename turns it into the six-digit zero-padded base name that every
		/// asset name here shares.
		/// </summary>
		public int id;
	};

	//--------------------------------------------------------------------------
	// レスポンス
	//--------------------------------------------------------------------------
	public class ResultContext
	{
		/// <summary>
		/// Set only when the whole chain succeeds; on any error the callback receives a result
		/// whose array is still null.
		/// </summary>
		public GameObject[] stageObjects;
	};

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	protected const int idDigits = 6;
	protected static string filenamePrefix { get { return "Stage"; } }
	/// <summary>
	/// Name of the text asset holding the model name, e.g. id 12 gives "Stage000012ModelName";
	/// Disassemble writes it and Request looks it up, so both go through this helper.
	/// </summary>
	protected static string modelNameTextAssetName(int id) { return MakeFilename(id) + "ModelName"; }
	/// <summary>
	/// Name of the text asset holding the stage's serialized JSON, e.g. id 12 gives
	/// "Stage000012Json".
	/// </summary>
	protected static string serializeJsonTextAssetName(int id) { return MakeFilename(id) + "Json"; }

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	public void Request(RequestContext requestContext, AsyncCallback<ResultContext> callback)
	{
		// All three services are looked up on this same GameObject; only the path service, and
		// outside the debug path the version check service, are checked for null before use.
		AssetBundleLoadService assetBundleLoadService		= GetComponent<AssetBundleLoadService>();
		AssetBundleVersionCheckService assetBundleCheckService = GetComponent<AssetBundleVersionCheckService>();
		AssetBundlePathService assetBundlePathService		= GetComponent<AssetBundlePathService>();

		ResultContext result = new ResultContext();

		// With the debug path these keep their initial values, so the load request goes out with
		// version 0 and CRC 0.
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
			// The version table is keyed by bundle file name, e.g. "Stage000012.unity3d" for id
			// 12.
			filename = MakeAssetBundleFilename(requestContext.id);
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
				// Dumps the known version table so the missing name can be traced before the error
				// is reported.
				assetBundleCheckService.version.PrintVersion();
				if (callback != null) {
					callback(result, AsyncRequestError.AssetBundleVersionCheckNotFound);
				}
				return;
			}
			assetVersion = assetBundleCheckService.version.table[filename].version;
			// If the stored CRC string does not parse, TryParse leaves crc at 0.
			uint.TryParse(assetBundleCheckService.version.table[filename].crc, out crc);
		}

		AssetBundleLoadService.RequestContext assetBundleLoadServiceRequestContext = new AssetBundleLoadService.RequestContext();
		assetBundleLoadServiceRequestContext.url		= MakeDownloadURL(requestContext.id);
		assetBundleLoadServiceRequestContext.assetVersion = assetVersion;
		assetBundleLoadServiceRequestContext.crc = crc;
		// Filled inside the load callback and captured by the nested model callback, which turns
		// them into arrays for Instantiate.
		List<UnityEngine.Object> loadedGameObjectList	= new List<UnityEngine.Object>();
		List<UnityEngine.Object> loadedTextAssetList	= new List<UnityEngine.Object>();
		assetBundleLoadService.Request(assetBundleLoadServiceRequestContext, (assetBundleLoadServiceResultContext, err) => {
			if (err == AsyncRequestError.Success) {
				// Every GameObject and TextAsset in the bundle is loaded, not just this stage's;
				// Instantiate filters them by name.
				loadedGameObjectList.AddRange(assetBundleLoadServiceResultContext.assetBundle.LoadAllAssets(typeof(GameObject)));
				loadedTextAssetList .AddRange(assetBundleLoadServiceResultContext.assetBundle.LoadAllAssets(typeof(TextAsset)));

				// The model factory comes from the global service holder rather than from this
				// GameObject.
				StageModelFactoryService stageModelFactoryService = GARRIREXRacing.service.stageModelFactory;
				if (stageModelFactoryService != null) {
					// モデルマネージャの名前テキストアセットを検索する
					TextAsset loadedModelNameTextAsset = null;
					foreach (TextAsset textAsset in loadedTextAssetList) {
						if (textAsset.name == modelNameTextAssetName(requestContext.id)) {
							loadedModelNameTextAsset = textAsset;
							break;
						}
					}
					if (loadedModelNameTextAsset != null) {
						// モデル名を取得
						StageModelFactoryService.RequestContext stageModelFactoryServiceRequestContext = new StageModelFactoryService.RequestContext();
						stageModelFactoryServiceRequestContext.modelName = loadedModelNameTextAsset.text;
						// Stage objects are instantiated only after the model request returns
						// success, and the callback gets the model factory's error code, so a
						// model failure reaches the caller unchanged.
						stageModelFactoryService.Request(stageModelFactoryServiceRequestContext, (stageModelFactoryServiceResultContext, stageModelFactoryServiceErr) => {
							if (stageModelFactoryServiceErr == AsyncRequestError.Success) {
								result.stageObjects = Instantiate(requestContext.id, loadedGameObjectList.ToArray(), loadedTextAssetList.ToArray());
							}
							if (callback != null) {
								callback(result, stageModelFactoryServiceErr);
							}
						});
					} else {
						if (callback != null) {
							callback(result, AsyncRequestError.StageFactoryModelNameTextAssetNotFound);
						}
					}
				} else {
					if (callback != null) {
						callback(result, AsyncRequestError.StageFactoryStageModelFactoryNotFound);
					}
				}
			} else {
				if (callback != null) {
					callback(result, err);
				}
			}
		});
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	protected GameObject[] Instantiate(int id, UnityEngine.Object[] loadedGameObjectArray, UnityEngine.Object[] loadedTextAssetArray)
	{
		// Collects the clones of every loaded prefab whose name begins with this stage's base
		// name.
		List<GameObject> instantiatedGameObject = new List<GameObject>();

		// 現在のステージに関係するゲームオブジェクトをすべて生成して、格納する
		foreach (UnityEngine.Object prefab in loadedGameObjectArray) {
			// IndexOf == 0 is a prefix test, so id 12 matches "Stage000012" and any prefab name
			// that starts with it.
			if (prefab.name.IndexOf(MakeFilename(id)) == 0) {
				GameObject obj = (GameObject)GameObject.Instantiate(prefab);
				// Unity gives a clone a "(Clone)" suffix; resetting the name keeps the prefab's
				// name on the instance.
				obj.name = prefab.name;
				instantiatedGameObject.Add(obj);
			}
		}
		foreach (GameObject obj in instantiatedGameObject) {
			// Only clones tagged "Stage" receive the serialized JSON; the other matched clones
			// keep their prefab state.
			if (obj.tag == "Stage") {
				TextAsset loadedSerializeTextAsset = null;
				// The loop has no break, so if several text assets share the name, the last one
				// wins.
				foreach (UnityEngine.Object textAsset in loadedTextAssetArray) {
					if (textAsset.name == serializeJsonTextAssetName(id)) {
						loadedSerializeTextAsset = (TextAsset)textAsset;
					}
				}
				MonoBehaviourJsonSerializer.Deserialize(obj, loadedSerializeTextAsset.text);
			}
		}

		return instantiatedGameObject.ToArray();
	}

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	protected string MakeDownloadURL(int id)
	{
		// Returns null when the global path service is absent; otherwise the path service builds
		// the URL from the bundle file name.
		string filename = null;
		if (GARRIREXRacing.service.assetBundlePath != null) {
			filename = GARRIREXRacing.service.assetBundlePath.GetAssetBundleURL(MakeAssetBundleFilename(id), false);
		}
		return filename;
	}
	
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	public static string MakeFilename(int id) { return filenamePrefix + id.ToString("d" + idDigits); }
	public static string MakeAssetBundleFilename(int id) { return MakeFilename(id) + ".unity3d"; }
	public static string MakePrefabFilename(int id) { return MakeFilename(id) + ".prefab"; }
	/// <summary>
	/// Builds "(Stage)(\d{6})(.prefab)$": group 1 is the prefix, group 2 the six digits, group 3
	/// the extension.
	/// </summary>
	public static string MakePrefabFilenameRegex() { return "(" + filenamePrefix + ")(\\d{" + idDigits + "})(.prefab)$"; }
	public static int GetPrefabFilenameToStageId(string prefabFilename)
	{
		// -1 stands for no stage id.
		if (prefabFilename == null) return -1;

		Regex regex = new Regex(MakePrefabFilenameRegex());
		Match match	= regex.Match(prefabFilename);
		if (match.Groups.Count == 4) {
			// On a match such as "Stage000012.prefab", group 2 holds "000012", which int.Parse
			// reads as 12.
			return int.Parse(match.Groups[2].Captures[0].Value);
		}
		return -1;
	}
	public static string MakeGameObjectName(int id) { return MakeFilename(id); }

	//--------------------------------------------------------------------------
	public class DisassembleInput
	{
		public int id;
		public GameObject gameObject;
	};
	//--------------------------------------------------------------------------
	public class DisassembleOutput
	{
		public string filename;
		public UnityEngine.Object mainAsset;    // ステージが持つモデルのprefab
		public UnityEngine.Object[] assetArray; // versionリストを作る時に必要
		public Dictionary<string, string> textAssetDic; // テキストアセットをdisassembleする為の変換先
	};
	//--------------------------------------------------------------------------
	public static DisassembleOutput Disassemble(DisassembleInput input)
	{
		DisassembleOutput output = new DisassembleOutput();

		// JSONテキストを生成する

		Dictionary<string, string> textAssetDic = new Dictionary<string, string>();

		// The input object must carry a StageScript; its parameter's modelName becomes the text
		// asset that Request later reads to choose the model.
		StageScript stageScript		= input.gameObject.GetComponent<StageScript>();
		textAssetDic.Add(modelNameTextAssetName(input.id), stageScript.parameter.modelName);

		// Serializes the object's component state; Instantiate feeds this JSON back through
		// MonoBehaviourJsonSerializer.Deserialize on clones tagged "Stage".
		string serializeJsonText	= MonoBehaviourJsonSerializer.Serialize(input.gameObject, true); // true:可読性
		textAssetDic.Add(serializeJsonTextAssetName(input.id), serializeJsonText);

		// The same name Request asks the version table for, so the built bundle is found under the
		// name the table lists.
		output.filename		= MakeAssetBundleFilename(input.id);
		output.mainAsset	= input.gameObject;
		output.assetArray	= null;
		output.textAssetDic = textAssetDic;
		return output;
	}
	//--------------------------------------------------------------------------
	// バージョンチェックサービスが参照できなければいけないので、assetBundleにすべて内包する必要がある
	public static DisassembleOutput DisassembleVersionCheck(DisassembleInput input)
	{
		DisassembleOutput output = new DisassembleOutput();
		output.filename		= MakeAssetBundleFilename(input.id);
		output.mainAsset	= null;
		// Only the file name and the object in assetArray are set; mainAsset and textAssetDic stay
		// null.
		output.assetArray	= new Object[] { input.gameObject };
		return output;
	}
}
