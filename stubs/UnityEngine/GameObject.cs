// Stand-in for Unity's UnityEngine.GameObject (not the engine): components, activation with Awake/OnEnable/OnDisable, Find, tags, messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfRaw = true, keepOnLoad, dying, isAsset;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			HostLoop.objects.Add(this);
		}

		// A placeholder prefab (asset bundle / Resources): not part of the scene, never awake; Instantiate makes live copies.
		// Its children: name, tag and the engine components ("components": full type names) the code looks up on them.
		internal static GameObject Asset(string name, Newtonsoft.Json.Linq.JArray children = null)
		{
			var go = new GameObject(name) { isAsset = true };
			HostLoop.objects.Remove(go);
			if (children != null) foreach (var c in children) {
				var child = Asset((string)c["name"]);
				child.tag = (string)c["tag"] ?? "Untagged";
				if (c["components"] is Newtonsoft.Json.Linq.JArray types) foreach (var t in types) child.AddComponent(Type.GetType((string)t, true));
				child.transform.Attach(go.transform);
			}
			return go;
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf { get { return activeSelfRaw; } }
		public bool activeInHierarchy
		{
			get { return activeSelfRaw && !dying && !isAsset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfRaw == value) return;
			activeSelfRaw = value;
			SyncTree();
		}

		internal void SyncTree()
		{
			foreach (var g in Tree().ToList()) foreach (var c in g.components.ToArray()) c.Sync();
		}

		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (var child in transform.children.ToArray()) foreach (var g in child.gameObject.Tree()) yield return g;
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour m) HostLoop.behaviours.Add(m);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			c.Sync();
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(components.OfType<T>());
			foreach (var child in transform.children) child.gameObject.Collect(found, includeInactive);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { Deliver(new[] { this }, methodName, null, false, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Deliver(new[] { this }, methodName, value, value != null, options);
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Deliver(Tree().ToList(), methodName, value, value != null, options);
		}

		// To every script of the active objects; an error if nobody has the method and a receiver was required.
		static void Deliver(IEnumerable<GameObject> targets, string methodName, object value, bool hasArg, SendMessageOptions options)
		{
			bool received = false;
			foreach (var g in targets) {
				if (!g.activeInHierarchy) continue;
				foreach (var m in g.components.OfType<MonoBehaviour>().ToArray()) received |= HostLoop.Send(m, methodName, value, hasArg);
			}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Active objects only; "a/b" is a path of names ("/a/b": a is a root object).
		public static GameObject Find(string name)
		{
			if (name.Contains("/")) {
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				return HostLoop.objects.Where(g => g.name == parts[0] && (g.transform.parent == null || !name.StartsWith("/")))
					.Select(g => g.transform.Find(parts[1])).FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy)?.gameObject;
			}
			return HostLoop.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		/// <summary>
		/// A tag that is not defined gives null here (and an empty array from
		/// FindGameObjectsWithTag), unlike Unity, which throws for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return HostLoop.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}
}
