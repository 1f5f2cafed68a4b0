// Stand-in for Unity's UnityEngine.Resources and TextAsset (not the engine): a resource with a file under Assets/Resources
// is a TextAsset with that file's text; any other GameObject resource is a blank placeholder prefab with that name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		public string text { get; }

		internal TextAsset(string name, string text)
		{
			this.name = name;
			this.text = text ?? "";
		}

		// UTF-8 without its byte order mark, as Unity reads text.
		internal static string Decode(byte[] data)
		{
			using (var reader = new StreamReader(new MemoryStream(data), Encoding.UTF8)) return reader.ReadToEnd();
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.Name + ":" + path, name = Path.GetFileName(path);
			if (cache.TryGetValue(key, out var found) && found) return found;
			string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
			if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) found = new TextAsset(name, TextAsset.Decode(File.ReadAllBytes(file)));
			else if (systemTypeInstance.IsAssignableFrom(typeof(GameObject))) found = GameObject.Asset(name);
			else return null;
			return cache[key] = found;
		}

		/// <summary>
		/// Unity returns an AsyncOperation and frees unused assets; this does nothing and returns
		/// nothing.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}
}
