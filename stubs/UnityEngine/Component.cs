// Stand-in for Unity's UnityEngine.Component (not the engine): a part of a GameObject; forwards to it. Awake runs on first activation.

namespace UnityEngine
{
	public class Component : Object
	{
		internal bool awoken, dying;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.SendMessage(methodName, value, options);
		}

		internal virtual void Sync()
		{
			if (!awoken && !dying && gameObject.activeInHierarchy) {
				awoken = true;
				HostLoop.Send(this, "Awake", null, false);
			}
		}
	}
}
