// Stand-in for Unity's physics components (not the engine): Collider, BoxCollider, SphereCollider, Rigidbody, Bounds.
// Inert: they keep their settings; nothing is simulated.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		// World-space box: only the position is known here (no shape is simulated).
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
	}

	public class SphereCollider : Collider { }

	public class Rigidbody : Component
	{
		public bool isKinematic, useGravity = true;
	}
}
