// Stand-in for Unity's coroutine types (not the engine): Coroutine, YieldInstruction, WaitForSeconds; nested IEnumerators run in place.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string method;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		int frame;
		float until;

		internal Coroutine(MonoBehaviour owner, IEnumerator root, string method)
		{
			this.owner = owner;
			this.method = method;
			stack.Push(root);
		}

		// What the last yield waits for: a frame (null or anything else), scaled seconds, another coroutine, a download.
		internal bool Ready()
		{
			if (wait is WaitForSeconds) return Time.time >= until && Time.frameCount > frame;
			if (wait is Coroutine c) return c.done;
			if (wait is WWW w) return w.isDone;
			return Time.frameCount > frame;
		}

		internal void Step()
		{
			while (!done) {
				var e = stack.Peek();
				bool more;
				try {
					more = e.MoveNext();
				} catch (Exception ex) {
					Debug.LogException(ex);
					done = true;
					return;
				}
				if (!more) {
					stack.Pop();
					done = stack.Count == 0;
					continue;
				}
				wait = e.Current;
				if (wait is IEnumerator nested) {
					stack.Push(nested);
					continue;
				}
				frame = Time.frameCount;
				if (wait is WaitForSeconds s) until = Time.time + s.seconds;
				return;
			}
		}
	}
}
