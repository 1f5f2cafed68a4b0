// Stand-in for Unity's UnityEngine.Behaviour (not the engine): enabled, with OnEnable/OnDisable when it or its object turns on or off.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledRaw = true, live;

		public bool enabled { get { return enabledRaw; } set { if (enabledRaw != value) { enabledRaw = value; Sync(); } } }

		internal override void Sync()
		{
			base.Sync();
			bool on = awoken && !dying && !destroyed && enabledRaw && gameObject.activeInHierarchy;
			if (on == live) return;
			live = on;
			if (on) {
				if (this is MonoBehaviour m && !m.started) HostLoop.starts.Add(m);
				HostLoop.Send(this, "OnEnable", null, false);
			} else {
				HostLoop.Send(this, "OnDisable", null, false);
				if (!gameObject.activeInHierarchy) foreach (var r in HostLoop.routines) if (r.owner == this) r.done = true;
			}
		}
	}
}
