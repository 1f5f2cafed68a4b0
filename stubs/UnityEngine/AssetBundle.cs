// Stand-in for Unity's UnityEngine.AssetBundle (not the engine). Bundles here are placeholders in this project's own plain format:
// a JSON object {"mainAsset": "<name>", "assets": {"<name>": {"type": "TextAsset", "text": "..."}, "<other>": {"type": "GameObject"}}}.
// A TextAsset holds the given text; a GameObject is a blank placeholder prefab named after the asset, with the optional
// "tag" and blank "children": [{"name": ..., "tag": ..., "components": [<type name>, ...]}] (model nodes the code looks up by
// tag, with the engine components it reads on them, e.g. a stage camera's "UnityEngine.Camera") (not in the scene;
// Instantiate makes live copies). A file that is not such a JSON object is a bundle whose main asset is a TextAsset with the
// file's text, named after the file.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly List<Object> assets = new List<Object>();

		public Object mainAsset { get; private set; }

		internal static AssetBundle Read(string name, byte[] data)
		{
			var bundle = new AssetBundle { name = name };
			string text = TextAsset.Decode(data);
			JObject json = null;
			try { json = JObject.Parse(text); } catch (Exception) { }
			if (json?["assets"] is JObject list) {
				foreach (var p in list.Properties()) {
					Object asset = (string)p.Value["type"] == "TextAsset" ? new TextAsset(p.Name, (string)p.Value["text"]) : (Object)GameObject.Asset(p.Name, p.Value["children"] as JArray);
					if (asset is GameObject go && p.Value["tag"] != null) go.tag = (string)p.Value["tag"];
					bundle.assets.Add(asset);
				}
				// With no mainAsset key, or no asset of that name, mainAsset stays null.
				bundle.mainAsset = bundle.assets.FirstOrDefault(a => a.name == (string)json["mainAsset"]);
			} else {
				bundle.assets.Add(bundle.mainAsset = new TextAsset(name, text));
			}
			return bundle;
		}

		public Object[] LoadAllAssets(Type type) { return assets.Where(type.IsInstanceOfType).ToArray(); }

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var a in assets) HostLoop.Destroy(a);
			HostLoop.Destroy(this);
		}
	}
}
