// Stand-in for the CDN URL builder AssetBundleProxy (not the real library): a bundle's URL is the base URL and the file name
// with exactly one '/' between them; version and key are not used.
public class AssetBundleProxy
{
	readonly string baseUrl;

	public AssetBundleProxy(string baseUrl, object option, string version, string key, object handler)
	{
		this.baseUrl = baseUrl;
	}

	public string GetAssetBundleURL(string filename)
	{
		return baseUrl.TrimEnd('/') + "/" + filename.TrimStart('/');
	}
}
