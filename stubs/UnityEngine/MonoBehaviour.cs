// Stand-in for Unity's UnityEngine.MonoBehaviour (not the engine): coroutines and print; its messages are called by HostLoop.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			// A name that matches no method makes First throw here, whereas Unity logs an error
			// and starts nothing.
			var m = HostLoop.Find(GetType(), methodName).First();
			return Begin((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine, methodName);
			HostLoop.routines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName) { Stop(c => c.method == methodName); }
		public void StopCoroutine(Coroutine routine) { Stop(c => c == routine); }

		void Stop(System.Func<Coroutine, bool> match)
		{
			foreach (var c in HostLoop.routines) if (c.owner == this && match(c)) c.done = true;
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
