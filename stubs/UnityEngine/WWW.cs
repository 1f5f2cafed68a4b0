// Stand-in for Unity's UnityEngine.WWW and WWWForm (not the engine): file: URLs and plain paths are read from disk,
// http(s): URLs fetched with HttpClient in the background (isDone turns true when the answer is in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		/// <summary>
		/// Always empty in this stub, whereas Unity's WWWForm.data holds the encoded form fields.
		/// </summary>
		public byte[] data { get { return new byte[0]; } }
		public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		readonly Task task;
		byte[] data;
		string err;
		int cacheVersion = -1;
		AssetBundle bundle;

		public string url { get; }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			if (url.StartsWith("http://") || url.StartsWith("https://")) {
				task = Fetch(form);
				return;
			}
			string path = url.StartsWith("file:") ? "/" + Uri.UnescapeDataString(url.Substring(5).Split('?')[0]).TrimStart('/') : url;
			try {
				data = File.ReadAllBytes(path);
			} catch (Exception) {
				err = "Couldn't open file " + path;
			}
		}

		async Task Fetch(WWWForm form)
		{
			try {
				var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null) {
					request.Content = new ByteArrayContent(form.data);
					foreach (var h in form.headers) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (var response = await http.SendAsync(request)) {
					foreach (var h in response.Headers.Concat(response.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) err = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				err = e.Message;
			}
		}

		/// <summary>
		/// crc is ignored here; Unity checks a nonzero crc against the bundle.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url) { cacheVersion = version }; }

		public bool isDone
		{
			get
			{
				if (task != null && !task.IsCompleted) return false;
				if (cacheVersion >= 0 && err == null) Caching.Store(url, cacheVersion, data.Length);
				cacheVersion = -1;
				return true;
			}
		}

		/// <summary>
		/// Jumps from 0 to 1 here, while Unity reports fractional progress.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? err : null; } }
		public string text { get { return isDone && data != null ? TextAsset.Decode(data) : ""; } }
		/// <summary>
		/// Unlike Unity, never decodes the data.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(2, 2) { name = Path.GetFileName(url) }; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle is null && isDone && err == null) bundle = AssetBundle.Read(Path.GetFileNameWithoutExtension(url), data);
				return bundle;
			}
		}

		public void Dispose() { }
	}
}
