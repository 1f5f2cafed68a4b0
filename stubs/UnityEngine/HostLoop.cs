// Stand-in for Unity's player loop (not the engine): the host drives frames; this runs the scripts' messages in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class HostLoop
	{
		public static Action<string> output = Console.WriteLine;
		public static Action<string> sceneBuilder;
		// Application.Quit: the host ends the process here (as a device ends the app); tests run in-process and leave it unset
		public static Action quit;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<string> clicks = new List<string>();
		static readonly Dictionary<string, string> inputs = new Dictionary<string, string>();
		internal static string pendingScene;

		public static void Print(string line) { output(line); }

		// The host's prefabs (assets a scene references): outside the scene until instantiated.
		public static GameObject Prefab(string name) { return GameObject.Asset(name); }

		public static void Click(string label) { clicks.Add(label.Trim()); }

		// "label" is taken by the first enabled control with that text, "label#n" only by the n-th drawn in the OnGUI pass
		public static bool TakeClick(string label, int n = 1)
		{
			label = label.Trim();
			return clicks.Remove(label) || clicks.Remove(label + "#" + n);
		}

		// control "type" (text field) or "slide" (slider): the n-th drawn in an OnGUI pass takes the value
		public static void Input(string control, int n, string value) { inputs[control + "#" + n] = value; }

		internal static string TakeInput(string control, int n)
		{
			string key = control + "#" + n;
			if (!inputs.TryGetValue(key, out var value)) return null;
			inputs.Remove(key);
			return value;
		}

		public static void RunFrame(float deltaTime)
		{
			Time.unscaledDeltaTime = deltaTime;
			Time.deltaTime = Time.smoothDeltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Time.frameCount++;
			while (starts.Count > 0) {
				var b = starts[0];
				starts.RemoveAt(0);
				if (b.live && !b.started) {
					b.started = true;
					Send(b, "Start", null, false);
				}
			}
			Each("FixedUpdate");
			Each("Update");
			foreach (var c in routines.ToArray()) {
				if (!c.done && (!c.owner || !c.owner.gameObject.activeInHierarchy)) c.done = true;
				if (!c.done && c.Ready()) c.Step();
			}
			routines.RemoveAll(c => c.done);
			Each("LateUpdate");
			GUI.NewPass();
			Each("OnGUI");
			foreach (var d in destroys.ToArray()) {
				if (d.Value <= Time.time) {
					destroys.Remove(d);
					Destroy(d.Key);
				}
			}
			if (pendingScene != null) {
				string name = pendingScene;
				pendingScene = null;
				Print("[scene] " + name);
				foreach (var go in objects.ToArray()) {
					if (go.transform.parent == null && !go.keepOnLoad) Destroy(go);
				}
				if (sceneBuilder != null) sceneBuilder(name);
			}
		}

		public static void Reset()
		{
			foreach (var go in objects.ToArray()) {
				if (go.transform.parent == null) Destroy(go);
			}
			objects.Clear(); behaviours.Clear(); starts.Clear(); routines.Clear(); destroys.Clear(); clicks.Clear(); inputs.Clear();
			pendingScene = null;
			quit = null;
			GUI.labelFrame = -1;
			Resources.cache.Clear();
			PlayerPrefs.prefs = null;
			Caching.index = null;
			Time.time = Time.deltaTime = Time.smoothDeltaTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0f;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Random.InitState(0);
		}

		static void Each(string message)
		{
			foreach (var b in behaviours.ToArray()) {
				if (b.live && b.started) Send(b, message, null, false);
			}
		}

		internal static void DestroyLater(Object obj, float t) { destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		// Unity's destruction: OnDisable, then OnDestroy (only where Awake ran), then the object equals null.
		internal static void Destroy(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject go) {
				var tree = go.Tree().ToList();
				foreach (var g in tree) g.dying = true;
				foreach (var g in tree) foreach (var c in g.components.ToArray()) c.Sync();
				foreach (var g in tree) foreach (var c in g.components.ToArray()) Gone(c);
				foreach (var g in tree) { g.destroyed = true; objects.Remove(g); }
				go.transform.Detach();
			} else if (obj is Component c) {
				if (c is Transform) return;
				c.dying = true;
				c.Sync();
				Gone(c);
				c.gameObject.components.Remove(c);
			} else {
				obj.destroyed = true;
			}
		}

		static void Gone(Component c)
		{
			if (c.awoken) Send(c, "OnDestroy", null, false);
			c.destroyed = true;
			if (c is MonoBehaviour m) {
				behaviours.Remove(m);
				foreach (var r in routines) if (r.owner == m) r.done = true;
			}
		}

		// Message dispatch by reflection (private methods and those of base classes included), exceptions logged as Unity does.
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo[] Find(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out var found)) {
				var list = new List<MethodInfo>();
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType) {
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1));
				}
				methods[(type, name)] = found = list.ToArray();
			}
			return found;
		}

		internal static bool Send(Component target, string name, object arg, bool hasArg)
		{
			var found = Find(target.GetType(), name);
			if (found.Length == 0) return false;
			var m = found.FirstOrDefault(x => x.GetParameters().Length == (hasArg ? 1 : 0)) ?? found[0];
			try {
				object r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			} catch (TargetInvocationException ex) {
				Debug.LogException(ex.InnerException);
			}
			return true;
		}
	}
}
