// Stand-in for Prime31's Facebook and Twitter Android plug-ins (not the real SDK): init does nothing; nobody is signed in.
namespace Prime31
{
	public static class FacebookAndroid
	{
		public static void init(bool printKeyHash) {}
	}

	public static class TwitterAndroid
	{
		public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme) {}
	}
}

// Prime31's REST helper namespace: src only imports it.
namespace P31RestKit
{
}
