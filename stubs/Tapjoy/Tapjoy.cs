// Stand-in for the Tapjoy Unity SDK, namespace TapjoyUnity (not the real SDK): there is no network, so the SDK's connect
// attempt ends in OnConnectFailure on the frame after a handler is added; placements have no content and their requests fail.
using System;
using UnityEngine;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		static Action connectFailure;

		public static bool IsConnected { get { return false; } }
		public static string Version { get { return "stand-in"; } }
		public static event Action OnConnectSuccess;
		public static event Action OnConnectFailure
		{
			add
			{
				connectFailure += value;
				var attempt = new GameObject("TapjoyConnect");
				UnityEngine.Object.DontDestroyOnLoad(attempt);
				attempt.AddComponent<TapjoyConnectAttempt>();
			}
			remove { connectFailure -= value; }
		}
		public static event Action<string> OnVideoError;
		public static event Action OnVideoComplete;

		public static void SetDebugEnabled(bool enable) {}
		public static void SetAppDataVersion(string version) {}
		public static void SetUserID(string id) {}
		public static void SetUserLevel(int level) {}
		public static void SetUserFriendCount(int count) {}
		public static void SetUserCohortVariable(int index, string value) {}
		public static void TrackPurchase(string productId, string currencyCode, double price, string campaignId) {}

		internal static void FailConnect()
		{
			if (connectFailure != null) connectFailure();
		}
	}

	// The SDK's connect attempt: fails on its first frame.
	public class TapjoyConnectAttempt : MonoBehaviour
	{
		void Start()
		{
			Tapjoy.FailConnect();
			Destroy(gameObject);
		}
	}

	public class TJPlacement
	{
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement> OnContentDismiss;

		readonly string name;

		TJPlacement(string name) { this.name = name; }

		public static TJPlacement CreatePlacement(string name) { return new TJPlacement(name); }
		public string GetName() { return name; }
		public void RequestContent()
		{
			if (OnRequestFailure != null) OnRequestFailure(this, "not connected");
		}
		public bool IsContentAvailable() { return false; }
		public bool IsContentReady() { return false; }
		public void ShowContent() {}
	}
}
